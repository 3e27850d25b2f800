// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: an operator that reads or writes objects (tables, indexes).
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class RowsetType : RelOpBaseType
    {
        [XmlElement("Object")]
        public ObjectType[] Object { get; set; }
        [XmlIgnore]
        public ObjectType[] Objects => Object;

        /// <summary>The distinct tables of the objects.</summary>
        [XmlIgnore]
        public string[] Tables
        {
            get
            {
                if (Object == null)
                    return null;
                var tables = new System.Collections.Generic.List<string>();
                foreach (var o in Object)
                    if (!string.IsNullOrEmpty(o.Table) && !tables.Contains(o.Table))
                        tables.Add(o.Table);
                return tables.ToArray();
            }
        }
    }
}
