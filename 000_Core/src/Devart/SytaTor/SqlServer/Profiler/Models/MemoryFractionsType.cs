// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: the share of a memory grant an operator takes in and out.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class MemoryFractionsType
    {
        [XmlAttribute]
        public double Input { get; set; }
        [XmlAttribute]
        public double Output { get; set; }
    }
}
