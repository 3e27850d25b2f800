using System;
using System.Collections.Generic;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace Devart.SytaTor.ZalbeLia.SqlServer.DbInfo.Readers
{
  internal class TableTypeCheckConstraints : CheckBase
  {
    public TableTypeCheckConstraints(string tableName, string schemaName)
      : base(DbObjectType.UserTableType, tableName, schemaName)
    {
    }

    public override string GetQuery(string filter)
    {
      if (IsSqlServer2008Family())
      {
        return String.Format(PreprocessQuery(@"SELECT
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
  LEFT JOIN sys.columns AS cols WITH (NOLOCK) ON cols.column_id = c.parent_column_id AND cols.object_id = c.parent_object_id
#if(is_2012&&!is_azure)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id
#endif#
WHERE o.name = N{0} AND schemas.name = N{1}
ORDER BY
  schema_name, parent_name", new KeyValuePair<string, object>[] { Sql2012Define(), AzureDefine() }), Unicoder(GetTableName()), Unicoder(GetSchemaName()));
      }

      throw new NotSupportedException();
    }
  }
}
