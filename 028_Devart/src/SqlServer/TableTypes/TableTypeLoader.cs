/*
 * Loads one user-defined table type by name and schema into a SqlTableTypeModel and passes it,
 * with its schema name, to AddUdsMembers.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace SqlServer.TableTypes
{
	internal class TableTypeLoader : SchemaObjectLoaderBase
	{
		public TableTypeLoader(string typeName, string schemaName)
			: base("TableType", typeName, schemaName)
		{
		}

		public override string GetQuery(string schemaObjectTypeSelection)
		{
			// The query is built only on SQL Server 2008 or later; an older server gets a
			// NotSupportedException instead of a query.
			if (IsSql2008OrLater())
			{
				return string.Format(
@"SELECT
  t.name AS name,
  s.name AS schema_name
FROM
  sys.table_types AS t WITH(NOLOCK)
INNER JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON t.schema_id = s.schema_id
WHERE
  t.name = N{0} AND
  s.name = N{1}
ORDER BY
  s.name,
  t.name", Context.NameConverter.ValidateString(GetObjectName()), Context.NameConverter.ValidateString(GetSchemaName()));
			}
			throw new NotSupportedException();
		}

		public override void Read(IDataReader reader)
		{
			// Only the name is set on the model here; the schema name goes to AddUdsMembers.
			TableTypeModel model = new SqlTableTypeModel(new ObjectModelName(Context.NameConverter), GetProviderFactory());
			model.Name = reader.GetString(reader.GetOrdinal("name"));
			AddUdsMembers(model, reader.GetString(reader.GetOrdinal("schema_name")), null);
		}
	}
}
