using System.Data;
using System.Collections.Generic;

using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Servers.Reader.SqlServer
{
	partial class SqlServerReaders
	{
		internal class DefaultsModelReader : ModelReaderBase
		{
			public DefaultsModelReader(string server, string database) : base("Defaults", server, database)
			{
			}

			public override string GetQuery(string objectName)
			{
				string query = @"SELECT
  schemas.name AS default_schema,
  defaults.name AS default_name,
  dfn.text AS bound_object_expression
FROM dbo.sysobjects AS defaults WITH(NOLOCK)
INNER JOIN dbo.sysusers AS schemas WITH(NOLOCK) ON defaults.uid = schemas.uid
LEFT JOIN dbo.syscomments AS dfn WITH(NOLOCK) ON defaults.id = dfn.id
WHERE
  RTRIM(defaults.type) = 'D' AND OBJECTPROPERTY(defaults.id, 'IsDefault') = 1 AND defaults.name = N{0} AND schemas.name = N{1}
ORDER BY schemas.name, defaults.name";
				if (SqlServerMetadataProvider2008)
					query = @"SELECT
  schemas.name AS default_schema,
  defaults.name AS default_name,
  dfn.definition AS bound_object_expression
FROM sys.objects AS defaults WITH(NOLOCK)
INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON defaults.schema_id = schemas.schema_id
INNER JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON defaults.object_id = dfn.object_id
WHERE
  RTRIM(defaults.type) = 'D' AND defaults.name = N{0} AND schemas.name = N{1}
ORDER BY schemas.name, defaults.name";

				if (SqlServerMetadataProvider2012)
				{
					query = Context.Template.Expand(@"SELECT
  schemas.name AS default_schema,
  defaults.name AS default_name,
#if(!is_azure)#
  CAST(CASE WHEN fsdo.object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system,
#endif#
  dfn.definition AS bound_object_expression
FROM sys.objects AS defaults WITH(NOLOCK)
#if(!is_azure)#
LEFT JOIN sys.filetable_system_defined_objects as fsdo WITH (NOLOCK)
  ON defaults.parent_object_id = fsdo.parent_object_id AND defaults.object_id = fsdo.object_id
#endif#
INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON defaults.schema_id = schemas.schema_id
INNER JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON defaults.object_id = dfn.object_id
WHERE
  RTRIM(defaults.type) = 'D' AND defaults.name = N{0} AND schemas.name = N{1}
ORDER BY schemas.name, defaults.name", new KeyValuePair<string, object>("is_azure", IsAzureServerType));
				}

				return string.Format(query, EscapeLiteral(ObjectName), EscapeLiteral(SchemaName));
			}

			public override void Read(IDataReader reader)
			{
				var model = new SqlDefaultModel(new ObjectModelName(Context.NameConverter), CreateObjectReference());

				string schema = reader.GetString(reader.GetOrdinal("default_schema"));
				model.Name = reader.GetString(reader.GetOrdinal("default_name"));
				SetExpression(model, reader.GetString(reader.GetOrdinal("bound_object_expression")));
				if (SqlServerMetadataProvider2012 && !IsAzureServerType)
					model.IsSystem = reader.GetNullable<bool>("is_system", false);

				AddModel(model, schema, null);
			}
		}
	}
}
