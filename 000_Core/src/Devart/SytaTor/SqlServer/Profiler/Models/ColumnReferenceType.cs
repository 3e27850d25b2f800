// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a column (with its table, schema and database) or a parameter.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ColumnReferenceType : IObjectType
    {
        public ScalarType ScalarOperator { get; set; }
        public InternalInfoType InternalInfo { get; set; }
        [XmlAttribute]
        public string Server { get; set; }
        [XmlAttribute]
        public string Database { get; set; }
        [XmlAttribute]
        public string Schema { get; set; }
        [XmlAttribute]
        public string Table { get; set; }
        [XmlAttribute]
        public string Alias { get; set; }
        [XmlAttribute]
        public string Column { get; set; }
        [XmlAttribute]
        public bool ComputedColumn { get; set; }
        [XmlIgnore]
        public bool ComputedColumnSpecified { get; set; }
        [XmlAttribute]
        public string ParameterDataType { get; set; }
        [XmlAttribute]
        public string ParameterCompiledValue { get; set; }
        [XmlAttribute]
        public string ParameterRuntimeValue { get; set; }
        /// <summary>The column's name after its database, schema and table (or alias) that it names.</summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            foreach (var part in new[] { Database, Schema, Alias ?? Table })
                if (!string.IsNullOrEmpty(part))
                    builder.Append(part).Append('.');
            return builder.Append(Column).ToString();
        }
    }
}
