// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: an operator run on a remote server.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [XmlInclude(typeof(RemoteFetchType))]
    [XmlInclude(typeof(RemoteModifyType))]
    [XmlInclude(typeof(RemoteQueryType))]
    [XmlInclude(typeof(RemoteRangeType))]
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class RemoteType : RelOpBaseType
    {
        [XmlAttribute]
        public string RemoteSource { get; set; }
        [XmlAttribute]
        public string RemoteObject { get; set; }
    }
}
