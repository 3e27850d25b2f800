namespace Devart.Data.SQLite
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Data;
	using System.Data.Common;
	using System.Globalization;
	using System.Text;
	using System.Collections.Generic;
	using System.Reflection;

	using Devart.Common;
	using Devart.Common.Devart.Data.SQLite1141465;

	/// <summary>
	/// Schema provider for SQLite. The constructor hands an embedded metadata stream to
	/// SchemaProviderBase. The methods keep nothing between calls: each request reads the database
	/// again through the connection it is given.
	/// </summary>
	internal class SQLiteMetaDataProvider : SchemaProviderBase
	{
		/// <summary>
		/// Static because it is evaluated in the base-constructor argument list, before the
		/// instance exists. GetManifestResourceStream returns null when no resource has exactly
		/// this name, so the name must match the embedded resource.
		/// </summary>
		static private Stream ThisClassStream()
		{
			Stream metaDataXmlStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.Data.SQLite.MetaData.xml");
			return metaDataXmlStream;
		}

		/// <summary>
		/// Passes the metadata stream, the provider invariant name and the version string on to
		/// SchemaProviderBase unchanged.
		/// </summary>
		public SQLiteMetaDataProvider(string providerInvariantName, string version)
		: base(ThisClassStream(), providerInvariantName, version)
		{
		}

		/// <summary>
		/// Entry point for every collection. The restrictions array is forwarded unchanged, and
		/// each builder reads it by position. For example, Tables takes {catalog, name pattern,
		/// type}.
		/// </summary>
		public override DataTable GetSchema(DbConnection connection, SchemaRequest dbObjectType, string collection, string[] restrictions)
		{
			// A null or empty name gives the same table as asking for "MetaDataCollections".
			if (string.IsNullOrEmpty(collection))
				return GetMetaDataCollections(connection, restrictions);

			// Lower-casing with the invariant culture makes "Tables", "TABLES" and "tables" all
			// match, with no dependence on the current culture.
			switch (collection.ToLowerInvariant())
			{
				case "metadatacollections":
					return GetMetaDataCollections(connection, restrictions);
				case "reservedwords":
					// Casting through object lets the conversion compile whatever the static types
					// are. A connection that is not a DbConnectionBase fails here with
					// InvalidCastException.
					return GetReservedWords((DbConnectionBase)(object)connection, restrictions);
				case "datasourceinformation":
					return GetDataSourceInformation(connection);
				case "datatypes":
					return GetDataTypes();
				case "restrictions":
					return GetRestrictions();
				case "databases":
				case "catalogs":
					return GetCatalogs(connection, restrictions);
				case "tables":
					return GetTables(connection, restrictions);
				case "ssistables":
					return GetSSISTables(connection, restrictions);
				case "columns":
					return GetColumns(connection, restrictions);
				case "ssiscolumns":
					return GetSSISColumns(connection, restrictions);
				case "foreignkeys":
					return GetForeignKeys(connection, restrictions);
				case "foreignkeycolumns":
					return GetForeignKeyColumns(connection, restrictions);
				case "views":
					return GetViews(connection, restrictions);
				case "viewcolumns":
					return GetViewColumns(connection, restrictions);
				case "indexes":
					return GetIndexes(connection, restrictions);
				case "indexcolumns":
					return GetIndexColumns(connection, restrictions);
				case "triggers":
					return GetTriggers(connection, restrictions);
				case "primarykeys":
					return GetPrimaryKeys(connection, restrictions);
				case "uniquekeys":
					return GetUniqueKeys(connection, restrictions);
				case "userdefinedfunctions":
					return GetUserDefinedFunctions(connection, restrictions);
				// Any other name is an error rather than an empty table.
				default:
					throw new ArgumentException(ErrorMessages.GetMessage("RequestedCollectionNotDefined", collection));
			}
		}

		#region Restrictions

		/// <summary>
		/// Fixed table of restrictions per collection. RestrictionNumber is the zero-based index
		/// into the restrictions array that the matching builder reads. Defaults written as "'%'"
		/// are compared literally by GetCatalogs and GetViews, where that exact text means no
		/// filter.
		/// </summary>
		DataTable GetRestrictions()
		{
			DataTable restrictions = new DataTable("Restrictions");

			restrictions.Columns.Add("CollectionName", typeof(string));
			restrictions.Columns.Add("RestrictionName", typeof(string));
			restrictions.Columns.Add("RestrictionDefault", typeof(string));
			restrictions.Columns.Add("RestrictionNumber", typeof(int));

			// Position 0 is the only restriction GetCatalogs reads.
			restrictions.Rows.Add("Catalogs", "CatalogName", "'%'", 0);

			// Index 0 is the catalog, 1 a LIKE pattern on tbl_name, and 2 "system_table" or
			// "table" (see GetTables).
			restrictions.Rows.Add("Tables", "CatalogName", "main", 0);
			restrictions.Rows.Add("Tables", "TableName", "%", 1);
			restrictions.Rows.Add("Tables", "TableType", "table", 2);

			restrictions.Rows.Add("Columns", "CatalogName", "main", 0);
			restrictions.Rows.Add("Columns", "TableName", string.Empty, 1);
			restrictions.Rows.Add("Columns", "ColumnName", string.Empty, 2);

			restrictions.Rows.Add("ForeignKeys", "CatalogName", "main", 0);
			restrictions.Rows.Add("ForeignKeys", "TableName", string.Empty, 1);
			restrictions.Rows.Add("ForeignKeys", "KeyName", string.Empty, 2);

			restrictions.Rows.Add("ForeignKeyColumns", "CatalogName", "main", 0);
			restrictions.Rows.Add("ForeignKeyColumns", "TableName", string.Empty, 1);
			restrictions.Rows.Add("ForeignKeyColumns", "KeyName", string.Empty, 2);

			restrictions.Rows.Add("Views", "CatalogName", "main", 0);
			// GetViews treats this exact quoted text as "all views".
			restrictions.Rows.Add("Views", "ViewName", "'%'", 1);

			restrictions.Rows.Add("ViewColumns", "CatalogName", "main", 0);
			restrictions.Rows.Add("ViewColumns", "ViewName", string.Empty, 1);
			restrictions.Rows.Add("ViewColumns", "ColumnName", string.Empty, 2);

			restrictions.Rows.Add("Indexes", "CatalogName", "main", 0);
			restrictions.Rows.Add("Indexes", "TableName", string.Empty, 1);
			restrictions.Rows.Add("Indexes", "IndexName", string.Empty, 2);

			restrictions.Rows.Add("IndexColumns", "CatalogName", "main", 0);
			restrictions.Rows.Add("IndexColumns", "TableName", string.Empty, 1);
			restrictions.Rows.Add("IndexColumns", "IndexName", string.Empty, 2);
			// IndexColumns is the only collection with four positions; the fourth filters on the
			// column name.
			restrictions.Rows.Add("IndexColumns", "ColumnName", string.Empty, 3);

			restrictions.Rows.Add("Triggers", "CatalogName", "main", 0);
			restrictions.Rows.Add("Triggers", "TableName", "%", 1);
			restrictions.Rows.Add("Triggers", "TriggerName", "%", 2);

			restrictions.Rows.Add("PrimaryKeys", "CatalogName", "main", 0);
			restrictions.Rows.Add("PrimaryKeys", "TableName", string.Empty, 1);
			restrictions.Rows.Add("PrimaryKeys", "KeyName", string.Empty, 2);

			restrictions.Rows.Add("UniqueKeys", "CatalogName", "main", 0);
			restrictions.Rows.Add("UniqueKeys", "TableName", string.Empty, 1);
			restrictions.Rows.Add("UniqueKeys", "KeyName", string.Empty, 2);

			restrictions.Rows.Add("UserDefinedFunctions", "FunctionsName", "'%'", 0);

			return restrictions;
		}

		#endregion

		#region DataCollections

		/// <summary>
		/// Static list of the collections GetSchema accepts. Both parameters are ignored.
		/// </summary>
		private DataTable GetMetaDataCollections(DbConnection conn, string[] restrictions)
		{
			DataTable metaDataCollections = new DataTable("MetaDataCollections");

			metaDataCollections.Columns.Add("CollectionName", typeof(string));
			metaDataCollections.Columns.Add("NumberOfRestrictions", typeof(int));
			metaDataCollections.Columns.Add("NumberOfIdentifierParts", typeof(int));

			// NumberOfIdentifierParts is 0 on every row.
			metaDataCollections.Rows.Add("MetaDataCollections", 0, 0);
			metaDataCollections.Rows.Add("ReservedWords", 0, 0);
			metaDataCollections.Rows.Add("DataSourceInformation", 0, 0);
			metaDataCollections.Rows.Add("DataTypes", 0, 0);
			metaDataCollections.Rows.Add("Restrictions", 0, 0);
			metaDataCollections.Rows.Add("Catalogs", 1, 0);
			metaDataCollections.Rows.Add("Tables", 3, 0);
			metaDataCollections.Rows.Add("Columns", 3, 0);
			metaDataCollections.Rows.Add("ForeignKeys", 3, 0);
			metaDataCollections.Rows.Add("ForeignKeyColumns", 3, 0);
			metaDataCollections.Rows.Add("Views", 2, 0);
			metaDataCollections.Rows.Add("ViewColumns", 3, 0);
			metaDataCollections.Rows.Add("Indexes", 3, 0);
			metaDataCollections.Rows.Add("Indexcolumns", 4, 0);
			metaDataCollections.Rows.Add("Triggers", 3, 0);
			metaDataCollections.Rows.Add("PrimaryKeys", 3, 0);
			metaDataCollections.Rows.Add("UniqueKeys", 3, 0);
			metaDataCollections.Rows.Add("UserDefinedFunctions", 0, 0);
			return metaDataCollections;
		}

		#endregion

		#region SchemaInformationCollections

		/// <summary>
		/// Lists tables from the master table with a Type of "system_table" or "table". The SQL is
		/// a format template filled by GetDataTable.
		/// </summary>
		DataTable GetTables(DbConnection connection, string[] restrictions)
		{
			// Restriction 0, unquoted, selects the attached database. Null or empty falls back to
			// "main" just below.
			string catalog = (restrictions != null && restrictions.Length > 0) ? SQLiteUtils.UnQuoteName(restrictions[0]) : null;
			string tableSchema = "sqlite_master";
			// The temp database keeps its schema in sqlite_temp_master, so "temp" in any letter
			// case switches the master table. Every other catalog reads <catalog>.sqlite_master.
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";
			else if (catalog.ToLowerInvariant() == "temp")
				tableSchema = "sqlite_temp_master";

			// The placeholders are filled by GetDataTable. {0} is the quoted catalog name, {1} the
			// quoted table-name literal, and {3} the catalog as a string literal, so each row
			// reports its catalog. tableSchema is one of two fixed names and is concatenated
			// directly.
			string sql = @"SELECT {3} AS Catalog, 
          tbl_name AS Name,
          CASE WHEN tbl_name LIKE 'sqlite_%' THEN 'system_table' ELSE 'table' END AS Type,
          sql AS SQL,
          rootpage AS RootPage 
        FROM {0}.[" + tableSchema + @"] 
        WHERE [type] LIKE 'table'";

			if (restrictions != null)
			{
				// Restriction 2 narrows by name prefix. "SYSTEM_TABLE" keeps names LIKE 'sqlite_%'
				// and "TABLE" excludes them; any other value adds no condition.
				if (restrictions.Length > 2 && restrictions[2] != null)
				{
					if (SQLiteUtils.UnQuoteName(restrictions[2]).ToUpperInvariant() == "SYSTEM_TABLE")
						sql += @" AND tbl_name LIKE 'sqlite_%'";
					else if (SQLiteUtils.UnQuoteName(restrictions[2]).ToUpperInvariant() == "TABLE")
						sql += @" AND tbl_name NOT LIKE 'sqlite_%'";
				}

				// Restriction 1 is applied with LIKE, so it can carry % and _ wildcards. For
				// example, "Ord%" keeps Orders and OrderLines.
				if (restrictions.Length > 1 && restrictions[1] != null)
					sql += @" AND tbl_name LIKE {1}";
			}

			sql += " ORDER BY Name";

			// Defaults for positions 0 to 2. GetDataTable overwrites each position whose
			// restriction is non-null, and position 0 is taken from restrictions[0] rather than
			// the catalog computed above whenever that entry is non-null.
			return GetDataTable(connection, "Tables", sql, restrictions, new string[] { catalog, "%", "table" });
		}

		/// <summary>
		/// Variant of GetTables that also returns views. Type is "System" for sqlite_-prefixed
		/// names, "View" for views, and "User" otherwise. It always reads
		/// &lt;catalog&gt;.sqlite_master.
		/// </summary>
		DataTable GetSSISTables(DbConnection connection, string[] restrictions)
		{
			string sql = @"SELECT {3} AS Catalog, 
          tbl_name AS Name,
          CASE WHEN tbl_name LIKE 'sqlite_%' THEN 'System' WHEN [type] = 'view' then 'View' ELSE 'User' END AS Type,
          sql AS SQL,
          rootpage AS RootPage 
        FROM {0}.sqlite_master 
        WHERE ([type] LIKE 'table' OR [type] LIKE 'view')";

			// Same type filter as GetTables, applied to views as well as tables.
			if (restrictions != null && restrictions.Length > 2 && restrictions[2] != null)
			{
				if (SQLiteUtils.UnQuoteName(restrictions[2]).ToUpperInvariant() == "SYSTEM_TABLE")
					sql += @" AND tbl_name LIKE 'sqlite_%'";
				else if (SQLiteUtils.UnQuoteName(restrictions[2]).ToUpperInvariant() == "TABLE")
					sql += @" AND tbl_name NOT LIKE 'sqlite_%'";
			}

			if (restrictions != null && restrictions.Length > 1 && restrictions[1] != null)
				sql += @" AND tbl_name LIKE {1}";

			sql += " ORDER BY Name";

			// The catalog comes only from restrictions[0] through GetDataTable and otherwise stays
			// "main".
			return GetDataTable(connection, "Tables", sql, restrictions, new string[] { "main", "%", "table" });
		}

		/// <summary>
		/// Every filter is in the template. {1} matches the table name and {2} the trigger name,
		/// both through LIKE.
		/// </summary>
		DataTable GetTriggers(DbConnection connection, string[] restrictions)
		{
			string sql = @"SELECT {3} AS Catalog, 
          name AS Name,
          tbl_name AS 'Table',
          sql AS SQL
        FROM {0}.sqlite_master
        WHERE [type] LIKE 'trigger' AND [name] LIKE {2} AND tbl_name LIKE {1}";

			// The defaults are already quoted '%' literals, so when no restrictions are given both
			// LIKE conditions match everything. A restriction such as "trg_%" becomes '\'trg_%\''
			// in GetDataTable.
			return GetDataTable(connection, "Triggers", sql, restrictions, new string[] { "main", "'%'", "'%'" });
		}

		/// <summary>
		/// Lists table and view columns. For each matching master row it runs SELECT * with
		/// CommandBehavior.SchemaOnly and copies the reader's schema-table rows into the output
		/// shape. The table and column filters are exact, case-insensitive comparisons, not LIKE
		/// patterns.
		/// </summary>
		DataTable GetColumns(DbConnection connection, string[] restrictions)
		{
			DataTable schema = new DataTable("Columns");

			string catalog = null;
			if (restrictions != null && restrictions.Length > 0)
				catalog = SQLiteUtils.UnQuoteName(restrictions[0]);

			string table = null;
			if (restrictions != null && restrictions.Length > 1)
				table = SQLiteUtils.UnQuoteName(restrictions[1]);

			string column = null;
			if (restrictions != null && restrictions.Length > 2)
				column = SQLiteUtils.UnQuoteName(restrictions[2]);

			schema.Locale = CultureInfo.InvariantCulture;
			schema.Columns.Add("Catalog", typeof(string));
			schema.Columns.Add("Schema", typeof(string));
			schema.Columns.Add("Table", typeof(string));
			schema.Columns.Add("Name", typeof(string));
			schema.Columns.Add("Position", typeof(int));
			schema.Columns.Add("HasDefaultValue", typeof(bool));
			schema.Columns.Add("DefaultValue", typeof(string));
			schema.Columns.Add("Nullable", typeof(bool));
			schema.Columns.Add("TypeName", typeof(string));
			schema.Columns.Add("DbType", typeof(int));
			schema.Columns.Add("CharacterMaximumLength", typeof(int));
			schema.Columns.Add("NumericPrecision", typeof(int));
			schema.Columns.Add("NumericScale", typeof(int));
			schema.Columns.Add("IsUnique", typeof(bool));
			schema.Columns.Add("PrimaryKey", typeof(bool));

			// Same catalog resolution as GetTables: empty means "main", and "temp" reads
			// sqlite_temp_master.
			string tableSchema = "sqlite_master";
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";
			else if (catalog.ToLowerInvariant() == "temp")
				tableSchema = "sqlite_temp_master";

			// BeginLoadData suspends notifications and constraint checks while rows are added. It
			// is paired with EndLoadData at the end.
			schema.BeginLoadData();
			// Both tables and views are enumerated, so view columns appear here too.
			using (SQLiteCommand masterCmd = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1} WHERE [type] LIKE 'table' OR [type] LIKE 'view'",
				SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableSchema)), (SQLiteConnection)connection))
			{
				using (SQLiteDataReader tables = masterCmd.ExecuteSQLiteReader())
				{
					while (tables.Read())
					{
						// Field 2 of a master row is tbl_name. Rows whose name differs from
						// restriction 1, ignoring case, are skipped before any per-table query
						// runs.
						if (!SQLiteUtils.StringIsNullOrEmpty(table) && string.Compare(table, tables.GetString(2), true, CultureInfo.InvariantCulture) != 0)
							continue;

						// The SELECT is only prepared for its result shape. SchemaOnly means no
						// rows are read.
						using (SQLiteCommand schemaCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1}",
						SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tables.GetString(2))), (SQLiteConnection)connection))
						{
							try
							{
								using (SQLiteDataReader schemaTable = schemaCommand.ExecuteSQLiteReader(CommandBehavior.SchemaOnly))
								using (DataTable tableSchema1 = schemaTable.BuildSchemaTable(false))
									foreach (DataRow columnSchema in tableSchema1.Rows)
									{
										// A null or empty column restriction keeps every column.
										// Otherwise only the name that matches ignoring case is
										// kept.
										if (string.Compare(columnSchema[ColumnNames.ColumnName].ToString(), column, true, CultureInfo.InvariantCulture) != 0 && !SQLiteUtils.StringIsNullOrEmpty(column))
											continue;

										DataRow row = schema.NewRow();
										row["Catalog"] = catalog;
										row["Schema"] = columnSchema[ColumnNames.BaseSchemaName];
										row["Table"] = tables.GetString(2);
										row["Name"] = columnSchema[ColumnNames.ColumnName];
										// ColumnOrdinal is copied as is. GetSSISColumns adds 1 to
										// the same value.
										row["Position"] = columnSchema[ColumnNames.ColumnOrdinal];
										// HasDefaultValue is derived from whether the schema row's
										// DefaultValue is DBNull.
										row["HasDefaultValue"] = columnSchema[ExtraColumnNames.DefaultValue] != DBNull.Value;
										row["DefaultValue"] = columnSchema[ExtraColumnNames.DefaultValue];
										row["Nullable"] = columnSchema[ColumnNames.AllowDBNull];
										row["TypeName"] = columnSchema["DataTypeName"];
										// DbType is mapped from the declared type name by
										// SQLiteUtils.TypeNameToDbType. The raw name is also kept
										// in TypeName.
										row["DbType"] = SQLiteUtils.TypeNameToDbType((string)columnSchema["DataTypeName"]);
										row["NumericPrecision"] = columnSchema[ColumnNames.NumericPrecision];
										row["NumericScale"] = columnSchema[ColumnNames.NumericScale];
										row["CharacterMaximumLength"] = columnSchema[ColumnNames.ColumnSize];
										row["IsUnique"] = columnSchema[ColumnNames.IsUnique];
										row["PrimaryKey"] = columnSchema[ColumnNames.IsKey];
										schema.Rows.Add(row);
									}
							}
							catch
							{
								// A failure is swallowed only when no restrictions were passed and
								// the failing object is not a table, so an unreadable view is
								// skipped in a full listing. When restrictions are given, or when
								// a table fails, the exception propagates.
								if (restrictions != null || tables.GetString("type") == "table")
									throw;
							}
						}
					}
				}
			}

			// AcceptChanges marks every added row Unchanged, so callers see no pending changes.
			schema.AcceptChanges();
			schema.EndLoadData();

			return schema;
		}

		/// <summary>
		/// Same walk as GetColumns, with three differences: it always reads
		/// &lt;catalog&gt;.sqlite_master, it has no DbType column, and any failure while reading a
		/// table or view propagates.
		/// </summary>
		DataTable GetSSISColumns(DbConnection connection, string[] restrictions)
		{
			DataTable schema = new DataTable("Columns");

			string catalog = null;
			if (restrictions != null && restrictions.Length > 0)
				catalog = SQLiteUtils.UnQuoteName(restrictions[0]);

			string table = null;
			if (restrictions != null && restrictions.Length > 1)
				table = SQLiteUtils.UnQuoteName(restrictions[1]);

			string column = null;
			if (restrictions != null && restrictions.Length > 2)
				column = SQLiteUtils.UnQuoteName(restrictions[2]);

			// Only the empty case is defaulted. There is no temp switch here.
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";

			schema.Locale = CultureInfo.InvariantCulture;
			schema.Columns.Add("Catalog", typeof(string));
			schema.Columns.Add("Schema", typeof(string));
			schema.Columns.Add("Table", typeof(string));
			schema.Columns.Add("Name", typeof(string));
			schema.Columns.Add("Position", typeof(int));
			schema.Columns.Add("HasDefaultValue", typeof(bool));
			schema.Columns.Add("DefaultValue", typeof(string));
			schema.Columns.Add("Nullable", typeof(bool));
			schema.Columns.Add("TypeName", typeof(string));
			schema.Columns.Add("CharacterMaximumLength", typeof(int));
			schema.Columns.Add("NumericPrecision", typeof(int));
			schema.Columns.Add("NumericScale", typeof(int));
			schema.Columns.Add("IsUnique", typeof(bool));
			schema.Columns.Add("PrimaryKey", typeof(bool));

			schema.BeginLoadData();
			using (SQLiteCommand masterCmd = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.[sqlite_master] WHERE [type] LIKE 'table' OR [type] LIKE 'view'",
				SQLiteUtils.QuoteName(catalog)), (SQLiteConnection)connection))
			{
				using (SQLiteDataReader tables = masterCmd.ExecuteSQLiteReader())
				{
					while (tables.Read())
					{
						if (!SQLiteUtils.StringIsNullOrEmpty(table) && string.Compare(table, tables.GetString(2), true, CultureInfo.InvariantCulture) != 0)
							continue;

						// The reader and schema table are disposed at the end of each iteration,
						// before the next master row is read.
						using (SQLiteCommand schemaCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1}",
						SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tables.GetString(2))), (SQLiteConnection)connection))
						using (SQLiteDataReader schemaTable = schemaCommand.ExecuteSQLiteReader(CommandBehavior.SchemaOnly))
						using (DataTable tableSchema1 = schemaTable.BuildSchemaTable(false))
							foreach (DataRow columnSchema in tableSchema1.Rows)
							{
								if (string.Compare(columnSchema[ColumnNames.ColumnName].ToString(), column, true, CultureInfo.InvariantCulture) != 0 && !SQLiteUtils.StringIsNullOrEmpty(column))
									continue;

								DataRow row = schema.NewRow();
								row["Catalog"] = catalog;
								row["Schema"] = columnSchema[ColumnNames.BaseSchemaName];
								row["Table"] = tables.GetString(2);
								row["Name"] = columnSchema[ColumnNames.ColumnName];
								// Converts the zero-based ColumnOrdinal to 1-based: the first
								// column, ordinal 0, gets Position 1.
								row["Position"] = (int)columnSchema[ColumnNames.ColumnOrdinal] + 1;
								row["HasDefaultValue"] = columnSchema[ExtraColumnNames.DefaultValue] != DBNull.Value;
								row["DefaultValue"] = columnSchema[ExtraColumnNames.DefaultValue];
								row["Nullable"] = columnSchema[ColumnNames.AllowDBNull];
								row["TypeName"] = columnSchema["DataTypeName"];
								row["NumericPrecision"] = columnSchema[ColumnNames.NumericPrecision];
								row["NumericScale"] = columnSchema[ColumnNames.NumericScale];
								row["CharacterMaximumLength"] = columnSchema[ColumnNames.ColumnSize];
								row["IsUnique"] = columnSchema[ColumnNames.IsUnique];
								row["PrimaryKey"] = columnSchema[ColumnNames.IsKey];
								schema.Rows.Add(row);
							}
					}
				}
			}

			schema.AcceptChanges();
			schema.EndLoadData();

			return schema;
		}

		/// <summary>
		/// Lists every key of SqlKeywordTable.KeywordTokens, one row each. The restrictions are
		/// ignored.
		/// </summary>
		DataTable GetReservedWords(DbConnectionBase connection, string[] restrictions)
		{
			DataTable schema = new DataTable("ReservedWords");

			// The single column's name depends on the connection's UseStandardSchemaNames setting:
			// "ReservedWord" when it is true, "Name" otherwise.
			if (connection.UseStandardSchemaNames())
				schema.Columns.Add("ReservedWord", typeof(string));
			else
				schema.Columns.Add("Name", typeof(string));
			foreach (string name in SqlKeywordTable.KeywordTokens.Keys)
				schema.Rows.Add(name);

			return schema;
		}

		/// <summary>
		/// The data-type rows come entirely from an embedded XML resource loaded with
		/// DataTable.ReadXml. The using block disposes the stream after loading.
		/// </summary>
		DataTable GetDataTypes()
		{
			DataTable dataTypes = new DataTable("DataTypes");
			using (Stream dataTypesStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.Data.SQLite.SQLiteDataTypes.xml"))
				dataTypes.ReadXml(dataTypesStream);
			return dataTypes;
		}

		/// <summary>
		/// Builds the single-row DataSourceInformation table. The casts require a SQLiteConnection.
		/// </summary>
		DataTable GetDataSourceInformation(DbConnection conn)
		{
			DataTable dataSourceInformation = new DataTable("DataSourceInformation");

			dataSourceInformation.Locale = CultureInfo.InvariantCulture;

			dataSourceInformation.Columns.Add("CompositeIdentifierSeparatorPattern", typeof(string));
			dataSourceInformation.Columns.Add("DataSourceProductName", typeof(string));
			dataSourceInformation.Columns.Add("DataSourceProductVersion", typeof(string));
			dataSourceInformation.Columns.Add("DataSourceProductVersionNormalized", typeof(string));
			dataSourceInformation.Columns.Add("GroupByBehavior", typeof(int));
			dataSourceInformation.Columns.Add("IdentifierPattern", typeof(string));
			dataSourceInformation.Columns.Add("IdentifierCase", typeof(int));
			dataSourceInformation.Columns.Add("OrderByColumnsInSelect", typeof(bool));
			dataSourceInformation.Columns.Add("ParameterMarkerFormat", typeof(string));
			dataSourceInformation.Columns.Add("ParameterMarkerPattern", typeof(string));
			dataSourceInformation.Columns.Add("ParameterNameMaxLength", typeof(int));
			dataSourceInformation.Columns.Add("ParameterNamePattern", typeof(string));
			dataSourceInformation.Columns.Add("QuotedIdentifierPattern", typeof(string));
			dataSourceInformation.Columns.Add("QuotedIdentifierCase", typeof(int));
			dataSourceInformation.Columns.Add("StatementSeparatorPattern", typeof(string));
			dataSourceInformation.Columns.Add("StringLiteralPattern", typeof(string));
			dataSourceInformation.Columns.Add("SupportedJoinOperators", typeof(int));
			dataSourceInformation.BeginLoadData();
			// The values must stay in the same order as the Columns.Add calls above, since
			// Rows.Add(object[]) fills columns by position.
			dataSourceInformation.Rows.Add(new object[]
				{
					@"\.",										// CompositeIdentifierSeparatorPattern 
					"SQLite Server",                            // DataSourceProductName 
					conn.ServerVersion,							// DataSourceProductVersion 
					((SQLiteConnection)conn).GetNativeConnection().GetNormalizedServerVersion(),	// DataSourceProductVersionNormalized 
					3,                                          // GroupByBehavior 
					@"(^[\p{Lo}\p{Lu}\p{Ll}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Nd}@$#_]*$)|(^\`[^\`\0]|\`\`+\`$)|(^\""[^\""\0]|\""\""+\""$)",  // IdentifierPattern 
					1,                                          // IdentifierCase					
					false,                                      // OrderByColumnsInSelect					
					":{0}",										// ParameterMarkerFormat 
					"@[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)",	// ParameterMarkerPattern 
					255,										// ParameterNameMaxLength 
					@"^[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)",	// ParameterNamePattern
					"(([^\"]|\"\")*)",							// QuotedIdentifierPattern 
					1,											// QuotedIdentifierCase 
					";",										// StatementSeparatorPattern 
					"'(([^']|'')*)'",							// StringLiteralPattern					
					15											// SupportedJoinOperators
				});

			// AcceptChanges leaves the one row Unchanged.
			dataSourceInformation.AcceptChanges();
			dataSourceInformation.EndLoadData();

			return dataSourceInformation;
		}
		#endregion

		#region AdvancedSchemaInformationCollections

		DataTable GetCatalogs(DbConnection connection, string[] restrictions)
		{
			string name = null;
			// Only the exact text "'%'" means "all". Any other value is unquoted and compared
			// ignoring case, and a null or empty name also keeps every database.
			if (restrictions != null && restrictions.Length > 0 && restrictions[0] != "'%'")
				name = SQLiteUtils.UnQuoteName(restrictions[0]);

			DataTable catalogs = new DataTable("Catalogs");

			catalogs.Locale = CultureInfo.InvariantCulture;
			catalogs.Columns.Add("Name", typeof(string));
			catalogs.Columns.Add("Description", typeof(string));
			catalogs.Columns.Add("ID", typeof(long));
			catalogs.BeginLoadData();

			using (SQLiteCommand command = new SQLiteCommand("PRAGMA database_list", (SQLiteConnection)connection))
			using (SQLiteDataReader row = command.ExecuteSQLiteReader())
			{
				// Keeps a row when its name equals the restriction ignoring case, or when no name
				// was given.
				while (row.Read())
					if (string.Compare(row.GetString(1), name, true, CultureInfo.InvariantCulture) == 0 || SQLiteUtils.StringIsNullOrEmpty(name))
					{
						DataRow catalogsRow = catalogs.NewRow();
						catalogsRow["Name"] = row.GetString(1);
						catalogsRow["Description"] = row.GetString(2);
						// ID is the seq value.
						catalogsRow["ID"] = row.GetInt64(0);
						catalogs.Rows.Add(catalogsRow);
					}
			}

			catalogs.AcceptChanges();
			catalogs.EndLoadData();

			return catalogs;
		}

		DataTable GetIndexes(DbConnection connection, string[] restrictions)
		{
			string catalog = null;
			string table = null;
			string indexName = null;
			if (restrictions != null)
			{
				if (restrictions.Length > 0)
					catalog = SQLiteUtils.UnQuoteName(restrictions[0]);

				if (restrictions.Length > 1)
					table = SQLiteUtils.UnQuoteName(restrictions[1]);

				if (restrictions.Length > 2)
					indexName = SQLiteUtils.UnQuoteName(restrictions[2]);
			}

			DataTable indexes = new DataTable("Indexes");
			// Holds the cids of the current table's primary-key columns. It is reset for each
			// table and cleared once a key has been reported, so at most one index per table is
			// flagged as the primary key.
			ArrayList pkOrdinals = new ArrayList();

			indexes.Locale = CultureInfo.InvariantCulture;
			indexes.Columns.Add("Catalog", typeof(string));
			indexes.Columns.Add("Name", typeof(string));
			indexes.Columns.Add("TableCatalog", typeof(string));
			indexes.Columns.Add("TableName", typeof(string));
			indexes.Columns.Add("PrimaryKey", typeof(bool));
			indexes.Columns.Add("Unique", typeof(bool));

			indexes.BeginLoadData();

			// Same catalog resolution as the other collections.
			string tableSchema = "sqlite_master";
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";
			else if (catalog.ToLowerInvariant() == "temp")
				tableSchema = "sqlite_temp_master";

			using (SQLiteCommand tablesCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1} WHERE [type] LIKE 'table'",
				SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableSchema)), (SQLiteConnection)connection))
			using (SQLiteDataReader tables = tablesCommand.ExecuteSQLiteReader())
				while (tables.Read())
				{
					bool hasIntegerPrimaryKey = false;
					// Cleared before the table filter so that a skipped table cannot leave stale
					// ordinals.
					pkOrdinals.Clear();

					if (!SQLiteUtils.StringIsNullOrEmpty(table) && string.Compare(tables.GetString(2), table, true, CultureInfo.InvariantCulture) != 0)
						continue;

					// table_info fields are cid(0), name(1), type(2), notnull(3), dflt_value(4)
					// and pk(5).
					using (SQLiteCommand primaryKeyCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "PRAGMA {0}.table_info({1})",
						SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tables.GetString(2))), (SQLiteConnection)connection))
					using (SQLiteDataReader columns = primaryKeyCommand.ExecuteSQLiteReader())
					{
						while (columns.Read())
							if (columns.GetInt32(5) == 1)
							{
								pkOrdinals.Add(columns.GetInt32(0));
								// The type comparison ignores case, so "integer" also counts.
								if (string.Compare(columns.GetString(2), "INTEGER", true, CultureInfo.InvariantCulture) == 0)
									hasIntegerPrimaryKey = true;
							}

						// SQLite treats a lone INTEGER PRIMARY KEY column as the rowid, and it has
						// no entry in index_list. That is why a row is synthesized for it.
						if (pkOrdinals.Count == 1 && hasIntegerPrimaryKey)
						{
							DataRow indexesRow = indexes.NewRow();
							indexesRow["TableCatalog"] = catalog;
							indexesRow["TableName"] = tables.GetString(2);
							indexesRow["Catalog"] = catalog;
							// For example, table Orders gives "sqlite_master_PK_Orders".
							// GetIndexColumns builds the same name so the two collections join.
							indexesRow["Name"] = string.Format(CultureInfo.InvariantCulture, "sqlite_master_PK_{0}", tables.GetString(2));
							indexesRow["PrimaryKey"] = true;
							indexesRow["Unique"] = true;
							// The index-name restriction is applied to the synthesized name as
							// well.
							if (string.Compare((string)indexesRow["Name"], indexName, true, CultureInfo.InvariantCulture) == 0 || SQLiteUtils.StringIsNullOrEmpty(indexName))
								indexes.Rows.Add(indexesRow);
							// Clearing here means no autoindex of this table is later marked
							// PrimaryKey.
							pkOrdinals.Clear();
						}
					}

					// index_list gives seq(0), name(1) and unique(2) for each index of the table.
					using (SQLiteCommand indexCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "PRAGMA {0}.index_list({1})",
					SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tables.GetString(2))), (SQLiteConnection)connection))
					using (SQLiteDataReader indices = indexCommand.ExecuteSQLiteReader())
						while (indices.Read())
						{
							if (string.Compare(indices.GetString(1), indexName, true, CultureInfo.InvariantCulture) == 0 || SQLiteUtils.StringIsNullOrEmpty(indexName))
							{
								DataRow row = indexes.NewRow();
								row["TableCatalog"] = catalog;
								row["TableName"] = tables.GetString(2);
								row["Catalog"] = catalog;
								row["Name"] = indices.GetString(1);
								row["Unique"] = indices.GetBoolean(2);
								row["PrimaryKey"] = false;

								// Only automatic indexes of this table are candidates: the name is
								// compared in lower case against "sqlite_autoindex_" plus the
								// table name.
								if (pkOrdinals.Count > 0 && indices.GetString(1).ToLowerInvariant().StartsWith("sqlite_autoindex_" + tables.GetString(2).ToLowerInvariant()))
								{
									using (SQLiteCommand index = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "PRAGMA {0}.index_info({1})",
										SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(indices.GetString(1))), (SQLiteConnection)connection))
									using (SQLiteDataReader columns = index.ExecuteSQLiteReader())
									{
										// Counts how many index columns are primary-key cids. It
										// is reset to 0 on the first foreign column so that a
										// partial match cannot pass.
										int count = 0;
										// index_info gives seqno(0), cid(1) and name(2). For
										// example, with a TEXT key on cid 0, pkOrdinals is {0}.
										// Autoindex _1 on cid 0 gives count 1, which equals 1, so
										// it is the primary key. A UNIQUE autoindex on cid 2 stops
										// at once with count 0.
										while (columns.Read())
											if (!pkOrdinals.Contains(columns.GetInt32(1)))
											{
												count = 0;
												break;
											}
											else
												count += 1;

										// The index is taken as the primary key only when every
										// column it lists is a key column and the count equals the
										// number of key columns.
										if (count == pkOrdinals.Count)
										{
											row["PrimaryKey"] = true;
											// Clearing stops any later autoindex of the same table
											// from also being flagged.
											pkOrdinals.Clear();
										}
									}
								}
								indexes.Rows.Add(row);
							}
						}
				}

			indexes.AcceptChanges();
			indexes.EndLoadData();

			return indexes;
		}

		/// <summary>
		/// Asks the connection for the "indexes" collection with the same positional restrictions
		/// (catalog, table, index name) and keeps only primary-key rows.
		/// </summary>
		DataTable GetPrimaryKeys(DbConnection connection, string[] restrictions)
		{
			DataTable primaryKeys = connection.GetSchema("indexes", restrictions);
			primaryKeys.TableName = "PrimaryKeys";
			// Select returns an array snapshot, so removing rows while looping over it does not
			// disturb the loop.
			foreach (DataRow index in primaryKeys.Select("PrimaryKey <> true"))
				primaryKeys.Rows.Remove(index);
			return primaryKeys;
		}

		/// <summary>
		/// Keeps indexes that are unique but not primary keys, so a table's primary key shows up in
		/// PrimaryKeys but never here.
		/// </summary>
		DataTable GetUniqueKeys(DbConnection connection, string[] restrictions)
		{
			DataTable uniqueKeys = connection.GetSchema("indexes", restrictions);
			uniqueKeys.TableName = "UniqueKeys";
			foreach (DataRow index in uniqueKeys.Select("Unique <> true OR PrimaryKey = true"))
				uniqueKeys.Rows.Remove(index);
			return uniqueKeys;
		}

		DataTable GetForeignKeys(DbConnection connection, string[] restrictions)
		{
			string catalog = null;
			if (restrictions != null && restrictions.Length > 0)
				catalog = SQLiteUtils.UnQuoteName(restrictions[0]);

			string table = null;
			if (restrictions != null && restrictions.Length > 1)
				table = SQLiteUtils.UnQuoteName(restrictions[1]);

			string foreignKey = null;
			if (restrictions != null && restrictions.Length > 2)
				foreignKey = SQLiteUtils.UnQuoteName(restrictions[2]);

			DataTable foreignKeys = new DataTable("ForeignKeys");
			foreignKeys.Locale = CultureInfo.InvariantCulture;
			foreignKeys.Columns.Add("Name", typeof(string));
			foreignKeys.Columns.Add("Catalog", typeof(string));
			foreignKeys.Columns.Add("Table", typeof(string));
			foreignKeys.Columns.Add("ReferencedCatalog", typeof(string));
			foreignKeys.Columns.Add("ReferencedTable", typeof(string));
			foreignKeys.Columns.Add("ReferencedKey", typeof(string));

			string tableSchema = "sqlite_master";
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";
			else if (catalog.ToLowerInvariant() == "temp")
				tableSchema = "sqlite_temp_master";


			foreignKeys.BeginLoadData();

			// Only 'table' rows are walked, since views carry no foreign keys.
			using (SQLiteCommand tablesCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1} WHERE [type] LIKE 'table'",
				SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableSchema)), (SQLiteConnection)connection))
			using (SQLiteDataReader tables = tablesCommand.ExecuteSQLiteReader())
				while (tables.Read())
				{
					// The table restriction is an exact, case-insensitive name, not a LIKE
					// pattern.
					if (!SQLiteUtils.StringIsNullOrEmpty(table) && string.Compare(table, tables.GetString(2), true, CultureInfo.InvariantCulture) != 0)
						continue;

					using (SQLiteCommand schemaCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1}",
					SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tables.GetString(2))), (SQLiteConnection)connection))
					using (SQLiteDataReader schemaTable = schemaCommand.ExecuteSQLiteReader(CommandBehavior.SchemaOnly))
					using (SQLiteCommand command = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "PRAGMA {0}.foreign_key_list({1})",
						SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tables.GetString(2))), (SQLiteConnection)connection))
					using (SQLiteDataReader keys = command.ExecuteSQLiteReader())
						while (keys.Read())
						{
							DataRow row = foreignKeys.NewRow();
							string columnTable = SQLiteUtils.UnQuoteName(tables.GetString(2));
							string referencedTable = SQLiteUtils.UnQuoteName(keys.GetString(2));
							// For example, the key with id 1 on Orders that references Customers
							// becomes "FK_Orders_Customers_1".
							row["Name"] = string.Format(CultureInfo.InvariantCulture, "FK_{0}_{1}_{2}", columnTable, referencedTable, keys.GetString(0));
							row["Catalog"] = catalog;
							row["Table"] = columnTable;
							row["ReferencedCatalog"] = catalog;
							row["ReferencedTable"] = referencedTable;

							try
							{
								// Re-enters GetSchema through the connection with {catalog,
								// referenced table}.
								DataTable primaryKey = connection.GetSchema("PrimaryKeys", new string[] { catalog, referencedTable });
								if (primaryKey.Rows.Count > 0)
									row["ReferencedKey"] = primaryKey.Rows[0]["Name"];
							}
							catch { }

							// Restriction 2 is matched ignoring case against the synthesized name.
							if (SQLiteUtils.StringIsNullOrEmpty(foreignKey) || string.Compare(foreignKey, row["Name"].ToString(), true, CultureInfo.InvariantCulture) == 0)
							{
								// Rows of a multi-column key share one name, so only the first row
								// with a given name is added. The comparison here is ordinal and
								// case-sensitive.
								bool exit = false;
								foreach (DataRow fkRow in foreignKeys.Rows)
									if (string.Compare(fkRow["Name"] as string, row["Name"] as string) == 0)
									{
										exit = true;
										break;
									}

								if (!exit)
									foreignKeys.Rows.Add(row);
							}
						}
				}

			foreignKeys.EndLoadData();
			foreignKeys.AcceptChanges();

			return foreignKeys;
		}

		/// <summary>
		/// Same walk as GetForeignKeys, but one row is kept per key column. The ForeignKey value
		/// uses the same FK_&lt;table&gt;_&lt;referenced&gt;_&lt;id&gt; format, so these rows join
		/// to the ForeignKeys collection by name.
		/// </summary>
		DataTable GetForeignKeyColumns(DbConnection connection, string[] restrictions)
		{
			string catalog = null;
			if (restrictions != null && restrictions.Length > 0)
				catalog = SQLiteUtils.UnQuoteName(restrictions[0]);

			string table = null;
			if (restrictions != null && restrictions.Length > 1)
				table = SQLiteUtils.UnQuoteName(restrictions[1]);

			string foreignKey = null;
			if (restrictions != null && restrictions.Length > 2)
				foreignKey = SQLiteUtils.UnQuoteName(restrictions[2]);

			DataTable foreignKeyColumns = new DataTable("ForeignKeyColumns");
			foreignKeyColumns.Locale = CultureInfo.InvariantCulture;
			foreignKeyColumns.Columns.Add("ForeignKey", typeof(string));
			foreignKeyColumns.Columns.Add("Catalog", typeof(string));
			foreignKeyColumns.Columns.Add("Table", typeof(string));
			foreignKeyColumns.Columns.Add("Name", typeof(string));
			foreignKeyColumns.Columns.Add("Position", typeof(int));
			foreignKeyColumns.Columns.Add("ReferencedCatalog", typeof(string));
			foreignKeyColumns.Columns.Add("ReferencedTable", typeof(string));
			foreignKeyColumns.Columns.Add("ReferencedColumn", typeof(string));

			string tableSchema = "sqlite_master";
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";
			else if (catalog.ToLowerInvariant() == "temp")
				tableSchema = "sqlite_temp_master";

			foreignKeyColumns.BeginLoadData();

			using (SQLiteCommand tablesCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1} WHERE [type] LIKE 'table'",
				SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableSchema)), (SQLiteConnection)connection))
			using (SQLiteDataReader tables = tablesCommand.ExecuteSQLiteReader())
				while (tables.Read())
				{
					string tableName = SQLiteUtils.UnQuoteName(tables.GetString(2));
					if (!SQLiteUtils.StringIsNullOrEmpty(table) && string.Compare(table, tableName, true, CultureInfo.InvariantCulture) != 0)
						continue;

					using (SQLiteCommand schemaCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1}",
					SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableName)), (SQLiteConnection)connection))
					using (SQLiteDataReader schemaTable = schemaCommand.ExecuteSQLiteReader(CommandBehavior.SchemaOnly))
					using (SQLiteCommand command = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "PRAGMA {0}.foreign_key_list({1})",
						SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableName)), (SQLiteConnection)connection))
					using (SQLiteDataReader keys = command.ExecuteSQLiteReader())
						while (keys.Read())
						{
							// Field 3 is the child column. Field 4 is the parent column, which can
							// be empty when the key names only the parent table.
							string column = SQLiteUtils.UnQuoteName(keys.GetString(3));
							string referencedTable = SQLiteUtils.UnQuoteName(keys.GetString(2));
							string referencedColumn = SQLiteUtils.UnQuoteName(keys.GetString(4));

							DataRow row = foreignKeyColumns.NewRow();
							row["Catalog"] = catalog;
							row["Table"] = tableName;
							row["Name"] = column;
							row["Position"] = keys.GetInt32(1);
							row["ForeignKey"] = string.Format(CultureInfo.InvariantCulture, "FK_{0}_{1}_{2}", tableName, referencedTable, keys.GetString(0));
							row["ReferencedCatalog"] = catalog;
							row["ReferencedTable"] = referencedTable;

							if (SQLiteUtils.StringIsNullOrEmpty(foreignKey) || string.Compare(foreignKey, row["ForeignKey"].ToString(), true, CultureInfo.InvariantCulture) == 0)
							{
								// The row is added before ReferencedColumn is set. The field is
								// filled afterwards on the row that is already in the table.
								foreignKeyColumns.Rows.Add(row);

								if (!string.IsNullOrEmpty(referencedColumn))
									row["ReferencedColumn"] = referencedColumn;
								else
								{
									// With no explicit parent column, the first IndexColumns row
									// of the referenced table is used. GetIndexColumns lists a
									// synthesized rowid key column before the columns of real
									// indexes.
									DataTable columns1 = GetIndexColumns(connection, new string[] { catalog, referencedTable });
									if (columns1.Rows.Count > 0)
										row["ReferencedColumn"] = columns1.Rows[0]["Name"];
								}
							}
						}
				}

			foreignKeyColumns.EndLoadData();
			foreignKeyColumns.AcceptChanges();

			return foreignKeyColumns;
		}

		/// <summary>
		/// Lists views with the query text that follows the first " AS " of their CREATE VIEW
		/// statement. IsUpdatable is false for every row.
		/// </summary>
		DataTable GetViews(DbConnection connection, string[] restrictions)
		{
			string catalog = null;
			if (restrictions != null && restrictions.Length > 0)
				catalog = SQLiteUtils.UnQuoteName(restrictions[0]);

			string name = null;
			// The exact text "'%'" means all views. Any other value is compared ignoring case with
			// the view's name.
			if (restrictions != null && restrictions.Length > 1 && restrictions[1] != "'%'")
				name = SQLiteUtils.UnQuoteName(restrictions[1]);

			DataTable views = new DataTable("Views");
			views.Locale = CultureInfo.InvariantCulture;
			views.Columns.Add("Catalog", typeof(string));
			views.Columns.Add("Name", typeof(string));
			views.Columns.Add("Definition", typeof(string));
			views.Columns.Add("IsUpdatable", typeof(bool));

			views.BeginLoadData();

			string tableSchema = "sqlite_master";
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";
			else if (catalog.ToLowerInvariant() == "temp")
				tableSchema = "sqlite_temp_master";

			// Rows come back ordered by tbl_name.
			using (SQLiteCommand command = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1} WHERE [type] LIKE 'view' ORDER BY tbl_name",
			SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableSchema)), (SQLiteConnection)connection))
			using (SQLiteDataReader reader = command.ExecuteSQLiteReader())
				while (reader.Read())
					if (string.Compare(reader.GetString(1), name, true, CultureInfo.InvariantCulture) == 0 || SQLiteUtils.StringIsNullOrEmpty(name))
					{
						// Field 4 is the stored sql. CR, LF and tab become spaces so that an "AS"
						// on its own line still matches " AS ".
						string definition = reader.GetString(4).Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
						// Finds the first " AS " ignoring case. For example, "CREATE VIEW v
						// AS\nSELECT a FROM t" gives "SELECT a FROM t".
						int pos = CultureInfo.InvariantCulture.CompareInfo.IndexOf(definition, " AS ", CompareOptions.IgnoreCase);
						// A view whose text has no " AS " is left out.
						if (pos > -1)
						{
							definition = definition.Substring(pos + 4).Trim();

							DataRow row = views.NewRow();
							row["Catalog"] = catalog;
							row["Name"] = reader.GetString(2);
							row["IsUpdatable"] = false;
							row["Definition"] = definition;
							views.Rows.Add(row);
						}
					}
			views.AcceptChanges();
			views.EndLoadData();

			return views;
		}

		/// <summary>
		/// Maps each view column to its source. It runs SELECT * from the view and the extracted
		/// SELECT definition, both SchemaOnly, and pairs their schema rows by position. View names
		/// come from the first, base table and column from the second.
		/// </summary>
		DataTable GetViewColumns(DbConnection connection, string[] restrictions)
		{
			string catalog = null;
			if (restrictions != null && restrictions.Length > 0)
				catalog = SQLiteUtils.UnQuoteName(restrictions[0]);

			string view = null;
			if (restrictions != null && restrictions.Length > 1)
				view = SQLiteUtils.UnQuoteName(restrictions[1]);

			string column = null;
			if (restrictions != null && restrictions.Length > 2)
				column = SQLiteUtils.UnQuoteName(restrictions[2]);

			DataTable viewColumns = new DataTable("ViewColumns");
			viewColumns.Locale = CultureInfo.InvariantCulture;
			viewColumns.Columns.Add("Catalog", typeof(string));
			viewColumns.Columns.Add("View", typeof(string));
			viewColumns.Columns.Add("Name", typeof(string));
			viewColumns.Columns.Add("TableCatalog", typeof(string));
			viewColumns.Columns.Add("TableName", typeof(string));
			viewColumns.Columns.Add("TableColumn", typeof(string));

			string tableSchema = "sqlite_master";
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";
			else if (catalog.ToLowerInvariant() == "temp")
				tableSchema = "sqlite_temp_master";

			viewColumns.BeginLoadData();

			using (SQLiteCommand viewsCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1} WHERE [type] LIKE 'view'",
			SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableSchema)), (SQLiteConnection)connection))
			using (SQLiteDataReader views = viewsCommand.ExecuteSQLiteReader())
				while (views.Read())
				{
					// The view restriction is an exact, case-insensitive name.
					if (!SQLiteUtils.StringIsNullOrEmpty(view) && string.Compare(view, views.GetString(2), true, CultureInfo.InvariantCulture) != 0)
						continue;

					// Errors in preparing either query are swallowed when listing all views and
					// rethrown when a single view was requested.
					try
					{
						using (SQLiteCommand viewCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1}",
						SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(views.GetString(2))), (SQLiteConnection)connection))
						{
							// Same " AS " extraction as GetViews, without the trim.
							string definition = views.GetString(4).Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
							int pos = CultureInfo.InvariantCulture.CompareInfo.IndexOf(definition, " AS ", CompareOptions.IgnoreCase);
							// Here continue moves to the next view, leaving the using and try
							// blocks.
							if (pos < 0)
								continue;
							definition = definition.Substring(pos + 4);
							// The definition runs on its own, so its schema reports BaseTableName
							// and ColumnName for each column.
							using (SQLiteCommand definitionCommand = new SQLiteCommand(definition, (SQLiteConnection)connection))
							using (SQLiteDataReader viewTable = viewCommand.ExecuteSQLiteReader(CommandBehavior.SchemaOnly))
							using (SQLiteDataReader definitionTable = definitionCommand.ExecuteSQLiteReader(CommandBehavior.SchemaOnly))
							using (DataTable viewSchema = viewTable.BuildSchemaTable(false))
							using (DataTable definitionSchema = definitionTable.BuildSchemaTable(false))
								for (pos = 0; pos < definitionSchema.Rows.Count; pos++)
								{
									DataRow viewRow = viewSchema.Rows[pos];
									DataRow definitionRow = definitionSchema.Rows[pos];

									if (string.Compare(viewRow[ColumnNames.ColumnName].ToString(), column, true, CultureInfo.InvariantCulture) != 0 && !SQLiteUtils.StringIsNullOrEmpty(column))
										continue;

									DataRow row = viewColumns.NewRow();

									row["Catalog"] = catalog;
									row["View"] = views.GetString(2);
									row["TableCatalog"] = catalog;
									row["TableName"] = definitionRow[ColumnNames.BaseTableName];
									// TableColumn is set only when a base table is known. Computed
									// columns leave both fields DBNull.
									if (!(row["TableName"] is DBNull))
										row["TableColumn"] = definitionRow[ColumnNames.ColumnName];
									row["Name"] = viewRow[ColumnNames.ColumnName];
									viewColumns.Rows.Add(row);
								}
						}
					} 
					catch
					{
						// Rethrowing only under a name restriction means one broken view cannot
						// empty a full listing.
						if (!SQLiteUtils.StringIsNullOrEmpty(view))
							throw;
					}
				}

			viewColumns.EndLoadData();
			viewColumns.AcceptChanges();

			return viewColumns;
		}

		DataTable GetIndexColumns(DbConnection connection, string[] restrictions)
		{
			string catalog = null;
			string table = null;
			string indexName = null;
			string columnName = null;
			if (restrictions != null)
			{
				if (restrictions.Length > 0)
					catalog = SQLiteUtils.UnQuoteName(restrictions[0]);

				if (restrictions.Length > 1)
					table = SQLiteUtils.UnQuoteName(restrictions[1]);

				if (restrictions.Length > 2)
					indexName = SQLiteUtils.UnQuoteName(restrictions[2]);

				if (restrictions.Length > 3)
					columnName = SQLiteUtils.UnQuoteName(restrictions[3]);
			}

			DataTable indexColumns = new DataTable("IndexColumns");
			// Maps the cid of a key column to its name. It is cleared for each table.
			Dictionary<int, string> pkOrdinalToColumnName = new Dictionary<int, string>();

			indexColumns.Locale = CultureInfo.InvariantCulture;
			indexColumns.Columns.Add("IndexCatalog", typeof(string));
			indexColumns.Columns.Add("Index", typeof(string));
			indexColumns.Columns.Add("TableCatalog", typeof(string));
			indexColumns.Columns.Add("TableName", typeof(string));
			indexColumns.Columns.Add("Name", typeof(string));
			indexColumns.Columns.Add("Position", typeof(int));

			string tableSchema = "sqlite_master";
			if (SQLiteUtils.StringIsNullOrEmpty(catalog))
				catalog = "main";
			else if (catalog.ToLowerInvariant() == "temp")
				tableSchema = "sqlite_temp_master";

			indexColumns.BeginLoadData();

			using (SQLiteCommand tablesCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.{1} WHERE [type] LIKE 'table'",
				SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tableSchema)), (SQLiteConnection)connection))
			using (SQLiteDataReader tables = tablesCommand.ExecuteSQLiteReader())
				while (tables.Read())
				{
					bool hasIntegerPrimaryKey = false;
					pkOrdinalToColumnName.Clear();

					if (!SQLiteUtils.StringIsNullOrEmpty(table) && string.Compare(tables.GetString(2), table, true, CultureInfo.InvariantCulture) != 0)
						continue;

					using (SQLiteCommand primaryKeyCommand = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "PRAGMA {0}.table_info({1})",
						SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(tables.GetString(2))), (SQLiteConnection)connection))
					using (SQLiteDataReader columns = primaryKeyCommand.ExecuteSQLiteReader())
					{
						// Same pk == 1 and INTEGER test as in GetIndexes.
						while (columns.Read())
							if (columns.GetInt32(5) == 1)
							{
								pkOrdinalToColumnName.Add(columns.GetInt32(0), columns.GetString(1));
								if (string.Compare(columns.GetString(2), "INTEGER", true, CultureInfo.InvariantCulture) == 0)
									hasIntegerPrimaryKey = true;
							}

						// One entry whose type is INTEGER means the key is the rowid, so the row
						// mirrors the index that GetIndexes synthesizes.
						if (pkOrdinalToColumnName.Count == 1 && hasIntegerPrimaryKey)
						{
							foreach (KeyValuePair<int, string> ordinalName in pkOrdinalToColumnName)
							{
								DataRow row = indexColumns.NewRow();
								row["IndexCatalog"] = catalog;
								row["Index"] = string.Format(CultureInfo.InvariantCulture, "sqlite_master_PK_{0}", tables.GetString(2));
								row["TableCatalog"] = catalog;
								row["TableName"] = tables.GetString(2);
								row["Name"] = ordinalName.Value;
								// Position here is the column's cid in the table. In real indexes
								// below, it is the place within the index.
								row["Position"] = ordinalName.Key;

								// Only the index-name restriction is checked for this synthesized
								// row.
								if (SQLiteUtils.StringIsNullOrEmpty(indexName) || string.Compare(indexName, (string)row["Index"], true, CultureInfo.InvariantCulture) == 0)
									indexColumns.Rows.Add(row);
							}
						}
					}

					// The table name is placed in a string literal with each single quote doubled.
					// For example, O'Hara becomes 'O''Hara'.
					string sql = string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}.[sqlite_master] WHERE [type] LIKE 'index' AND [tbl_name] LIKE '{1}'",
						SQLiteUtils.QuoteName(catalog), tables.GetString(2).Replace("'", "''"));
					using (SQLiteCommand indexCommand = new SQLiteCommand(sql, (SQLiteConnection)connection))
					using (SQLiteDataReader indecies = indexCommand.ExecuteSQLiteReader())
						while (indecies.Read())
						{
							// The counter starts at 0 for each index.
							int position = 0;

							// Field 1 of the master row is the index name. A null or empty
							// restriction keeps every index.
							if (SQLiteUtils.StringIsNullOrEmpty(indexName) || string.Compare(indexName, indecies.GetString(1), true, CultureInfo.InvariantCulture) == 0)
							{
								using (SQLiteCommand index = new SQLiteCommand(string.Format(CultureInfo.InvariantCulture, "PRAGMA {0}.index_info({1})",
									SQLiteUtils.QuoteName(catalog), SQLiteUtils.QuoteName(indecies.GetString(1))), (SQLiteConnection)connection))
								using (SQLiteDataReader columns = index.ExecuteSQLiteReader())
									while (columns.Read())
									{
										DataRow row = indexColumns.NewRow();
										row["IndexCatalog"] = catalog;
										row["Index"] = indecies.GetString(1);
										row["TableCatalog"] = catalog;
										row["TableName"] = indecies.GetString(2);
										row["Name"] = columns.GetString(2);
										// The increment happens before the column filter, so a
										// kept row still shows its true place. For example, in an
										// index on (a, b), filtering on "b" gives one row with
										// Position 1.
										row["Position"] = position++;

										// Restriction 3 is an exact, case-insensitive column name.
										if (SQLiteUtils.StringIsNullOrEmpty(columnName) || string.Compare(columnName, row["Name"].ToString(), true, CultureInfo.InvariantCulture) == 0)
											indexColumns.Rows.Add(row);
									}
							}
						}
				}

			indexColumns.EndLoadData();
			indexColumns.AcceptChanges();

			return indexColumns;
		}

		/// <summary>
		/// Lists the functions and collations registered on this connection, not the database
		/// schema. The restrictions are ignored.
		/// </summary>
		DataTable GetUserDefinedFunctions(DbConnection connection, string[] restrictions)
		{
			DataTable userDefinedFunctions = new DataTable("UserDefinedFunctions");

			userDefinedFunctions.Locale = CultureInfo.InvariantCulture;
			userDefinedFunctions.Columns.Add("FinctionName", typeof(string));
			userDefinedFunctions.Columns.Add("ArgumentCount", typeof(int));
			userDefinedFunctions.Columns.Add("Type", typeof(string));
			userDefinedFunctions.Columns.Add("IsPredefined", typeof(bool));

			userDefinedFunctions.BeginLoadData();

			SQLiteConnection sqliteConnection = (SQLiteConnection)connection;
			// Reads the connection's registeredFunctions dictionary. Row order follows its
			// enumeration.
			foreach (SQLiteCallbackContext function in sqliteConnection.registeredFunctions.Values)
			{
				DataRow row = userDefinedFunctions.NewRow();
				row["FinctionName"] = function.Target.GetName();
				row["ArgumentCount"] = function.Target.GetArgumentCount();
				// An SQLiteFunctionBase target is reported as "AGGREGATE" and a CollationFunction
				// as "COLLATION". Anything else is "SCALAR". The SQLiteFunctionBase test runs
				// first.
				row["Type"] = (function.Target is SQLiteFunctionBase) ? "AGGREGATE" :
					(function.Target is CollationFunction) ? "COLLATION" : "SCALAR";
				// IsPredefined is filled from the registration's IsDeterministic flag.
				row["IsPredefined"] = function.IsDeterministic;
				userDefinedFunctions.Rows.Add(row);
			}

			userDefinedFunctions.AcceptChanges();
			userDefinedFunctions.EndLoadData();

			return userDefinedFunctions;
		}

		/// <summary>
		/// Fills a formatted query template and runs it through SQLiteDataAdapter. param holds the
		/// default value for each restriction position and is overwritten in place, so restrictions
		/// must have no more entries than param.
		/// </summary>
		private DataTable GetDataTable(DbConnection connection, string name, string sql, string[] restrictions, string[] param)
		{
			int i = 0;
			if (restrictions != null)
				foreach (string restriction in restrictions)
				{
					if (restriction != null)
					{
						// Position 0 (the catalog) and defaults of "main" or "temp" are inserted
						// raw. Every other non-null restriction becomes a SQL string literal with
						// single quotes doubled. For example, "Orders" becomes 'Orders'.
						if (i != 0 && param[i] != "main" && param[i] != "temp")
							param[i] = "'" + SQLiteUtils.UnQuoteName(restriction).Replace("'", "''") + "'";
						else
							param[i] = SQLiteUtils.UnQuoteName(restriction);
					}

					i++;
				}

			// args gets one extra slot at the end, so with three params the template can use {0}
			// to {3}.
			string[] args = new string[param.Length + 1];
			param.CopyTo(args, 0);
			// {0} is the catalog quoted as an identifier, for use in FROM <catalog>.sqlite_master.
			args[0] = SQLiteUtils.QuoteName(param[0]);
			// The last slot is the catalog as a string literal. With param[0] "main", it is
			// 'main', which the templates select as the Catalog column.
			args[param.Length] = "'" + param[0].Replace("'", "''") + "'";

			// string.Format fills the template with no culture given. Fill then loads every result
			// row into a new table named after the collection.
			SQLiteDataAdapter adapter = new SQLiteDataAdapter(string.Format(sql, args), (SQLiteConnection)connection);
			DataTable result = new DataTable(name);
			adapter.Fill(result);
			return result;
		}
		#endregion
	}
}
