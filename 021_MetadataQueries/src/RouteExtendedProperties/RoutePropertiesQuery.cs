/*
 * Loads extended properties of Service Broker routes through the shared loader, without any
 * per-row override.
 */
using ExtendedProperties;

namespace RouteExtendedProperties
{
  internal class RoutePropertiesQuery : ExtendedPropertyLoader
  {
    /// <summary>
    /// route_id is aliased to object_id to match the other property queries' columns. Sorting by
    /// route_id and then property name groups each route's properties together.
    /// </summary>
    public RoutePropertiesQuery()
      : base(Devart.SytaTor.DbObjectType.Route, @"SELECT
  p.class,
  p.name,
  r.name as parent,
  p.value as property_value,
  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,
  r.route_id as object_id,
  p.minor_id,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],
  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,
  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation
FROM
  sys.extended_properties AS p WITH(NOLOCK)
LEFT JOIN sys.routes AS r WITH(NOLOCK)
  ON p.major_id = r.route_id
WHERE
  p.class = 19 AND
  p.minor_id = 0
ORDER BY
  r.route_id,
  p.name")
    {
    }
  }
}
