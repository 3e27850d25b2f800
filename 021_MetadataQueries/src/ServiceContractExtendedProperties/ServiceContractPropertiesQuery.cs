/*
 * Loads extended properties of service contracts via the shared extended-property loader; this
 * class adds no reading logic.
 */
using ExtendedProperties;

namespace ServiceContractExtendedProperties
{
	internal class ServiceContractPropertiesQuery : ExtendedPropertyLoader
	{
		/// <summary>
		/// The object type passed is Contract. service_contract_id is exposed as object_id, and
		/// rows are sorted by contract id and property name, so one contract's properties are
		/// contiguous.
		/// </summary>
		public ServiceContractPropertiesQuery()
			: base(Devart.SytaTor.DbObjectType.Contract, @"
SELECT
  p.class,
  p.name,
  sc.name as parent,
  p.value as property_value,
  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,
  sc.service_contract_id as object_id,
  p.minor_id,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],
  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,
  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation
FROM
  sys.extended_properties AS p WITH(NOLOCK)
LEFT JOIN sys.service_contracts AS sc WITH(NOLOCK)
  ON p.major_id = sc.service_contract_id
WHERE
  p.class = 16 AND
  p.minor_id = 0
ORDER BY
  sc.service_contract_id,
  p.name")
		{
		}
	}
}
