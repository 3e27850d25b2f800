using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace ViewReaders
{
	internal class ViewReader : ObjectReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public  ViewReader() : base("Views")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public  override string GetQuery(string version)
		{
			// The backup check comes before the version check, so a backup always gets this query
			// whatever its version. It takes the definition and is_schema_bound from
			// sys.sql_modules rather than from OBJECT_DEFINITION and OBJECTPROPERTY.
			if (this.IsBackup)
			{
				return "SELECT\r\n    o.name AS view_name\r\n  , SCHEMA_NAME(o.schema_id) AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , s.definition AS view_definition\r\n  , o.with_check_option\r\n  , o.has_opaque_metadata\r\n  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsQuotedIdentOn') AS bit) AS uses_quoted_identifier\r\n  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsAnsiNullsOn') AS bit)AS uses_ansi_nulls\r\n  , s.is_schema_bound\r\n  , OBJECTPROPERTY(o.object_id, 'IsEncrypted') encrypted\r\n  , isnull(p.name, N'') AS principal_name\r\nFROM\r\n  sys.views AS o WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.sql_modules AS s WITH(NOLOCK)\r\n  ON o.object_id = s.object_id\r\nLEFT JOIN\r\n  sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = o.principal_id\r\nORDER BY\r\n  schema_name,\r\n  view_name";
			}
			if (this.Is2005OrHigher())
            {
                return "SELECT\r\n    o.name AS view_name\r\n  , SCHEMA_NAME(o.schema_id) AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , OBJECT_DEFINITION(o.object_id) AS view_definition\r\n  , o.with_check_option\r\n  , o.has_opaque_metadata\r\n  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsQuotedIdentOn') AS bit) AS uses_quoted_identifier\r\n  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsAnsiNullsOn') AS bit) AS uses_ansi_nulls\r\n  , OBJECTPROPERTY(o.object_id, 'IsSchemaBound') AS is_schema_bound\r\n  , OBJECTPROPERTY(o.object_id, 'IsEncrypted') AS is_encrypted\r\n  , isnull(p.name, N'') AS principal_name\r\nFROM sys.views o WITH (NOLOCK)\r\nLEFT JOIN sys.database_principals p WITH (NOLOCK) ON p.principal_id = o.principal_id\r\nORDER BY\r\n  schema_name,\r\n  view_name";
            }
			else
            {
                // Only views that are neither shipped by Microsoft nor system tables are kept, and
                // views are matched by xtype 'V' after trailing blanks are trimmed.
                return "SELECT\r\n    o.name AS view_name\r\n  , USER_NAME(o.uid) AS schema_name\r\n  , o.crdate AS create_date\r\n  , o.refdate AS modify_date\r\n  , CAST(o.status & 1073741824 AS bit) AS uses_quoted_identifier\r\n  , CAST(o.status & 536870912 AS bit) AS uses_ansi_nulls\r\n  , OBJECTPROPERTY(o.id, 'IsEncrypted') encrypted\r\nFROM\r\n  dbo.sysobjects AS o WITH(NOLOCK)\r\nWHERE\r\n  RTRIM(o.xtype) = 'V' AND OBJECTPROPERTY(o.id, 'IsMSShipped') = 0 AND OBJECTPROPERTY(o.id, 'IsSystemTable') = 0\r\nORDER BY\r\n  schema_name,\r\n  view_name";
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public  override void Read(IDataReader reader)
		{
			SqlViewModel sqlViewModel = new SqlViewModel(new ObjectModelName(this.Context.NameConverter), this.CreateGenericDbObjectIdentifier());
			// The schema name is read before anything else but is used only at registration.
			string @string = reader.GetString(reader.GetOrdinal("schema_name"));
			((DbObjectModel) sqlViewModel).Name = reader.GetString(reader.GetOrdinal("view_name"));
			// A NULL date becomes DateTime.MinValue instead of throwing.
			sqlViewModel.CreateDate = DataReaderHelper.GetNullable<DateTime>(reader, "create_date", DateTime.MinValue);
			sqlViewModel.ModifyDate = DataReaderHelper.GetNullable<DateTime>(reader, "modify_date", DateTime.MinValue);
			sqlViewModel.AnsiQuotes = reader.GetBoolean(reader.GetOrdinal("uses_quoted_identifier"));
			sqlViewModel.AnsiNulls = reader.GetBoolean(reader.GetOrdinal("uses_ansi_nulls"));
			sqlViewModel.IsEncrypted = DataReaderHelper.GetNullable<bool>(reader, (this.Is2005OrHigher() && !this.IsBackup) ? "is_encrypted" : "encrypted", false);
			// The pre-2005 query returns none of these columns, so they are read only for 2005 or
			// later, or for a backup. Reading them otherwise would fail on a missing ordinal.
			if (this.Is2005OrHigher() || this.IsBackup)
			{
				((ViewModel) sqlViewModel).CheckOption = reader.GetBoolean(reader.GetOrdinal("with_check_option"));
				sqlViewModel.ViewMetadata = reader.GetBoolean(reader.GetOrdinal("has_opaque_metadata"));
				// A NULL schema-bound flag is read as false.
				sqlViewModel.IsSchemaBound = DataReaderHelper.GetNullable<bool>(reader, "is_schema_bound", false);
				// The definition is cached only for views not flagged as encrypted. Encrypted
				// views keep no definition text.
				if (!sqlViewModel.IsEncrypted)
				{
					string cachedString = reader.GetString(reader.GetOrdinal("view_definition"));
					((IDbObjectModel) sqlViewModel).SetCachedString((byte) 2, cachedString, this.IsCacheCompressionEnabled());
				}
				string nullable = DataReaderHelper.GetNullable<string>(reader, "principal_name", null);
				// Both newer queries turn a missing principal into an empty string with isnull, so
				// an empty name means no explicit owner is set.
				if (!string.IsNullOrEmpty(nullable))
				{
					sqlViewModel.Owner = this.CreateDbOwnerIdentifier(nullable, DbObjectType.User, "ObjectOwner");
				}
			}
			// The schema name is passed separately, so the model is registered under its schema,
			// which is ensured to exist first.
			this.EnsureSchemaAndRegisterInRepository(sqlViewModel, @string, null);
		}
	}
}

namespace XmlSchemaCollectionReaders
{
	internal class XmlSchemaCollectionPropertyReader : ExtendedPropertyReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public  XmlSchemaCollectionPropertyReader() : base(DbObjectType.XmlSchemaCollection, "XmlSchemaCollectionExtendedProperties")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public  override string GetQuery(string version)
		{
			if (this.Is2005OrHigher())
            {
                // Rows are limited to class 10 and joined on xml_collection_id, so each property
                // attaches to one XML schema collection by schema and name.
                return "SELECT\r\n  SCHEMA_NAME(t.schema_id) AS schema_name,\r\n  t.name AS object_name,\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.xml_schema_collections AS t WITH(NOLOCK) ON p.major_id = t.xml_collection_id\r\nWHERE\r\n  p.class = 10\r\nORDER BY\r\n  schema_name,\r\n  t.name,\r\n  p.name";
            }
			// There is no query for versions before 2005, so this reader cannot run against them.
			throw new NotSupportedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public  override void Read(IDataReader reader)
		{
			SqlExtendedPropertyModel obj = this.CreateSqlExtendedPropertyModel(reader);
			string @string = reader.GetString(reader.GetOrdinal("schema_name"));
			string text = reader.GetString(reader.GetOrdinal("object_name"));
			((DbObjectModel) obj).Parent = this.CreateSchemaObjectIdentifier(@string, text, DbObjectType.XmlSchemaCollection, null);
			// Extended properties carry no schema argument of their own; the schema comes through
			// the parent identifier.
			this.EnsureSchemaAndRegisterInRepository(obj, null);
		}
	}
}

namespace XmlCollectionReaders
{
	internal class XmlCollectionReader : ObjectReaderBase
	{
		public  XmlCollectionReader() : base("XmlCollection")
		{
		}

		public  override string GetQuery(string version)
		{
			// Collections in the schema with id 4 are left out. The text column holds the output
			// of XML_SCHEMA_NAMESPACE for each collection.
			return "SELECT\r\n  c.name AS name,\r\n  s.name AS schema_name,\r\n  XML_SCHEMA_NAMESPACE(s.name, c.name) AS text\r\nFROM sys.xml_schema_collections c WITH(NOLOCK)\r\nINNER JOIN sys.schemas s WITH(NOLOCK)\r\n  ON c.schema_id = s.schema_id\r\nWHERE\r\n  s.schema_id <> 4\r\nORDER BY\r\n  schema_name, name";
		}

		public  override void Read(IDataReader reader)
		{
			SqlXmlSchemaCollectionModel sqlXmlSchemaCollectionModel = new SqlXmlSchemaCollectionModel(new ObjectModelName(this.Context.NameConverter), this.CreateGenericDbObjectIdentifier());
			((DbObjectModel) sqlXmlSchemaCollectionModel).Name = reader.GetString(reader.GetOrdinal("name"));
			// The XML text is read with GetString, so a NULL value here would throw.
			sqlXmlSchemaCollectionModel.XmlData = reader.GetString(reader.GetOrdinal("text"));
			this.EnsureSchemaAndRegisterInRepository(sqlXmlSchemaCollectionModel, reader.GetString(reader.GetOrdinal("schema_name")), null);
		}
	}
}

#if SERVER_READER_REGISTRY
namespace ServerReaders
{
	internal class ServerReaderRegistry : ServerReaderProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void FillServerReaders(IServerReaderContext context)
		{
			// Logins are read only when the server is not Azure SQL; every other reader is
			// registered in both cases.
			if (!this.IsSqlAzureServer(context))
			{
				LoginsReader loginsReader = new LoginsReader();
				context.AddReader(loginsReader);
			}
			DatabaseReader databaseReader = new DatabaseReader();
			NamedObjectReader namedObjectReader = new NamedObjectReader();
			// The named-object reader is tied to the database reader's name before either is
			// added. The readers registered after this depend on one of these two readers.
			namedObjectReader.SetDatabaseName(databaseReader.Name);
			context.AddReader(databaseReader);
			context.AddReader(namedObjectReader);
			this.AddServerObjectReaders(context, databaseReader);
			this.AddServerTriggerReaders(context, databaseReader);
			this.AddServerSettingReaders(context, databaseReader);
			// Logins are added in two passes, once with true and once with false.
			this.AddLoginReaders(context, databaseReader, true);
			this.AddLoginReaders(context, databaseReader, false);
			this.AddServerRoleReaders(context, databaseReader);
			this.AddServerPermissionReaders(context, namedObjectReader);
			this.AddServerAuditReaders(context, namedObjectReader);
			this.AddTableReaders(context, namedObjectReader);
			this.AddViewReaders(context, namedObjectReader);
			this.AddSchemaObjectReaders(context, namedObjectReader);
			this.AddDatabaseUserReaders(context, namedObjectReader);
			this.AddServiceBrokerReaders(context, databaseReader);
			this.AddAvailabilityReaders(context, databaseReader, namedObjectReader);
			this.AddAssemblyReaders(context, namedObjectReader);
			this.AddResourceGovernorClassifierReaders(context, namedObjectReader);
			this.AddFullTextReaders(context, databaseReader, namedObjectReader);
			this.AddSearchPropertyReaders(context, namedObjectReader);
			this.AddExternalLanguageReaders(context, databaseReader);
			this.AddSystemTriggerReaders(context, databaseReader);
			this.AddSpatialIndexReaders(context, databaseReader);
			this.AddResourceGovernorReaders(context, databaseReader);
			this.AddPartitionReaders(context, databaseReader);
			this.AddExternalDataReaders(context, databaseReader, namedObjectReader);
		}
	}
}
#endif
