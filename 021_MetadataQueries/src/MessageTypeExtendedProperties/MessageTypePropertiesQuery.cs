/*
 * Loads extended properties of Service Broker message types through the shared extended-property
 * loader, with no extra per-row handling.
 */
using ExtendedProperties;

namespace MessageTypeExtendedProperties
{
	class MessageTypePropertiesQuery : ExtendedPropertyLoader
	{
		/// <summary>
		/// Message types carry no schema, so no schema_name column is returned. message_type_id is
		/// aliased to object_id, and the ORDER BY then uses that alias, so the column names match
		/// the other property queries.
		/// </summary>
		public MessageTypePropertiesQuery()
			: base(Devart.SytaTor.DbObjectType.MessageType, @"SELECT
  p.class,
  p.name,
  mt.name as parent,
  p.value as property_value,
  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,
  mt.message_type_id as object_id,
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
  sys.service_message_types AS mt WITH(NOLOCK)
  ON p.major_id = mt.message_type_id
WHERE
  p.class = 15 AND
  p.minor_id = 0
ORDER BY
  object_id,
  p.name")
		{
		}
	}
}
