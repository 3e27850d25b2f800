// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a group of a missing index's columns (equality, inequality, include).
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ColumnGroupType
    {
        [XmlElement("Column")]
        public ColumnType[] Column { get; set; }
        [XmlAttribute]
        public ColumnGroupTypeUsage Usage { get; set; }
    }
}
