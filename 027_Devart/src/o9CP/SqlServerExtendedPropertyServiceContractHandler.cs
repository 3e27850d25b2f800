/*
 * Gives L9VS the name, the Contract object type and a query that reads the extended properties of
 * one service contract by joining sys.extended_properties to sys.service_contracts.
 */
namespace o9CP
{
    internal class SqlServerExtendedPropertyServiceContractHandler : L9VS
    {
        /// <summary>
        /// This query text begins with a line break. It keeps rows with class 16 and minor_id 0
        /// whose contract name matches N{0}, and sorts them by contract id, then property name.
        /// string_value and dbcollation follow the same CASE rules as in the other handlers passed
        /// to L9VS.
        /// </summary>
        public SqlServerExtendedPropertyServiceContractHandler(string name)
            : base(name, Devart.SytaTor.DbObjectType.Contract, "\r\nSELECT\r\n  p.class,\r\n  p.name,\r\n  sc.name as parent,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  sc.service_contract_id as object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN sys.service_contracts AS sc WITH(NOLOCK)\r\n  ON p.major_id = sc.service_contract_id\r\nWHERE\r\n  p.class = 16 AND\r\n  p.minor_id = 0 AND\r\n  sc.name = N{0}\r\nORDER BY\r\n  sc.service_contract_id,\r\n  p.name")
        {
        }
    }
}
