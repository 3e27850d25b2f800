// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a nested loops join and its outer and inner inputs.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class NestedLoopsType : RelOpBaseType
    {
        public ScalarExpressionType Predicate { get; set; }
        [XmlArrayItem("ColumnReference", IsNullable = false)]
        public ColumnReferenceType[] OuterReferences { get; set; }
        [XmlElement("RelOp")]
        public RelOpType[] RelOp { get; set; }
        [XmlAttribute]
        public bool Optimized { get; set; }
        [XmlAttribute]
        public bool WithOrderedPrefetch { get; set; }
        [XmlIgnore]
        public bool WithOrderedPrefetchSpecified { get; set; }
        [XmlAttribute]
        public bool WithUnorderedPrefetch { get; set; }
        [XmlIgnore]
        public bool WithUnorderedPrefetchSpecified { get; set; }
    }
}
