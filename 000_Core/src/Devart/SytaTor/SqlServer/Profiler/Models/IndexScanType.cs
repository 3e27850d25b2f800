// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: an index scan or seek: its seek and residual predicates, order and storage.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class IndexScanType : RowsetType
    {
        public SeekPredicatesType SeekPredicates { get; set; }
        [XmlElement("Predicate")]
        public ScalarExpressionType[] Predicate { get; set; }
        [XmlAttribute]
        public bool Lookup { get; set; }
        [XmlIgnore]
        public bool LookupSpecified { get; set; }
        [XmlAttribute]
        public bool Ordered { get; set; }
        [XmlAttribute]
        public OrderType ScanDirection { get; set; }
        [XmlIgnore]
        public bool ScanDirectionSpecified { get; set; }
        [XmlAttribute]
        public bool ForcedIndex { get; set; }
        [XmlIgnore]
        public bool ForcedIndexSpecified { get; set; }
        [XmlAttribute]
        public bool ForceSeek { get; set; }
        [XmlIgnore]
        public bool ForceSeekSpecified { get; set; }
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
