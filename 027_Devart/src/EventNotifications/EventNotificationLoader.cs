/*
 * Loads the extended properties attached to one event notification, chosen by name, and links that
 * notification to the service queue joined through its parent_id. The query template, with its {0}
 * name slot, goes to the base loader, whose Read fills each property model before the override
 * here adds the queue reference.
 */
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace EventNotifications
{
	internal class EventNotificationLoader : ExtendedPropertyLoaderBase {
		/// <summary>
		/// Numeric and decimal property values are also returned as nvarchar text in string_value,
		/// and rows are ordered by parent, notification name and property name.
		/// </summary>
		public EventNotificationLoader(string connectionString) : base(connectionString, DbObjectType.EventNotification, "SELECT\r\n  en.parent_id,\r\n  p.class,\r\n  en.name as parent,\r\n  SCHEMA_NAME(q.schema_id) as schema_name,\r\n  q.name as queue_name,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  en.object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.event_notifications AS en WITH(NOLOCK)\r\n  ON p.major_id = en.object_id\r\nLEFT JOIN\r\n  sys.service_queues AS q WITH(NOLOCK)\r\n  ON en.parent_id = q.object_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  en.object_id > 0 AND\r\n  en.name = N{0}\r\nORDER BY\r\n  en.parent_id,\r\n  en.name,\r\n  p.name") {
		}

		protected override void Read(IDataReader dataReader, SqlExtendedPropertyModel model) {
			base.Read(dataReader, model);
			// The queue is LEFT JOINed, so queue_name can be NULL; a NULL or empty name leaves the
			// parent chain untouched.
			var queueName = dataReader.IsDBNull(dataReader.GetOrdinal("queue_name")) ? null : dataReader.GetString(dataReader.GetOrdinal("queue_name"));
			if (!string.IsNullOrEmpty(queueName))
			{
				// The Parent of the model's parent becomes a schema-scoped Queue reference, built
				// from the queue's schema name and queue name.
				var schemaName = dataReader.GetString(dataReader.GetOrdinal("schema_name"));
				((DbObjectModel)model).Parent.Parent = CreateSchemaReference(schemaName, queueName, DbObjectType.Queue, null);
			}
		}
	}
}
