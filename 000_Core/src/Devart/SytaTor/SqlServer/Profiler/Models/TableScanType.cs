// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a table scan and its predicate.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class TableScanType : RowsetType
    {
        public ScalarExpressionType Predicate { get; set; }
        [XmlAttribute]
        public bool Ordered { get; set; }
        [XmlAttribute]
        public bool ForcedIndex { get; set; }
        [XmlIgnore]
        public bool ForcedIndexSpecified { get; set; }
        [XmlAttribute]
        public bool ForceScan { get; set; }
        [XmlIgnore]
        public bool ForceScanSpecified { get; set; }
        [XmlAttribute]
        public bool NoExpandHint { get; set; }
        [XmlIgnore]
        public bool NoExpandHintSpecified { get; set; }
        [XmlAttribute]
        public StorageType Storage { get; set; }
        [XmlIgnore]
        public bool StorageSpecified { get; set; }
    }
}
