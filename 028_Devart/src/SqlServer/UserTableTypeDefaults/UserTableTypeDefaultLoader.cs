using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using SqlServer.DefaultConstraints;

namespace SqlServer.UserTableTypeDefaults
{
    internal class UserTableTypeDefaultLoader : DefaultConstraintLoader
    {
        public UserTableTypeDefaultLoader(string udttName, string schemaName)
			: base(DbObjectType.UserTableType, udttName, schemaName)
        {
        }

        public override string GetQuery(string schemaObjectTypeSelection)
        {
			if (IsSql2008OrLater())
			{
				return string.Format(PreprocessQuery(@"SELECT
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
WHERE o.name = N{0} AND schemas.name = N{1}
ORDER BY
  schema_name, parent_name", new KeyValuePair<string, object>[] { CreateSql2012Condition(), CreateAzureCondition() }), Context.NameConverter.ValidateString(GetObjectName()), Context.NameConverter.ValidateString(GetSchemaName()));
			}
			throw new NotSupportedException();
        }
    }
}
