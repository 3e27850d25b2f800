// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a called function or procedure and its statements.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class FunctionType
    {
        public StmtBlockType Statements { get; set; }
        [XmlAttribute]
        public string ProcName { get; set; }
        [XmlAttribute]
        public bool IsNativelyCompiled { get; set; }
        [XmlIgnore]
        public bool IsNativelyCompiledSpecified { get; set; }
    }
}
