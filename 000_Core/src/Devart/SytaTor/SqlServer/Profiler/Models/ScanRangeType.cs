// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a range of a seek: its columns, expressions and comparison.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ScanRangeType
    {
        [XmlArrayItem("ColumnReference", IsNullable = false)]
        public ColumnReferenceType[] RangeColumns { get; set; }
        [XmlArrayItem("ScalarOperator", IsNullable = false)]
        public ScalarType[] RangeExpressions { get; set; }
        [XmlAttribute]
        public CompareOpType ScanType { get; set; }
    }
}
