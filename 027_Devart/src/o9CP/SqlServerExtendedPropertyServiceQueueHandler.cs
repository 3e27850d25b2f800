/*
 * Reads the extended properties of one queue, identified by name and schema, and adds the schema
 * to the parent chain. The constructor passes L9VS the Queue type and a query with two
 * placeholders: N{0} for the queue and N{1} for the schema. GetQuery formats the base's text once
 * more with the stored schema name. Read lets the base fill the property first, then sets the
 * parent's own parent to the schema named in schema_name.
 */
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
    internal class SqlServerExtendedPropertyServiceQueueHandler : L9VS
    {
        private string schemaName;

        /// <summary>
        /// Rows need a matching queue and schema. The q.name filter and the inner join to
        /// sys.schemas drop properties whose major_id has no queue.
        /// </summary>
        public SqlServerExtendedPropertyServiceQueueHandler(string name, string schemaName)
            : base(name, Devart.SytaTor.DbObjectType.Queue, "SELECT\r\n  p.class,\r\n  p.name,\r\n  s.name as schema_name,\r\n  q.name as parent,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  q.object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN sys.service_queues AS q WITH(NOLOCK)\r\n  ON p.major_id = q.object_id\r\nINNER JOIN sys.schemas AS s WITH (NOLOCK)\r\n  ON s.schema_id = q.schema_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  object_id IS NOT NULL AND\r\n  q.name = N{0} AND\r\n  s.name = N{1}\r\nORDER BY\r\n  q.object_id,\r\n  p.name")
        {
            this.schemaName = schemaName;
        }

        public override string GetQuery(string database)
        {
            // The text from base.GetQuery is formatted again with K9N2's value for the stored
            // schema name as the only argument.
            return string.Format(base.GetQuery(database), (object)K9N2(schemaName));
        }

        protected override void Read(IDataReader reader, SqlExtendedPropertyModel property)
        {
            // The next line dereferences the Parent that base.Read leaves on the property, so
            // these two steps cannot be swapped.
            base.Read(reader, property);
            ((DbObjectModel)property).Parent.Parent = G9SX(reader.GetString(reader.GetOrdinal("schema_name")), Devart.SytaTor.DbObjectType.Schema, null);
        }
    }
}
