/*
 * Reads the extended properties of one event notification by name. Where the notification's
 * parent_id matches a queue, it places that queue above the notification in the parent chain. The
 * constructor passes L9VS the EventNotification type and a query that LEFT JOINs
 * sys.event_notifications and then sys.service_queues by parent_id. Read lets the base fill the
 * property, then reads queue_name and schema_name to attach the queue.
 */
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
    internal class SqlServerExtendedPropertyServiceTypeEventNotificationHandler : L9VS
    {
        /// <summary>
        /// The en.object_id &gt; 0 and en.name filters make the first LEFT JOIN behave like an
        /// inner join. The queue join can still leave queue_name and schema_name NULL. Rows are
        /// sorted by parent_id, notification name and property name.
        /// </summary>
        public SqlServerExtendedPropertyServiceTypeEventNotificationHandler(string name)
            : base(name, Devart.SytaTor.DbObjectType.EventNotification, "SELECT\r\n  en.parent_id,\r\n  p.class,\r\n  en.name as parent,\r\n  SCHEMA_NAME(q.schema_id) as schema_name,\r\n  q.name as queue_name,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  en.object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.event_notifications AS en WITH(NOLOCK)\r\n  ON p.major_id = en.object_id\r\nLEFT JOIN\r\n  sys.service_queues AS q WITH(NOLOCK)\r\n  ON en.parent_id = q.object_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  en.object_id > 0 AND\r\n  en.name = N{0}\r\nORDER BY\r\n  en.parent_id,\r\n  en.name,\r\n  p.name")
        {
        }

        protected override void Read(IDataReader reader, SqlExtendedPropertyModel property)
        {
            base.Read(reader, property);
            // A NULL queue_name becomes null here, and both null and empty names leave
            // Parent.Parent untouched. For example, a notification whose parent_id matches no
            // queue gets no queue link.
            string queueName = reader.IsDBNull(reader.GetOrdinal("queue_name")) ? null : reader.GetString(reader.GetOrdinal("queue_name"));
            if (!string.IsNullOrEmpty(queueName))
            {
                // schema_name is read without a null check. It comes from SCHEMA_NAME on the same
                // queue row, and this line runs only when that queue was found.
                string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
                ((DbObjectModel)property).Parent.Parent = s9Nx(schemaName, queueName, Devart.SytaTor.DbObjectType.Queue, null);
            }
        }
    }
}
