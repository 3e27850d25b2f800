/*
 * Loads extended properties of service queues. After the shared loader reads each row, it attaches
 * the queue's schema one level above the property's parent reference.
 */
using ExtendedProperties;

namespace QueueExtendedProperties
{
  internal class QueuePropertiesQuery : ExtendedPropertyLoader
  {
    /// <summary>
    /// The inner join to sys.schemas and the object_id IS NOT NULL condition keep only properties
    /// whose major_id matched a queue. This means schema_name is present on every row that Read
    /// receives.
    /// </summary>
    public QueuePropertiesQuery()
      : base(Devart.SytaTor.DbObjectType.Queue, @"SELECT
  p.class,
  p.name,
  s.name as schema_name,
  q.name as parent,
  p.value as property_value,
  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,
  q.object_id,
  p.minor_id,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],
  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,
  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation
FROM
  sys.extended_properties AS p WITH(NOLOCK)
LEFT JOIN sys.service_queues AS q WITH(NOLOCK)
  ON p.major_id = q.object_id
INNER JOIN sys.schemas AS s
  ON s.schema_id = q.schema_id
WHERE
  p.class = 1 AND
  p.minor_id = 0 AND
  object_id IS NOT NULL
ORDER BY
  q.object_id,
  p.name")
    {
    }

    protected override void Read(System.Data.IDataReader reader, Devart.SytaTor.DbObjectModels.SqlServer.SqlExtendedPropertyModel model)
    {
      base.Read(reader, model);
      // schema_name is read without a null check, relying on the query's filtering. The schema is
      // built as a local reference, not a schema-qualified one.
      model.Parent.Parent = CreateLocalReference(reader.GetString(reader.GetOrdinal("schema_name")), Devart.SytaTor.DbObjectType.Schema, null);
    }
  }
}
