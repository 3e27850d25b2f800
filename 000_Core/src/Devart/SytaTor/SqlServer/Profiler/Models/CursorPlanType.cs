// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a cursor's plan: its operations, its kind and concurrency.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class CursorPlanType
    {
        [XmlElement("Operation")]
        public CursorPlanTypeOperation[] Operation { get; set; }
        [XmlAttribute]
        public string CursorName { get; set; }
        [XmlAttribute]
        public CursorType CursorActualType { get; set; }
        [XmlIgnore]
        public bool CursorActualTypeSpecified { get; set; }
        [XmlAttribute]
        public CursorType CursorRequestedType { get; set; }
        [XmlIgnore]
        public bool CursorRequestedTypeSpecified { get; set; }
        [XmlAttribute]
        public CursorPlanTypeCursorConcurrency CursorConcurrency { get; set; }
        [XmlIgnore]
        public bool CursorConcurrencySpecified { get; set; }
        [XmlAttribute]
        public bool ForwardOnly { get; set; }
        [XmlIgnore]
        public bool ForwardOnlySpecified { get; set; }
    }
}
