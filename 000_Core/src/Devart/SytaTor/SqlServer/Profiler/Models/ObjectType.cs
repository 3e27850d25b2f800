// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: the object an operator reads or writes: its table, index and alias.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ObjectType : IObjectType
    {
        [XmlAttribute]
        public string Server { get; set; }
        [XmlAttribute]
        public string Database { get; set; }
        [XmlAttribute]
        public string Schema { get; set; }
        [XmlAttribute]
        public string Table { get; set; }
        [XmlAttribute]
        public string Index { get; set; }
        [XmlAttribute]
        public bool Filtered { get; set; }
        [XmlIgnore]
        public bool FilteredSpecified { get; set; }
        [XmlAttribute]
        public string Alias { get; set; }
        [XmlAttribute]
        public int TableReferenceId { get; set; }
        [XmlIgnore]
        public bool TableReferenceIdSpecified { get; set; }
        [XmlAttribute]
        public IndexKindType IndexKind { get; set; }
        [XmlAttribute]
        public CloneAccessScopeType CloneAccessScope { get; set; }
        [XmlIgnore]
        public bool CloneAccessScopeSpecified { get; set; }
        [XmlAttribute]
        public StorageType Storage { get; set; }
        [XmlIgnore]
        public bool StorageSpecified { get; set; }
        /// <summary>The object's name as its parts stand: database, schema, table, index.</summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            foreach (var part in new[] { Database, Schema, Table, Index })
                if (!string.IsNullOrEmpty(part))
                {
                    if (builder.Length > 0)
                        builder.Append('.');
                    builder.Append(part);
                }
            if (!string.IsNullOrEmpty(Alias))
                builder.Append(' ').Append(Alias);
            return builder.ToString();
        }
    }
}
