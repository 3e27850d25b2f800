// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a top and its input.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class TopType : RelOpBaseType
    {
        public RelOpType RelOp { get; set; }
        [XmlAttribute]
        public bool RowCount { get; set; }
        [XmlIgnore]
        public bool RowCountSpecified { get; set; }
        [XmlAttribute]
        public long Rows { get; set; }
        [XmlIgnore]
        public bool RowsSpecified { get; set; }
        [XmlAttribute]
        public bool IsPercent { get; set; }
        [XmlIgnore]
        public bool IsPercentSpecified { get; set; }
        [XmlAttribute]
        public bool WithTies { get; set; }
        [XmlIgnore]
        public bool WithTiesSpecified { get; set; }
    }
}
