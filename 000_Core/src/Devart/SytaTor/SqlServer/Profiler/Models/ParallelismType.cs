// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: an exchange of rows between threads and its input.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ParallelismType : RelOpBaseType
    {
        [XmlArrayItem("ColumnReference", IsNullable = false)]
        public ColumnReferenceType[] PartitionColumns { get; set; }
        public ScalarExpressionType Predicate { get; set; }
        public RelOpType RelOp { get; set; }
        [XmlAttribute]
        public PartitionType PartitioningType { get; set; }
        [XmlIgnore]
        public bool PartitioningTypeSpecified { get; set; }
        [XmlAttribute]
        public bool Remoting { get; set; }
        [XmlIgnore]
        public bool RemotingSpecified { get; set; }
        [XmlAttribute]
        public bool LocalParallelism { get; set; }
        [XmlIgnore]
        public bool LocalParallelismSpecified { get; set; }
        [XmlAttribute]
        public bool InRow { get; set; }
        [XmlIgnore]
        public bool InRowSpecified { get; set; }
    }
}
