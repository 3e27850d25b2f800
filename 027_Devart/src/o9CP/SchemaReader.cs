/*
 * Loads one schema, found by name, as a SqlSchemaModel under the root database model. When R9NO()
 * is true, the query reads sys.schemas together with the owning principal. Otherwise it reads
 * dbo.sysusers, which has no owner column, so Read sets Owner only in the first case.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
	internal class SchemaReader : M9Ni
	{
		private IDbObjectModel databaseModel;

		private string schemaName;

		public SchemaReader(string schemaName) : base("Schemas")
		{
			this.SchemaName = schemaName;
		}

		public string SchemaName
		{
			get
			{
				return this.schemaName;
			}
			private set
			{
				this.schemaName = value;
			}
		}

		public override string GetQuery(string name)
		{
			// The catalog query keeps owners of type S, U, R or A, and the sysusers query keeps
			// rows whose status is nonzero.
			return string.Format(base.R9NO() ? "SELECT\r\n  s.name,\r\n  p.name AS principal_name\r\nFROM sys.schemas s WITH(NOLOCK), sys.database_principals p WITH(NOLOCK)\r\nWHERE s.principal_id = p.principal_id AND RTRIM(p.type) IN ('S','U','R','A') AND s.name = N{0}\r\nORDER BY s.name" : "SELECT\r\n  name \r\nFROM dbo.sysusers WITH(NOLOCK)\r\nWHERE status != 0 AND name = N{0}\r\nORDER BY name", new object[]
			{
				base.K9N2(this.SchemaName)
			});
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.databaseModel = this.Context.GetRootModel(global::Devart.SytaTor.DbObjectType.Database);
		}

		public override void Read(IDataReader reader)
		{
			SqlSchemaModel sqlSchemaModel = new SqlSchemaModel(base.w9Ss());
			sqlSchemaModel.Name = reader.GetString(reader.GetOrdinal("name"));
			if (base.R9NO())
			{
				sqlSchemaModel.Owner = new DbObjectReference
				{
					Name = reader.GetString(reader.GetOrdinal("principal_name")),
					Location = base.w9Ss(),
					Type = (global::Devart.SytaTor.DbObjectType.User | global::Devart.SytaTor.DbObjectType.DatabaseRole | global::Devart.SytaTor.DbObjectType.ApplicationRole)
				};
			}
			this.AddSchema(sqlSchemaModel);
		}

		private void AddSchema(IDbObjectModel schema)
		{
			// RootUID and ParentUID both take the database's UID, since the schema sits directly
			// under the database. BeforeFetch must have run for databaseModel to be set.
			schema.RootUID = (schema.ParentUID = this.databaseModel.UID);
			schema.Parent = base.G9SX(this.databaseModel.Name, global::Devart.SytaTor.DbObjectType.Database, null);
			base.e9SK(schema, null);
		}
	}
}
