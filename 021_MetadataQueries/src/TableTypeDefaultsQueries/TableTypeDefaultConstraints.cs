#region Using Directives

using System;
using Devart.SytaTor;
using DefaultConstraints;

#endregion

namespace TableTypeDefaultsQueries
{
  internal class TableTypeDefaultConstraints : DefaultConstraintReader
  {
    public TableTypeDefaultConstraints()
      : base(DbObjectType.UserTableType)
    {
    }

    public override string GetQuery(string databaseName)
    {
      if (CheckSqlServer2008())
      {
        return PreprocessQuery(
@"SELECT
  schemas.name AS schema_name,
  o.name AS parent_name,
  c.name AS name,
  c.object_id AS object_id,
  c.schema_id,
  c.parent_object_id,
  is_system_named,
  col.name AS column_name,
  definition AS default_definition
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#else#
  , null AS is_system
#endif#
FROM sys.default_constraints AS c WITH(NOLOCK)
  INNER JOIN sys.table_types AS o WITH(NOLOCK) ON c.parent_object_id = o.type_table_object_id
  INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON o.schema_id = schemas.schema_id
  INNER JOIN sys.columns col WITH (NOLOCK) ON col.object_id = c.parent_object_id AND col.column_id = c.parent_column_id
#if(is_2012&&!is_azure)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id
#endif#
ORDER BY
  schema_name, parent_name",
          new[] { GetSqlServer2012Condition(), GetSqlServerAzureCondition() });
      }

      throw new NotSupportedException();
    }
  }
}
