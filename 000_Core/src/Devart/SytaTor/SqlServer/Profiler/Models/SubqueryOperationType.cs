// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: the comparisons of a subquery.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum SubqueryOperationType
    {
        [XmlEnum("EQ ALL")]
        EQALL,
        [XmlEnum("EQ ANY")]
        EQANY,
        EXISTS,
        [XmlEnum("GE ALL")]
        GEALL,
        [XmlEnum("GE ANY")]
        GEANY,
        [XmlEnum("GT ALL")]
        GTALL,
        [XmlEnum("GT ANY")]
        GTANY,
        IN,
        [XmlEnum("LE ALL")]
        LEALL,
        [XmlEnum("LE ANY")]
        LEANY,
        [XmlEnum("LT ALL")]
        LTALL,
        [XmlEnum("LT ANY")]
        LTANY,
        [XmlEnum("NE ALL")]
        NEALL,
        [XmlEnum("NE ANY")]
        NEANY,
    }
}
