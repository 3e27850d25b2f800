// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a seek key: its prefix and its range's bounds.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class SeekPredicateType
    {
        public ScanRangeType Prefix { get; set; }
        public ScanRangeType StartRange { get; set; }
        public ScanRangeType EndRange { get; set; }
        public ScanRangeType IsNotNull { get; set; }
    }
}
