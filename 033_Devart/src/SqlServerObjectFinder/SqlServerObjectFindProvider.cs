/*
 * Searches the databases of one SQL Server instance for objects of chosen types, matching by name,
 * by DDL text or by data held in tables. SearchOperation builds one UNION ALL catalog query
 * through GetFindObjectQuery and runs it once for each database in OwnerObjects. GetServerObjects
 * keeps the rows whose name or schema matches the pattern in memory. The mode then sends matches
 * to AddResult, to the DDL generator and FullTextSearch, or to LookForData. Type lists come from
 * the private arrays, pruned by CheckObjectTypesSupport against what the server reports, and
 * queries switch between dbo.sys* tables and sys.* views by server version number.
 */
namespace SqlServerObjectFinder
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Linq;
	using System.Text;

	using Devart.Data.SqlServer;
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjects.SqlServer;
	using Devart.SytaTor.SqlServer;
	using Devart.SytaTor.Utils;
	using SR = Devart.SytaTor.SR;
	using Devart.Shell;
	using Devart.Shell.Utils;

	/// <summary>
	/// Represents a provider, unifying search for database objects across all databases on the current server.
	/// </summary>
	internal class SqlServerObjectFindProvider : DbObjectFindProvider
	{
		/// <summary>
		/// Returns a list of database object types supported by the current provider.
		/// </summary>
		/// <param name="mode">Sets the search mode. Determines which types of database objects should be returned by the function.</param>
		/// <returns>
		/// List of supported database object types.
		/// </returns>
		public override List<string> GetSearchObjectTypes(ObjectSearchMode mode)
		{
			// Table and View are always offered. ObjectName mode adds _allObjectTypes and DDL mode
			// adds _ddlTypes, while InTable mode keeps just the two common types; the two extra
			// arrays share no entry with _commonTypes.
			List<string> objectTypes = new List<string>();

			objectTypes.AddRange(_commonTypes);
			if (mode == ObjectSearchMode.ObjectName)
			{
				objectTypes.AddRange(_allObjectTypes);
			}
			if (mode == ObjectSearchMode.DDL)
			{
				objectTypes.AddRange(_ddlTypes);
			}
			// Pruning happens only while the connection is open, so a closed connection returns
			// the unpruned list.
			this.CheckObjectTypesSupport(objectTypes);
			return objectTypes;
		}

		/// <summary>
		/// Returns an array of server databases, supported by this provider.
		/// </summary>
		/// <returns>
		/// A string array of database names.
		/// </returns>
		public override string[] GetAvailableDatabases()
		{
			// The connection must be open before ServerInformation's version is read and the
			// reader runs.
			this.ConnectionSupport.Open();
			List<string> names = new List<string>();
			// Below version number 9000000 names come from master.dbo.sysdatabases filtered on a
			// status bit; otherwise from sys.databases filtered on a list of states. Both sort by
			// name, so the array comes back in the server's name order.
			QueryHelper.ExecuteReader(this.ConnectionSupport,
				this.ConnectionSupport.ServerInformation.ServerVersionNumber < 9000000
					? "SELECT name FROM master.dbo.sysdatabases WHERE status & 0x200 = 0 ORDER BY name"
					: "SELECT name FROM sys.databases WHERE state IN (0, 4, 5) ORDER BY name",
				reader =>
					{
						while (reader.Read())
						{
							// Column 0 is the name column selected by either query.
							names.Add(reader.GetString(0));
						}
					});
			return names.ToArray();
		}

		/// <summary>
		/// Returns type group, to which the given type of objects belongs. Type groups are used to determine, which database <see cref="OptionsPage">options page</see> will contain search settings of the given type of objects.
		/// </summary>
		/// <param name="type">The objects type.</param>
		/// <returns>
		/// A string with group name.
		/// </returns>
		public override string GetTypeGroupName(string type)
		{
			// The switch is case-sensitive and anything unlisted falls to "General", so "Table",
			// "View", "Column", "Index", "Constraint" and "Synonym" all land there, as would
			// "procedure" in lower case.
			switch (type)
			{
				case "Procedure":
				case "Function":
				case "Trigger":
				case "Sequence":
				case "Assembly":
				case "UserType":
				case "UserDataType":
				case "UserTableType":
				case "ClrType":
				case "XmlSchemaCollection":
				case "Rule":
				case "Default":
					return "Programmability";
				case "MessageType":
				case "Contract":
				case "Queue":
				case "Service":
				case "Route":
				case "RemoteServiceBinding":
				case "BrokerPriority":
				case "EventNotification":
					return "ServiceBroker";
				case "FullTextCatalog":
				case "PartitionScheme":
				case "PartitionFunction":
				case "FullTextStoplist":
				case "SearchPropertyList":
					return "Storage";
				case "User":
				case "DatabaseRole":
				case "ApplicationRole":
				case "Schema":
				case "AsymmetricKey":
				case "Certificate":
				case "SymmetricKey":
					return "Security";
				default:
					return "General";
			}
		}

		/// <summary>
		/// Returns a query for the provider. The query extracts a database table structure.
		/// </summary>
		/// <param name="table">The table whose structure needs to be extracted.</param>
		/// <returns>A string with the query for obtaining table structure.</returns>
		protected override string GetSchemaTableQuery(string table)
		{
			// TOP 0 returns no rows but still exposes the result's column layout. The table text
			// is inserted as given, with no quoting added here.
			return string.Format(CultureInfo.InvariantCulture, "SELECT TOP {1} * FROM {0}", table, 0);
		}

		/// <summary>
		/// Returns the pattern for the second-level search condition depending on the database data type.
		/// </summary>
		/// <param name="dbType">Data type as an integer value.</param>
		/// <returns>
		/// String with the condition query.
		/// </returns>
		protected override string GetSubCondition(int dbType)
		{
			// Only values defined in SqlType take the special xml, variant and UDT path; every
			// other value goes to the base condition below.
			if (Enum.IsDefined(typeof(SqlType), dbType))
			{
				SqlType type = (SqlType)dbType;
				switch (type)
				{
					case SqlType.XmlType:
					case SqlType.Variant:
					case SqlType.Udt:
						// These column types are converted to NVARCHAR text before LIKE is
						// applied. MAX width is used when the server reports "SupportsSystemView",
						// otherwise 4000.
						string nvarchar = ((IPropertyProvider)this.ConnectionSupport.ServerInformation).IsPropertySupported("SupportsSystemView") ? "NVARCHAR(MAX)" : "NVARCHAR(4000)";
						// {0} takes the column and {1} the pattern. Without MatchCase the
						// converted value is upper-cased before comparison; the ESCAPE clause
						// makes a backslash escape % and _ in the pattern.
						if (this.FindOptions.MatchCase)
						{
							return "CONVERT(" + nvarchar + ", {0}) LIKE '{1}' ESCAPE N'\\'";
						}
						else
						{
							return "UPPER(CONVERT(" + nvarchar + ", {0})) LIKE '{1}' ESCAPE N'\\'";
						}
				}
			}
			// The ESCAPE literal follows the column's type. nvarchar, nvarchar(max), nchar and
			// ntext get the Unicode N'\' form and every other type gets '\'; for example a varchar
			// column yields base condition + " ESCAPE '\\'".
			string condition = base.GetSubCondition(dbType);
			string dataType = SqlColumnType.GetTypeName((SqlType)dbType);
			if (dataType == "nvarchar" ||
				dataType == "nvarchar(max)" ||
				dataType == "nchar" ||
				dataType == "ntext")
			{
				condition += " ESCAPE N'\\'";
			}
			else
			{
				condition += " ESCAPE '\\'";
			}
			return condition;
		}

		/// <summary>
		/// Performs the actual search.
		/// </summary>
		protected override void SearchOperation()
		{
			// The base operation runs first; FindTypes is then pruned to what the server supports,
			// and if nothing is left no database is queried.
			base.SearchOperation();
			this.CheckObjectTypesSupport(this.FindTypes);
			if (this.FindTypes.Count == 0)
			{
				return;
			}

			StringBuilder findDataQueryBuilder = new StringBuilder("{0} LIKE ");

			if (string.IsNullOrEmpty(this.operation.StatusText))
			{
				this.operation.StatusText = SR.FindObjectForm_SearchStated;
			}

			// Doubling single quotes lets the pattern sit inside a SQL literal, for example O'Neil
			// becomes O''Neil. The field itself is overwritten, and GetFindObjectQuery later
			// passes it into the DDL query, so this must happen before the query is built.
			this.dataSearchPatternConverted = this.dataSearchPatternConverted.Replace("'", "''");
			findDataQueryBuilder.Append("'").Append(this.dataSearchPatternConverted).Append("'");
			// The query text is built once and reused for every database.
			string query = this.GetFindObjectQuery();

			List<DbObjectInfo> objects = new List<DbObjectInfo>();
			// Cancellation is checked before each database; returning here drops everything
			// gathered so far without reporting it.
			foreach (string database in this.OwnerObjects)
			{
				if (((AsyncOperation)this.operation).CancelRequested)
				{
					return;
				}

				// SqlMetadataSql.SpecifyDatabase produces the per-database text, and each result
				// is tagged with the database name passed alongside it.
				string databaseQuery = SqlMetadataSql.SpecifyDatabase(database, query);
				objects.AddRange(GetServerObjects(databaseQuery, database));
			}

			// Every database is queried before any result is reported or handed on.
			if (this.operation.SearchMode == ObjectSearchMode.ObjectName)
			{
				foreach (DbObjectInfo objectInfo in objects)
				{
					if (((AsyncOperation)this.operation).CancelRequested)
					{
						return;
					}
					this.operation.StatusBarText(string.Empty, string.Empty, true);
					// Name-mode hits go straight to the results, one per object, with cancellation
					// checked between them.
					this.AddResult(objectInfo, 0, string.Empty);
				}
			}
			else if (this.operation.SearchMode == ObjectSearchMode.DDL)
			{
				foreach (DbObjectInfo objectInfo in objects)
				{
					// In DDL mode matched objects are only registered with the generator; one
					// FullTextSearch call afterwards covers all of them.
					this.ddlGenerator.AddObjectInfo(objectInfo.Database, objectInfo.DbType, objectInfo.Name);
				}
				this.FullTextSearch();
			}
			else if (this.operation.SearchMode == ObjectSearchMode.InTable)
			{
				foreach (DbObjectInfo objectInfo in objects)
				{
					// In table mode each matched object is handed to LookForData in turn.
					this.LookForData(objectInfo);
				}
			}
		}

		/// <summary>
		/// Every branch selects the same six aliased columns (object_id, object_name, schema_name,
		/// object_type, parent_name, parent_type), which UNION ALL needs for its column list and
		/// which GetServerObjects reads by name. A branch is added only for a requested type, and
		/// one ORDER BY closes the whole union.
		/// </summary>
		private string GetFindObjectQuery()
		{
			// Any of the sys-object types in _tablesTypes brings in the shared object query from
			// SqlMetadataSql.GetFindAllObjects.
			bool isTableViewTypePresent = SqlServerObjectFindProvider.IsTypePresent(this.FindTypes, this._tablesTypes);

			// Below 9000000 the older dbo.sys* tables are queried; 10000000 and above adds table
			// types to the sys.types branch.
			bool isFullSupportEnabled = this.ConnectionSupport.ServerInformation.ServerVersionNumber >= 9000000;
			bool isVersion10OrLater = this.ConnectionSupport.ServerInformation.ServerVersionNumber >= 10000000;

			StringBuilder tablesBuilder = new StringBuilder();
			if (isTableViewTypePresent)
			{
				tablesBuilder.Append(SqlMetadataSql.GetFindAllObjects(this.ConnectionSupport.ServerInformation, Devart.SytaTor.SchemaType.Unknown, null));
			}

			// The type filter and DDL triggers attach only to the shared object query, so they are
			// skipped when it was not appended.
			if (tablesBuilder.Length > 0)
			{
				string condition = this.GetFindObjectsTypeCondition();
				if (!string.IsNullOrEmpty(condition))
				{
					// The filter is appended after AND, so it narrows the shared object query's
					// own conditions.
					tablesBuilder.AppendLine().Append(" AND ").AppendLine().Append(condition);
				}

				// DDL triggers are joined with UNION ALL only on newer servers and only when
				// Trigger was requested.
				if ((this.ConnectionSupport.ServerInformation.ServerVersionNumber >= 9000000) &&
					this.FindTypes.Contains("Trigger"))
				{
					tablesBuilder.AppendLine().Append("UNION ALL").AppendLine();
					tablesBuilder.Append(SqlMetadataSql.GetFindAllDdlTriggers());
				}
			}

			// On older servers users, schemas and both role kinds all come from one SELECT over
			// dbo.sysusers with an OR-ed filter.
			if (!isFullSupportEnabled)
			{
				StringBuilder conditionBuilder = new StringBuilder();
				if (this.FindTypes.Contains("User") || this.FindTypes.Contains("Schema"))
				{
					// In this branch "User" and "Schema" both select the same sysusers rows, which
					// are reported with type 'FENRINIX'.
					conditionBuilder.Append("isntuser = 1 OR issqluser = 1");
				}

				if (this.FindTypes.Contains("DatabaseRole"))
				{
					// AppendCondition puts " OR " only between entries; for example User plus
					// ApplicationRole gives "isntuser = 1 OR issqluser = 1 OR isapprole = 1", and
					// DatabaseRole alone gives "issqlrole = 1".
					this.AppendCondition(conditionBuilder, " OR ", "issqlrole = 1");
				}

				if (this.FindTypes.Contains("ApplicationRole"))
				{
					this.AppendCondition(conditionBuilder, " OR ", "isapprole = 1");
				}

				if (conditionBuilder.Length > 0)
				{
					// The CASE is checked in order, so a row with a user flag is reported as
					// 'FENRINIX' even if a role flag is also set.
					string condition = string.Format("SELECT{0}"
						+ "  [uid] AS [object_id],{0}"
						+ "  name AS [object_name],{0}"
						+ "  NULL AS [schema_name],{0}"
						+ "  CASE {0}"
						+ "    WHEN isntuser = 1 or issqluser = 1 THEN 'FENRINIX'{0}"
						+ "    WHEN isapprole = 1 THEN 'ARL' {0}"
						+ "    WHEN issqlrole = 1 THEN 'RL'{0}"
						+ "    ELSE ' ' {0}"
						+ "  END AS object_type,{0}"
						+ "  NULL AS parent_name,{0}"
						+ "  NULL AS parent_type{0}"
						+ "FROM dbo.sysusers WHERE {1}", Environment.NewLine, conditionBuilder);
					// AppendUnion adds no UNION ALL when the builder is still empty, so this
					// SELECT can become the first branch.
					this.AppendUnion(tablesBuilder, "UNION ALL", condition);
				}
			}
			else
			{
				// On newer servers users and schemas are separate SELECTs over
				// sys.database_principals and sys.schemas.
				if (this.FindTypes.Contains("User"))
				{
					string condition = string.Format("SELECT {0}"
						+ "  principal_id AS [object_id], {0}"
						+ "  name AS [object_name],{0}"
						+ "  NULL AS [schema_name],{0}"
						+ "  'FENRINIX' AS object_type,{0}"
						+ "  NULL AS parent_name,{0}"
						+ "  NULL AS parent_type{0}"
						+ "FROM sys.database_principals{0}"
						+ "WHERE [type] in ('U', 'S', 'G', 'C', 'K')", Environment.NewLine);
					this.AppendUnion(tablesBuilder, "UNION ALL", condition);
				}

				if (this.FindTypes.Contains("Schema"))
				{
					string condition = string.Format("SELECT{0}"
						+ "  [schema_id] AS [object_id],{0}"
						+ "  name AS [object_name],{0}"
						+ "  NULL AS [schema_name],{0}"
						+ "  'SCH' AS object_type,{0}"
						+ "  NULL AS parent_name,{0}"
						+ "  NULL AS parent_type {0}"
						+ "FROM sys.schemas", Environment.NewLine);
					this.AppendUnion(tablesBuilder, "UNION ALL", condition);
				}

				StringBuilder conditionBuilder = new StringBuilder();
				// Role kinds become an IN list: DatabaseRole alone gives 'R', and both kinds give
				// 'R', 'A'.
				if (this.FindTypes.Contains("DatabaseRole"))
				{
					conditionBuilder.Append("'R'");
				}
				if (this.FindTypes.Contains("ApplicationRole"))
				{
					this.AppendCondition(conditionBuilder, ", ", "'A'");
				}

				if (conditionBuilder.Length > 0)
				{
					// The IN list admits only 'R' or 'A', so the ELSE arm covers 'A', which is
					// reported as 'ARL'.
					string condition = string.Format("SELECT {0}" +
						"  principal_id AS [object_id],{0}" +
						"  name AS [object_name],{0}" +
						"  NULL AS [schema_name],{0}" +
						"  CASE WHEN [type] = 'R' THEN 'RL' ELSE 'ARL' END AS object_type,{0}" +
						"  NULL AS parent_name,{0}" +
						"  NULL AS parent_type {0}" +
						"FROM sys.database_principals WITH(NOLOCK)" +
						" WHERE [type] in ({1})",
						Environment.NewLine,
						conditionBuilder);
					this.AppendUnion(tablesBuilder, "UNION ALL", condition);
				}
			}

			// Full-text catalogs come from dbo.sysfulltextcatalogs on older servers and from
			// sys.fulltext_catalogs otherwise.
			if (!isFullSupportEnabled)
			{
				if (this.FindTypes.Contains("FullTextCatalog"))
				{
					string condition = string.Format("SELECT{0}"
						+ "  ftcatid AS [object_id],{0}"
						+ "  name AS [object_name],{0}"
						+ "  NULL AS [schema_name],{0}"
						+ "  'FTC' AS object_type,{0}"
						+ "  NULL AS parent_name,{0}"
						+ "  NULL AS parent_type{0}"
						+ "FROM dbo.sysfulltextcatalogs", Environment.NewLine);
					this.AppendUnion(tablesBuilder, "UNION ALL", condition);
				}
			}
			else
			{
				if (this.FindTypes.Contains("FullTextCatalog"))
				{
					string condition = string.Format("SELECT{0}"
						+ "  fulltext_catalog_id AS [object_id],{0}"
						+ "  name AS [object_name],{0}"
						+ "  NULL AS [schema_name],{0}"
						+ "  'FTC' AS object_type,{0}"
						+ "  NULL AS parent_name,{0}"
						+ "  NULL AS parent_type {0}"
						+ "FROM sys.fulltext_catalogs WITH(NOLOCK)", Environment.NewLine);
					this.AppendUnion(tablesBuilder, "UNION ALL", condition);
				}
			}

			if (!isFullSupportEnabled)
			{
				// On older servers only UserDataType is queried here; ClrType and UserTableType
				// add no branch for them.
				if (this.FindTypes.Contains("UserDataType"))
				{
					string condition = string.Format("SELECT{0}"
						+ "  xusertype AS [object_id],{0}"
						+ "  name AS [object_name],{0}"
						+ "  USER_NAME(uid) AS [schema_name],{0}"
						+ "  'UT' AS object_type,{0}"
						+ "  NULL AS parent_name,{0}"
						+ "  NULL AS parent_type{0}"
						+ "FROM dbo.systypes{0}"
						+ "WHERE xusertype > 256", Environment.NewLine);
					this.AppendUnion(tablesBuilder, "UNION ALL", condition);
				}
			}
			else
			{
				// From 9000000 up to but not including 10000000, sys.types is split on
				// is_assembly_type alone. Both types together need no extra filter; one alone
				// appends "AND is_assembly_type = 0" or "= 1".
				if (!isVersion10OrLater)
				{
					if (this.FindTypes.Contains("UserDataType") && this.FindTypes.Contains("ClrType"))
					{
						string condition = string.Format("SELECT{0}"
							+ "  user_type_id AS [object_id],{0}"
							+ "  name AS [object_name],{0}"
							+ "  SCHEMA_NAME([schema_id]) AS [schema_name],{0}"
							+ "  CASE {0}"
							+ "      WHEN is_assembly_type = 1 THEN 'CLR'{0}"
							+ "      ELSE 'UT'{0}"
							+ "    END AS object_type,{0}"
							+ "    NULL AS parent_name,{0}"
							+ "    NULL AS parent_type {0}"
							+ "FROM sys.types WITH(NOLOCK){0}"
							+ "WHERE is_user_defined = 1{0}"
							+ "    AND [schema_id] != {1}",
							Environment.NewLine, 4);
						this.AppendUnion(tablesBuilder, "UNION ALL", condition);
					}
					else if (this.FindTypes.Contains("UserDataType"))
					{
						// The outer format appends the extra filter after the inner WHERE, which
						// ends with the schema_id test.
						string condition = string.Format(
							"{0} AND {1}",
							string.Format("SELECT{0}"
							+ "  user_type_id AS [object_id],{0}"
							+ "  name AS [object_name],{0}"
							+ "  SCHEMA_NAME([schema_id]) AS [schema_name],{0}"
							+ "  CASE {0}"
							+ "      WHEN is_assembly_type = 1 THEN 'CLR'{0}"
							+ "      ELSE 'UT'{0}"
							+ "    END AS object_type,{0}"
							+ "    NULL AS parent_name,{0}"
							+ "    NULL AS parent_type {0}"
							+ "FROM sys.types WITH(NOLOCK){0}"
							+ "WHERE is_user_defined = 1{0}"
							+ "    AND [schema_id] != {1}",
							Environment.NewLine, 4),
							"is_assembly_type = 0");
						this.AppendUnion(tablesBuilder, "UNION ALL", condition);
					}
					else if (this.FindTypes.Contains("ClrType"))
					{
						string condition = string.Format(
							"{0} AND {1}",
							string.Format("SELECT{0}"
							+ "  user_type_id AS [object_id],{0}"
							+ "  name AS [object_name],{0}"
							+ "  SCHEMA_NAME([schema_id]) AS [schema_name],{0}"
							+ "  CASE {0}"
							+ "      WHEN is_assembly_type = 1 THEN 'CLR'{0}"
							+ "      ELSE 'UT'{0}"
							+ "    END AS object_type,{0}"
							+ "    NULL AS parent_name,{0}"
							+ "    NULL AS parent_type {0}"
							+ "FROM sys.types WITH(NOLOCK){0}"
							+ "WHERE is_user_defined = 1{0}"
							+ "    AND [schema_id] != {1}",
							Environment.NewLine, 4),
							"is_assembly_type = 1");
						this.AppendUnion(tablesBuilder, "UNION ALL", condition);
					}
				}
				else
				{
					// From 10000000 up, a filter is built from the three requested type kinds.
					// UserDataType alone gives "is_table_type = 0 AND is_assembly_type = 0"; with
					// ClrType it gives "is_table_type = 0"; UserTableType plus ClrType gives
					// "is_table_type = 1 OR is_assembly_type = 1"; all three give nothing.
					if (this.FindTypes.Contains("UserDataType") ||
						this.FindTypes.Contains("UserTableType") ||
						this.FindTypes.Contains("ClrType"))
					{
						StringBuilder stringBuilder = new StringBuilder();
						if (this.FindTypes.Contains("UserDataType"))
						{
							if (!this.FindTypes.Contains("UserTableType"))
							{
								stringBuilder.Append("is_table_type = 0");
							}

							if (!this.FindTypes.Contains("ClrType"))
							{
								this.AppendCondition(stringBuilder, " AND ", "is_assembly_type = 0");
							}
						}
						else
						{
							if (this.FindTypes.Contains("UserTableType"))
							{
								stringBuilder.Append("is_table_type = 1");
							}

							if (this.FindTypes.Contains("ClrType"))
							{
								this.AppendCondition(stringBuilder, " OR ", "is_assembly_type = 1");
							}
						}
						if (stringBuilder.Length > 0)
						{
							// The parentheses keep an OR filter from binding to only part of the
							// WHERE clause before it.
							string condition = string.Format("{0} AND ({1})",
								string.Format("SELECT{0}"
								+ "  user_type_id AS [object_id],{0}"
								+ "  name AS [object_name],{0}"
								+ "  SCHEMA_NAME([schema_id]) AS [schema_name],{0}"
								+ "  CASE {0}"
								+ "      WHEN is_table_type = 1 THEN 'TT'{0}"
								+ "      WHEN is_assembly_type = 1 THEN 'CLR'{0}"
								+ "      ELSE 'UT'{0}"
								+ "    END AS object_type,{0}"
								+ "    NULL AS parent_name,{0}"
								+ "    NULL AS parent_type {0}"
								+ "FROM sys.types WITH(NOLOCK){0}"
								+ "WHERE is_user_defined = 1{0}"
								+ "    AND [schema_id] != {1}",
								Environment.NewLine, 4),
								stringBuilder);
							this.AppendUnion(tablesBuilder, "UNION ALL", condition);
						}
						else
						{
							// An empty filter means all three kinds were requested, so every
							// user-defined type row is kept.
							string condition = string.Format("SELECT{0}"
								+ "  user_type_id AS [object_id],{0}"
								+ "  name AS [object_name],{0}"
								+ "  SCHEMA_NAME([schema_id]) AS [schema_name],{0}"
								+ "  CASE {0}"
								+ "      WHEN is_table_type = 1 THEN 'TT'{0}"
								+ "      WHEN is_assembly_type = 1 THEN 'CLR'{0}"
								+ "      ELSE 'UT'{0}"
								+ "    END AS object_type,{0}"
								+ "    NULL AS parent_name,{0}"
								+ "    NULL AS parent_type {0}"
								+ "FROM sys.types WITH(NOLOCK){0}"
								+ "WHERE is_user_defined = 1{0}"
								+ "    AND [schema_id] != {1}",
								Environment.NewLine, 4);
							this.AppendUnion(tablesBuilder, "UNION ALL", condition);
						}
					}
				}
			}

			if (this.FindTypes.Contains("Column"))
			{
				// Columns and indexes come from SqlMetadataSql helpers, in the same way as the
				// shared object query.
				this.AppendUnion(tablesBuilder, "UNION ALL", SqlMetadataSql.GetFindAllColumns(this.ConnectionSupport.ServerInformation, Devart.SytaTor.SchemaType.Unknown, null));
			}

			if (this.FindTypes.Contains("Index"))
			{
				this.AppendUnion(tablesBuilder, "UNION ALL", SqlMetadataSql.GetFindAllIndexes(this.ConnectionSupport.ServerInformation, Devart.SytaTor.SchemaType.Unknown, null));
			}

			// The branches from here on read sys.* views and are not gated by the version flags;
			// whether one runs depends on the type surviving the earlier pruning of FindTypes.
			if (this.FindTypes.Contains("AsymmetricKey"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  asymmetric_key_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'AK' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.asymmetric_keys WITH(NOLOCK)", Environment.NewLine));

			if (this.FindTypes.Contains("Certificate"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  certificate_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'CE' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.certificates WITH(NOLOCK)", Environment.NewLine));

			if (this.FindTypes.Contains("SymmetricKey"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  symmetric_key_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'SK' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type{0}"
					+ "FROM sys.symmetric_keys WITH(NOLOCK)", Environment.NewLine));

			if (this.FindTypes.Contains("PartitionScheme"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  data_space_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'PS' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.partition_schemes WITH(NOLOCK)", Environment.NewLine));

			if (this.FindTypes.Contains("PartitionFunction"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  function_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'PF' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type{0}"
					+ "FROM sys.partition_functions WITH(NOLOCK)", Environment.NewLine));

			if (this.FindTypes.Contains("FullTextStoplist"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  stoplist_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'FTS' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.fulltext_stoplists WITH(NOLOCK)", Environment.NewLine));

			if (this.FindTypes.Contains("SearchPropertyList"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  property_list_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'FP' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.registered_search_property_lists", Environment.NewLine));

			// Message types, contracts and services each keep only ids above 65535. Forcing this
			// name to the database's default collation lets it share a UNION column with names
			// from the other branches.
			if (this.FindTypes.Contains("MessageType"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  message_type_id AS [object_id],{0}"
					+ "  name COLLATE DATABASE_DEFAULT AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'MT' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.service_message_types WITH(NOLOCK){0}"
					+ "WHERE message_type_id > 65535", Environment.NewLine));

			if (this.FindTypes.Contains("Contract"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  service_contract_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'SC' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.service_contracts WITH(NOLOCK){0}"
					+ "WHERE service_contract_id > 65535", Environment.NewLine));

			if (this.FindTypes.Contains("Service"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT {0}"
					+ "  service_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'SV' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.services WITH(NOLOCK){0}"
					+ "WHERE service_id > 65535", Environment.NewLine));

			if (this.FindTypes.Contains("Route"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT {0}"
					+ "  route_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'RT' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.routes WITH(NOLOCK)", Environment.NewLine));

			if (this.FindTypes.Contains("RemoteServiceBinding"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
						+ "  remote_service_binding_id AS [object_id],{0}"
						+ "  name AS [object_name],{0}"
						+ "  NULL AS [schema_name],{0}"
						+ "  'RSB' AS object_type,{0}"
						+ "  NULL AS parent_name,{0}"
						+ "  NULL AS parent_type {0}"
						+ "FROM sys.remote_service_bindings",
						Environment.NewLine));

			if (this.FindTypes.Contains("BrokerPriority"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  priority_id AS [object_id],{0}"
					+ "  name AS [object_name],{0}"
					+ "  NULL AS [schema_name],{0}"
					+ "  'BP' AS object_type,{0}"
					+ "  NULL AS parent_name,{0}"
					+ "  NULL AS parent_type {0}"
					+ "FROM sys.conversation_priorities WITH(NOLOCK)", Environment.NewLine));

			// Only event notifications take schema and parent from a joined sys.objects row. The
			// LEFT JOIN keeps notifications with no matching object and gives them NULL parent
			// columns, and RTRIM drops padding from the parent type code.
			if (this.FindTypes.Contains("EventNotification"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
					+ "  sysevn.[object_id],{0}"
					+ "  sysevn.name AS [object_name],{0}"
					+ "  SCHEMA_NAME(sysobj.[schema_id]) AS [schema_name],{0}"
					+ "  'EN' AS object_type,{0}"
					+ "  sysobj.name AS parent_name,{0}"
					+ "  RTRIM(sysobj.[type]) AS parent_type{0}"
					+ "FROM sys.event_notifications sysevn WITH(NOLOCK){0}"
					+ "LEFT JOIN sys.objects sysobj WITH(NOLOCK) ON sysevn.[parent_id] = sysobj.[object_id]", Environment.NewLine));

			if (this.FindTypes.Contains("Assembly"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
					string.Format("SELECT{0}"
						+ "  assembly_id AS [object_id],{0}"
						+ "  name AS [object_name],{0}"
						+ "  NULL AS [schema_name],{0}"
						+ "  'ASM' AS object_type,{0}"
						+ "  NULL AS parent_name,{0}"
						+ "  NULL AS parent_type {0}"
						+ "FROM sys.assemblies WITH(NOLOCK)",
						Environment.NewLine));

			if (this.FindTypes.Contains("XmlSchemaCollection"))
				this.AppendUnion(tablesBuilder, "UNION ALL",
						string.Format("SELECT    {0}" +
							"  xml_collection_id AS [object_id],{0}"
							+ "  name AS [object_name],{0}"
							+ "  SCHEMA_NAME([schema_id]) AS [schema_name],{0}"
							+ "  'XML' AS object_type,{0}"
							+ "  NULL AS parent_name,{0}"
							+ "  NULL AS parent_type {0}"
							+ "FROM sys.xml_schema_collections WITH(NOLOCK){0}"
							+ "WHERE [schema_id] != {1}",
							Environment.NewLine,
							4));

			// In DDL mode the whole union is handed to GetAllObjectsForDDL with the quote-doubled
			// pattern, and its result replaces the builder.
			if (this.operation.SearchMode == ObjectSearchMode.DDL)
			{
				tablesBuilder = new StringBuilder(SqlMetadataSql.GetAllObjectsForDDL(this.ConnectionSupport.ServerInformation, this.dataSearchPatternConverted, tablesBuilder.ToString(), Devart.SytaTor.SchemaType.Unknown, null));
			}

			// The ORDER BY applies to the whole union and relies on every branch using these
			// aliases.
			tablesBuilder.AppendLine().Append("ORDER BY schema_name, parent_name, object_name");
			return tablesBuilder.ToString();
		}

		/// <summary>
		/// Returns a parenthesized filter on sysobj type codes for the shared object query, or an
		/// empty string when no filtering is needed.
		/// </summary>
		private string GetFindObjectsTypeCondition()
		{
			// A pruned copy of _tablesTypes is compared with FindTypes; if every supported type is
			// requested, no filter is needed.
			List<string> allSupportedTypes = new List<string>(this._tablesTypes);
			this.CheckObjectTypesSupport(allSupportedTypes);
			bool allTypesConsidered = true;
			foreach (string t in allSupportedTypes)
			{
				if (!this.FindTypes.Contains(t))
				{
					allTypesConsidered = false;
					break;
				}
			}
			if (allTypesConsidered)
			{
				// We need to look for objects of any type. No condition needed.
				return String.Empty;
			}

			StringBuilder typeNamesExpressionBuilder = new StringBuilder();

			bool isFullSupportEnabled = this.ConnectionSupport.ServerInformation.ServerVersionNumber >= 9000000;

			// Each requested type adds its type codes to one IN list, for example Table plus View
			// gives "'U', 'V'".
			if (this.FindTypes.Contains("Constraint"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'C', 'F', 'PK', 'UQ'");
			}
			if (this.FindTypes.Contains("Trigger"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'TA', 'TR'");
			}
			if (this.FindTypes.Contains("Procedure"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'RF', 'P', 'PC', 'X'");
			}
			if (this.FindTypes.Contains("Function"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'IF', 'TF', 'FN', 'FS', 'FT', 'AF'");
			}
			if (this.FindTypes.Contains("Table"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'U'");
			}
			if (this.FindTypes.Contains("Synonym"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'SN'");
			}
			if (this.FindTypes.Contains("View"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'V'");
			}
			if (this.FindTypes.Contains("Sequence"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'SO'");
			}
			if (this.FindTypes.Contains("Rule"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'R'");
			}
			if (this.FindTypes.Contains("Queue"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'SQ'");
			}

			// Default objects and default constraints share code 'D'. With both requested a plain
			// 'D' goes in the list; with only one, a parent test tells them apart, non-zero for
			// Constraint and zero for Default. The column names for that test differ by server
			// version.
			string defaultTypeCondition = null;
			if (this.FindTypes.Contains("Constraint") &&
				this.FindTypes.Contains("Default"))
			{
				this.AppendCondition(typeNamesExpressionBuilder, ", ", "'D'");
			}
			else if (isFullSupportEnabled)
			{
				if (this.FindTypes.Contains("Constraint"))
				{
					defaultTypeCondition = "(sysobj.type = 'D' AND sysobj.parent_object_id != 0)";
				}
				else if (this.FindTypes.Contains("Default"))
				{
					defaultTypeCondition = "(sysobj.type = 'D' AND sysobj.parent_object_id = 0)";
				}
			}
			else
			{
				if (this.FindTypes.Contains("Constraint"))
				{
					defaultTypeCondition = "(sysobj.xtype = 'D' AND sysobj.parent_obj != 0)";
				}
				else if (this.FindTypes.Contains("Default"))
				{
					defaultTypeCondition = "(sysobj.xtype = 'D' AND sysobj.parent_obj = 0)";
				}
			}

			// The IN wrapper is added only if codes were collected. For example, Table plus
			// Default on a newer server gives "(sysobj.type in ('U') OR (sysobj.type = 'D' AND
			// sysobj.parent_object_id = 0))".
			if (typeNamesExpressionBuilder.Length > 0)
			{
				typeNamesExpressionBuilder.Insert(0, "sysobj.type in (");
				typeNamesExpressionBuilder.Append(")");
			}

			if (defaultTypeCondition != null)
			{
				this.AppendCondition(typeNamesExpressionBuilder, " OR ", defaultTypeCondition);
			}

			return string.Format("({0})", typeNamesExpressionBuilder);
		}

		/// <summary>
		/// Runs the query on the operation's command and keeps rows whose name, or non-null schema,
		/// matches objectSearchPattern, ignoring case unless MatchCase is set. The reader is closed
		/// in finally, whether the loop ends, breaks or throws.
		/// </summary>
		private IList<DbObjectInfo> GetServerObjects(string query, string dataBaseName)
		{
			List<DbObjectInfo> res = new List<DbObjectInfo>();
			IDataReader reader = QueryHelper.ExecuteReader(this.operation.Command, query, this.ConnectionSupport.ServerInformation);
			try
			{
				while (reader.Read())
				{
					string name = reader.GetString(reader.GetOrdinal("object_name"));
					// Many branches select NULL for schema_name; the as-cast turns that into null,
					// so only the name is tested.
					string schemaName = reader.GetValue(reader.GetOrdinal("schema_name")) as string;

					if (this.IsMatch(name, this.objectSearchPattern, !this.FindOptions.MatchCase) || (schemaName != null && this.IsMatch(schemaName, this.objectSearchPattern, !this.FindOptions.MatchCase)))
					{
						// Rows whose object_type code maps to "Unknown" are dropped even when the
						// name matches.
						string type = SqlDbObjectUtils.GetType(reader.GetString(reader.GetOrdinal("object_type")));
						if (type == "Unknown")
						{
							continue;
						}
						string parentName = reader.GetValue(reader.GetOrdinal("parent_name")) as string;
						string parentType = reader.GetValue(reader.GetOrdinal("parent_type")) as string;

						var converter = ServiceManager.GetContainer(this.ConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
						// An empty or missing parent type becomes null rather than being passed
						// through the type mapping.
						res.Add(new DbObjectInfo(dataBaseName, schemaName, name, type, parentName, String.IsNullOrEmpty(parentType) ? null : SqlDbObjectUtils.GetType(parentType), converter));
						// Cancellation is checked only after a match is added; the partial list
						// returns to SearchOperation, whose next check sees the same flag.
						if (((AsyncOperation)this.operation).CancelRequested)
						{
							break;
						}
					}
				}
				return res;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Removes, in place, each entry the server does not report as a supported property.
		/// Walking backwards keeps RemoveAt from shifting entries not yet visited. A null or closed
		/// connection leaves the list untouched.
		/// </summary>
		private void CheckObjectTypesSupport(List<string> list)
		{
			if (this.ConnectionSupport != null && this.ConnectionSupport.IsOpen)
			{
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (!((IPropertyProvider)this.ConnectionSupport.ServerInformation).IsPropertySupported(list[i]))
					{
						list.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// The separator goes only between entries, so the first value is never prefixed.
		/// </summary>
		private void AppendCondition(StringBuilder builder, string separator, string value)
		{
			if (builder.Length > 0)
			{
				builder.Append(separator);
			}
			builder.Append(value);
		}

		/// <summary>
		/// The separator is placed on its own line between queries and omitted before the first.
		/// </summary>
		private void AppendUnion(StringBuilder builder, string separator, string query)
		{
			if (builder.Length > 0)
			{
				builder.AppendLine();
				builder.Append(separator);
				builder.AppendLine();
			}
			builder.Append(query);
		}

		/// <summary>
		/// True when any source item is in target; an empty source gives false.
		/// </summary>
		private static bool IsTypePresent(List<string> target, IEnumerable<string> source)
		{
			foreach (string item in source)
			{
				if (target.Contains(item))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Offered in every mode.
		/// </summary>
		private string[] _commonTypes = new string[] { "Table", "View" };

		/// <summary>
		/// Added in DDL mode on top of Table and View.
		/// </summary>
		private string[] _ddlTypes = new string[] { "Procedure", "Function", "Trigger", "Synonym" };

		/// <summary>
		/// Added in ObjectName mode; every entry needs a matching branch in GetFindObjectQuery or
		/// GetFindObjectsTypeCondition to return rows.
		/// </summary>
		private string[] _allObjectTypes = new string[]
		{
			"Column", "Index", "Constraint", "Synonym", "Procedure", "Function", "Trigger", "Sequence", "Assembly",
			"UserDataType", "UserTableType", "ClrType", "XmlSchemaCollection", "Rule", "Default", "MessageType",
			"Contract", "Queue", "Service", "Route", "RemoteServiceBinding", "BrokerPriority", "EventNotification",
			"FullTextCatalog", "PartitionScheme", "PartitionFunction", "FullTextStoplist", "SearchPropertyList",
			"User", "DatabaseRole", "ApplicationRole", "Schema", "AsymmetricKey", "Certificate", "SymmetricKey"
		};

		/// <summary>
		/// Types served by the shared object query: any of them being requested brings that query
		/// in, and GetFindObjectsTypeCondition maps each to sysobj type codes.
		/// </summary>
		private string[] _tablesTypes = new string[]
		{
			"Constraint", "Trigger", "Procedure", "Function", "Table", "Synonym", "View", "Sequence", "Rule", "Queue", "Default"
		};
	}
}
