namespace SqlServer.TableTypeConstraints
{
    internal class TableTypeCheckConstraintReader
        : dso5ZMaW014AXafKBQ.TableIndexesReader
    {
        public TableTypeCheckConstraintReader()
            : base(Devart.SytaTor.DbObjectType.UserTableType)
        {
        }

        public override string GetQuery(string d)
        {
            if (IsSql2008OrLater())
            {
                return PreprocessQuery(
@"SELECT
  schemas.name AS schema_name,
  cols.name AS column_name,
  o.name AS parent_name,
  c.name AS name,
  is_system_named,
  is_not_for_replication,
  is_disabled,
  is_not_trusted,
  definition AS check_definition
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#else#
  , null AS is_system
#endif#
FROM sys.check_constraints AS c WITH(NOLOCK)
  INNER JOIN sys.table_types AS o WITH(NOLOCK) ON c.parent_object_id = o.type_table_object_id
  INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON o.schema_id = schemas.schema_id
  LEFT JOIN sys.columns AS cols ON cols.column_id = c.parent_column_id AND cols.object_id = c.parent_object_id
#if(is_2012&&!is_azure)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id
#endif#
ORDER BY
  schema_name, parent_name",
                        new System.Collections.Generic.KeyValuePair<string, object>[] { GetSql2012QueryParameter(), GetAzureQueryParameter() });
            }

            throw new System.NotSupportedException();
        }
    }
}
