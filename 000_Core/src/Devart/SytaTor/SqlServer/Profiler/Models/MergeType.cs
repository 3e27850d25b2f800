// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a merge join and its inputs.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class MergeType : RelOpBaseType
    {
        [XmlArrayItem("ColumnReference", IsNullable = false)]
        public ColumnReferenceType[] InnerSideJoinColumns { get; set; }
        [XmlArrayItem("ColumnReference", IsNullable = false)]
        public ColumnReferenceType[] OuterSideJoinColumns { get; set; }
        public ScalarExpressionType Residual { get; set; }
        [XmlElement("RelOp")]
        public RelOpType[] RelOp { get; set; }
        [XmlAttribute]
        public bool ManyToMany { get; set; }
        [XmlIgnore]
        public bool ManyToManySpecified { get; set; }
    }
}
