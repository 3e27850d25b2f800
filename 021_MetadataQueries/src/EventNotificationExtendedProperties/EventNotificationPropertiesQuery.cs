/*
 * Loads extended properties attached to event notifications. When a notification sits on a service
 * queue, it re-parents each property's parent onto that queue. The constructor hands the object
 * type and SQL to the shared loader. The Read override runs the loader's own Read first on every
 * row, then adjusts the parent chain.
 */
using ExtendedProperties;

namespace EventNotificationExtendedProperties
{
  internal class EventNotificationPropertiesQuery : ExtendedPropertyLoader
  {
    /// <summary>
    /// Rows are ordered by parent_id, notification name and property name, so all properties of one
    /// notification arrive together. The en.object_id &gt; 0 condition also drops properties whose
    /// major_id matched no notification, because a null object_id fails the comparison.
    /// </summary>
    public EventNotificationPropertiesQuery()
      : base(Devart.SytaTor.DbObjectType.EventNotification, @"SELECT
  en.parent_id,
  p.class,
  en.name as parent,
  SCHEMA_NAME(q.schema_id) as schema_name,
  q.name as queue_name,
  p.name,
  p.value as property_value,
  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,
  en.object_id,
  p.minor_id,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],
  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,
  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation
FROM
  sys.extended_properties AS p WITH(NOLOCK)
LEFT JOIN
  sys.event_notifications AS en WITH(NOLOCK)
  ON p.major_id = en.object_id
LEFT JOIN
  sys.service_queues AS q WITH(NOLOCK)
  ON en.parent_id = q.object_id
WHERE
  p.class = 1 AND
  p.minor_id = 0 AND
  en.object_id > 0
ORDER BY
  en.parent_id,
  en.name,
  p.name")
    {
    }

    protected override void Read(System.Data.IDataReader reader, Devart.SytaTor.DbObjectModels.SqlServer.SqlExtendedPropertyModel model)
    {
      base.Read(reader, model);
      int qnameOrdinal = reader.GetOrdinal("queue_name");
      string qname = reader.IsDBNull(qnameOrdinal) ? null : reader.GetString(qnameOrdinal);
      // When parent_id matches no row in sys.service_queues, the LEFT JOIN gives a null queue_name
      // and model.Parent.Parent stays as base.Read left it. Otherwise the queue is referenced by
      // its schema and name.
      if (!string.IsNullOrEmpty(qname))
      {
        string sname = reader.GetString(reader.GetOrdinal("schema_name"));
        model.Parent.Parent = CreateSchemaReference(sname, qname, Devart.SytaTor.DbObjectType.Queue, null);
      }
    }
  }
}
