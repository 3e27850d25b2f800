#region Using Directives

using System;
using Devart.SytaTor;

#endregion

namespace TableTypeIndexesQueries
{
  internal class TableTypeIndexes : DefaultConstraintReaderBase
  {
    public TableTypeIndexes()
      : base(DbObjectType.UserTableType, "TableTypeIndexConstraints", false, false)
    {
    }

    public override string GetQuery(string databaseName)
    {
      if (CheckSqlServer2008())
      {
        return PreprocessQuery(
@"SELECT
    s.name AS schema_name
  , t.name AS parent_name
  , i.name
  , RTRIM(COALESCE(k.type, 'IX')) AS type
  , CAST(COALESCE(k.is_system_named, 0) AS bit) AS is_system_named
  , i.is_disabled
  , i.is_unique
  , i.is_unique_constraint
  , i.type AS index_type
  , i.is_padded
  , i.fill_factor
  , i.ignore_dup_key
  , isnull(st.no_recompute, 0) AS is_statistic_no_recompute
  , i.filter_definition
  , i.allow_row_locks
  , i.allow_page_locks
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#else#
  , null AS is_system
#endif#
FROM sys.indexes i WITH (NOLOCK)
  INNER JOIN sys.table_types AS t WITH(NOLOCK) ON i.object_id = t.type_table_object_id
  INNER JOIN sys.objects o WITH (NOLOCK) ON o.object_id = t.type_table_object_id
  INNER JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id
  LEFT JOIN sys.key_constraints k WITH (NOLOCK) ON k.parent_object_id = i.object_id AND k.unique_index_id = i.index_id
  LEFT JOIN sys.stats st WITH (NOLOCK) ON st.stats_id = i.index_id AND st.object_id = i.object_id
#if(is_2012&&!is_azure)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = k.parent_object_id AND fsd.object_id = k.object_id
#endif#
WHERE
  i.index_id > 0 AND i.is_hypothetical = 0
ORDER BY
  schema_name, parent_name, name",
          new[] { GetSqlServer2012Condition(), GetSqlServerAzureCondition() });
      }

      throw new NotSupportedException();
    }
  }
}
