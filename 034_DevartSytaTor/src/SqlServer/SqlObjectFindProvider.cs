/*
 * Searches SQL Server metadata for database objects by name, by source text or by data, on top of
 * the shared DbObjectFindProvider logic. SearchOperation builds one UNION ALL metadata query from
 * FindTypes with GetSearchQuery and runs it in each database of OwnerObjects. FilterByName turns
 * the rows into DbObjectInfo items, and the search mode decides whether they go to AddResult,
 * FullTextSearch or LookForData. The query text changes with the server version number at the
 * 9000000 and 10000000 thresholds, choosing legacy dbo.sys* tables or sys.* catalog views. Type
 * lists are first cut down by DeleteUnsupportedTypes, which asks the open connection's server
 * information which type names it supports.
 */
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor.Utils;
using System.Text;
using Devart.SytaTor.DbObjects.SqlServer;
using System;
using System.Resources;
using Devart.Data.SqlServer;
using Devart.Shell.Common.AsyncOperation;
using System.Linq;
using Core = Devart.SytaTor.SqlSearch;
using Devart.Shell;
using Devart.SytaTor;
using System.Collections;

namespace Devart.SytaTor.SqlServer
{
	/// <summary>
	/// The arrays near the end of the class decide which type names each search mode offers, and
	/// which of them are served by the shared object query and its sysobj type filter.
	/// </summary>
	internal class SqlObjectFindProvider : DbObjectFindProvider
	{
		/// <summary>
		/// The name is upper-cased before lookup, so "master" and "Master" both match the
		/// upper-case set; a null name throws from ToUpper.
		/// </summary>
		public override bool IsSystemDatabase(string database)
		{
			return systemDatabases.Contains(database.ToUpper());
		}

		/// <summary>
		/// The owner is used as the database name for two separate queries, tables first and then
		/// views. A cancel request raises OperationCanceledException out of GetAllObjects instead
		/// of returning false. Both results are already built lists, so the Any checks do not
		/// re-run the queries.
		/// </summary>
		public override bool GetObjectsForDataSearch(string owner, IAsyncOperation asyncCallback, out IEnumerable<string> tables, out IEnumerable<string> views)
		{
			tables = GetAllObjects(owner, "Table", asyncCallback);
			views = GetAllObjects(owner, "View", asyncCallback);

			return tables.Any() || views.Any();
		}

		/// <summary>
		/// Table and View are always included. Name mode adds typesName and Source mode adds
		/// typesSource; any other mode, such as Data, gets only Table and View. Synonym is in both
		/// extra arrays, but only one is added per mode, so the list has no duplicates. The list is
		/// then trimmed to what the server supports.
		/// </summary>
		public override List<string> GetSearchObjectTypes(ObjectSearchMode mode)
		{
			var result = new List<string>();
			result.AddRange(typesGeneral);
			if (mode == ObjectSearchMode.Name)
			{
				result.AddRange(typesName);
			}

			if (mode == ObjectSearchMode.Source)
			{
				result.AddRange(typesSource);
			}

			DeleteUnsupportedTypes(result);
			return result;
		}

		public override string[] GetAvailableDatabases()
		{
			// The connection is opened first because the server version number decides which
			// catalog the query reads.
			ConnectionSupport.Open();
			var names = new List<string>();

			// Below version number 9000000 the legacy sysdatabases table is read with a status bit
			// filter; otherwise sys.databases filtered on state. Both sort by name, and that order
			// is kept in the returned array.
			var databasesSql = ConnectionSupport.ServerInformation.ServerVersionNumber < 9000000 ? "SELECT name FROM master.dbo.sysdatabases WHERE status & 0x200 = 0 ORDER BY name" :
				"SELECT name FROM sys.databases WHERE state IN (0, 4, 5) ORDER BY name";
			QueryHelper.ExecuteReader(ConnectionSupport, databasesSql, reader =>
			{
				while (reader.Read())
				{
					names.Add(reader.GetString(0));
				}
			});

			return names.ToArray();
		}

		public override string GetDisplayGroupNameByType(string groupType)
		{
			// Turns a group key from GetTypeGroupName into a localized caption; unknown keys come
			// back unchanged, so a caller always gets some text.
			switch (groupType)
			{
				case "Programmability": return DbObjectSqlSR.Programmability;
				case "ServiceBroker": return DbObjectSqlSR.ServiceBroker;
				case "Storage": return DbObjectSqlSR.Storage;
				case "Security": return DbObjectSqlSR.SecurityObjects;
				case "General": return DbObjectSqlSR.CategoryGeneral;
				default: return groupType;
			}
		}

		/// <summary>
		/// Groups a type name under one of the keys that GetDisplayGroupNameByType understands. Any
		/// type not listed here, such as Table, View, Column, Index, Constraint or Synonym, falls
		/// into General.
		/// </summary>
		public override string GetTypeGroupName(string typeName)
		{
			switch (typeName)
			{
				case "Procedure":
				case "AggregateFunction":
				case "ScalarFunction":
				case "TableValuedFunction":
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

		protected override string GetSchemaTableQuery(string tableName)
		{
			// TOP 0 gives the table's column layout without any rows. The table name is inserted
			// exactly as passed in; no quoting is added here.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "SELECT TOP {1} * FROM {0}", tableName, "0");
		}

		/// <summary>
		/// Returns a LIKE template with {0} for the column and {1} for the pattern, with backslash
		/// as the escape character. For example, a variant column on a server without
		/// SupportsSystemView, searched without MatchCase, gives "UPPER(CONVERT(NVARCHAR(4000),
		/// {0})) LIKE '{1}' ESCAPE N'\'".
		/// </summary>
		protected override string GetSubCondition(int typeId)
		{
			if (Enum.IsDefined(typeof(SqlType), typeId))
			{
				SqlType sqlType = (SqlType)typeId;
				// Variant, xml and udt values cannot be compared with LIKE directly, so they are
				// converted to NVARCHAR first; the cast is wider only when the server reports the
				// SupportsSystemView property.
				if (sqlType == SqlType.Variant || sqlType == SqlType.Xml || sqlType == SqlType.Udt)
				{
					bool isSystemViewsSupported = ((IPropertyProvider)this.ConnectionSupport.ServerInformation).IsPropertySupported("SupportsSystemView");
					string castType = isSystemViewsSupported ? "NVARCHAR(MAX)" : "NVARCHAR(4000)";

					return this.FindOptions.MatchCase ? "CONVERT(" + castType + ", {0}) LIKE '{1}' ESCAPE N'\\'" : "UPPER(CONVERT(" + castType + ", {0})) LIKE '{1}' ESCAPE N'\\'";
				}
			}

			// Ids that are not defined in SqlType still reach this path and are cast to SqlType
			// for the name lookup.
			string baseSQLString = base.GetSubCondition(typeId);
			string typeName = DbObjects.SqlServer.SqlColumnType.GetTypeName((SqlType)typeId);
			// The Unicode string types get an N-prefixed escape literal, and every other type gets
			// a plain one.
			if (typeName == "nvarchar" || typeName == "nvarchar(max)" || typeName == "nchar" || typeName == "ntext")
				baseSQLString += " ESCAPE N'\\'";
			else
				baseSQLString += " ESCAPE '\\'";
			return baseSQLString;
		}

		protected override void SearchOperation()
		{
			// The base call runs first, and FindTypes is trimmed after it; if nothing supported is
			// left, the search ends without running any query.
			base.SearchOperation();
			this.DeleteUnsupportedTypes(this.FindTypes);
			if (!Enumerable.Any<string>(this.FindTypes))
				return;
			StringBuilder strBuilder = new StringBuilder("{0} LIKE ");
			// The status text is set only when empty, so text already set by earlier steps is
			// kept.
			if (string.IsNullOrEmpty(this.operation.StatusText))
				this.operation.StatusText = SR.FindObjectForm_SearchStated;
			// The field itself is changed by doubling single quotes, and this must happen before
			// GetSearchQuery, which passes the field into the Source-mode DDL query. Running this
			// method twice on the same state would double the quotes again.
			this.dataSearchPatternConverted = this.dataSearchPatternConverted.Replace("'", "''");
			strBuilder.Append("'").Append(this.dataSearchPatternConverted).Append("'");
			// The query is built once and reused for every database; only the database scope
			// changes per iteration.
			string sqlText = this.GetSearchQuery();
			List<Devart.SytaTor.DbObjectInfo> dbObjectInfoList = new List<Devart.SytaTor.DbObjectInfo>();
			foreach (string database in this.OwnerObjects)
			{
				// Cancellation is checked once per database and again per object; returning here
				// skips the Clear at the end, so partial results for the current database are
				// dropped.
				if (this.operation.CancelRequested)
					return;
				string databaseSqlText = SqlMetadataSql.SpecifyDatabase(database, sqlText);
				dbObjectInfoList.AddRange(this.FilterByName(databaseSqlText, database));
				// In Name mode every row that FilterByName kept becomes a result as is; the other
				// modes do more work per object.
				if (this.operation.SearchMode == ObjectSearchMode.Name)
				{
					foreach (Devart.SytaTor.DbObjectInfo match in dbObjectInfoList)
					{
						if (this.operation.CancelRequested)
							return;
						this.operation.StatusBarText(string.Empty, string.Empty, true);
						this.AddResult(match, string.Empty);
					}
				}
				else if (this.operation.SearchMode == ObjectSearchMode.Source)
					this.FullTextSearch(dbObjectInfoList);
				else if (this.operation.SearchMode == ObjectSearchMode.Data)
				{
					foreach (Devart.SytaTor.DbObjectInfo dbObject in dbObjectInfoList)
					{
						if (this.operation.CancelRequested)
							return;
						this.LookForData(dbObject);
					}
				}
				// The list gets rows through AddRange, so without this Clear each database would
				// process the objects of all earlier databases again.
				dbObjectInfoList.Clear();
			}
		}

		/// <summary>
		/// Functions are split by FunctionCategory: Table and InlineTable both map to
		/// TableValuedFunction, and unlisted categories map to the generic Function type. Anything
		/// that is not a SqlFunction goes to the base implementation.
		/// </summary>
		protected override string GetObjectType(IDbObject dbObject)
		{
			SqlFunction sqlFunction = dbObject as SqlFunction;
			if (sqlFunction == null)
				return base.GetObjectType(dbObject);
			switch (sqlFunction.FunctionCategory)
			{
				case FunctionCategory.Aggregate:
					return SchemaObjectType.AggregateFunction;
				case FunctionCategory.Table:
				case FunctionCategory.InlineTable:
					return SchemaObjectType.TableValuedFunction;
				case FunctionCategory.Scalar:
					return SchemaObjectType.ScalarFunction;
				default:
					return SchemaObjectType.Function;
			}
		}

		/// <summary>
		/// Builds the search query for a single type and runs it in the given database. Each row
		/// becomes "schema.object", or just the object name when the schema is empty, in the ORDER
		/// BY order of GetSearchQuery. GetSearchQuery also reads the operation field, so if a
		/// Source-mode operation is present, this query is wrapped by the DDL query too.
		/// </summary>
		private List<string> GetAllObjects(string database, string type, IAsyncOperation asyncCallback)
		{
			var types = new List<string>() { type };
			var typeQuery = GetSearchQuery(types);
			var sqlText = SqlMetadataSql.SpecifyDatabase(database, typeQuery);
			var resultList = new List<string>();

			QueryHelper.ExecuteReader(this.ConnectionSupport, sqlText, (reader =>
			{
				while (reader.Read())
				{
					// Cancellation is checked per row and raised as an exception, which leaves the
					// reader through QueryHelper.ExecuteReader and reaches the caller of
					// GetObjectsForDataSearch.
					if (asyncCallback.CancelRequested)
					{
						throw new OperationCanceledException();
					}

					var objectName = reader.GetString(reader.GetOrdinal("object_name"));
					var schemaName = reader.GetString(reader.GetOrdinal("schema_name"));

					resultList.Add(string.IsNullOrEmpty(schemaName) ? objectName : string.Format("{0}.{1}", schemaName, objectName));
				}
			}));

			return resultList;
		}

		private string GetSearchQuery()
		{
			return GetSearchQuery(FindTypes);
		}

		/// <summary>
		/// Builds one UNION ALL statement in which every branch returns the same six columns:
		/// object_id, object_name, schema_name, object_type, parent_name and parent_type. Those
		/// shared aliases let the final ORDER BY cover the whole union and let FilterByName read
		/// any row by column name. Every branch is added through AppendNewLineQuery, so UNION ALL
		/// goes only between branches, whichever branch comes first. If no branch matches
		/// findTypes, the text is just the ORDER BY line.
		/// </summary>
		private string GetSearchQuery(List<string> findTypes)
		{
			// True as soon as any requested type is one of typesCommon, so a single common type is
			// enough to include the shared object query.
			bool hasCommon = ContainSameElements(findTypes, typesCommon);
			bool isSql2005AndAbove = ConnectionSupport.ServerInformation.ServerVersionNumber >= 9000000;
			bool isSql2008AndAbove = ConnectionSupport.ServerInformation.ServerVersionNumber >= 10000000;

			StringBuilder sb = new StringBuilder();

			if (hasCommon)
			{
				sb.Append(SqlMetadataSql.GetFindAllObjects(ConnectionSupport.ServerInformation, SchemaType.Normal, null));
			}

			// The builder is non-empty here only when the common query was added, so the type
			// filter and the DDL triggers are attached only to that block. Trigger is in
			// typesCommon, so a Trigger request always gets this far.
			if (sb.Length > 0)
			{
				var wherePart = GetWhereCondition(findTypes);
				// An empty condition means every supported common type was requested, so the
				// common query is left unfiltered.
				if (!string.IsNullOrEmpty(wherePart))
				{
					sb.AppendLine()
						.Append(" AND ")
						.AppendLine()
						.Append(wherePart);
				}

				if (ConnectionSupport.ServerInformation.ServerVersionNumber >= 9000000 && findTypes.Contains("Trigger"))
				{
					sb.AppendLine().Append("UNION ALL").AppendLine();
					sb.Append(SqlMetadataSql.GetFindAllDdlTriggers());
				}
			}

			// Below the 9000000 threshold, users, schemas and roles all come from dbo.sysusers,
			// with one OR-joined flag test per requested kind. For example, User plus
			// ApplicationRole gives "isntuser = 1 OR issqluser = 1 OR isapprole = 1". User and
			// Schema share the same flag test here.
			if (!isSql2005AndAbove)
			{
				StringBuilder userWhereConditions = new StringBuilder();
				if (findTypes.Contains(SchemaObjectType.User) || findTypes.Contains("Schema"))
				{
					userWhereConditions.Append("isntuser = 1 OR issqluser = 1");
				}

				if (findTypes.Contains("DatabaseRole"))
				{
					AppendQuery(userWhereConditions, " OR ", "issqlrole = 1");
				}

				if (findTypes.Contains("ApplicationRole"))
				{
					AppendQuery(userWhereConditions, " OR ", "isapprole = 1");
				}
				if (userWhereConditions.Length > 0)
				{
					string uidsql = @"SELECT
  [uid] AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  CASE 
    WHEN isntuser = 1 or issqluser = 1 THEN 'FENRINIX'
    WHEN isapprole = 1 THEN 'ARL' 
    WHEN issqlrole = 1 THEN 'RL'
    ELSE ' ' 
  END AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM dbo.sysusers";
					uidsql = string.Format(uidsql + " WHERE {0}", userWhereConditions.ToString());
					AppendNewLineQuery(sb, "UNION ALL", uidsql);
				}
			}
			else
			{
				// At or above the threshold, users, schemas and roles each have their own catalog
				// query. Both role kinds share one query whose type list is built by AppendQuery;
				// DatabaseRole plus ApplicationRole gives "'R', 'A'".
				if (findTypes.Contains("User"))
				{
					string uidsql = @"SELECT 
  principal_id AS [object_id], 
  name AS [object_name],
  NULL AS [schema_name],
  'FENRINIX' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM sys.database_principals
WHERE [type] in ('U', 'S', 'G', 'C', 'K')";
					AppendNewLineQuery(sb, "UNION ALL", uidsql);
				}

				if (findTypes.Contains("Schema"))
				{
					string uidsql = @"SELECT
  [schema_id] AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'SCH' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.schemas";
					AppendNewLineQuery(sb, "UNION ALL", uidsql);
				}

				StringBuilder principalWhereConditions = new StringBuilder();
				if (findTypes.Contains("DatabaseRole"))
				{
					principalWhereConditions.Append("'R'");
				}

				if (findTypes.Contains("ApplicationRole"))
				{
					AppendQuery(principalWhereConditions, ", ", "'A'");
				}

				if (principalWhereConditions.Length > 0)
				{
					string rolesql = @"SELECT 
  principal_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  CASE WHEN [type] = 'R' THEN 'RL' ELSE 'ARL' END AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.database_principals WITH(NOLOCK)";
					rolesql = string.Format(rolesql + " WHERE [type] in ({0})", principalWhereConditions.ToString());
					AppendNewLineQuery(sb, "UNION ALL", rolesql);
				}
			}

			// Full-text catalogs return the same row shape from either the legacy table or the
			// catalog view, depending on the same version threshold.
			if (!isSql2005AndAbove)
			{
				if (findTypes.Contains("FullTextCatalog"))
				{
					string ftsql = @"SELECT
  ftcatid AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'FTC' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM dbo.sysfulltextcatalogs";
					AppendNewLineQuery(sb, "UNION ALL", ftsql);
				}
			}
			else
			{
				if (findTypes.Contains("FullTextCatalog"))
				{
					string ftsql = @"SELECT
  fulltext_catalog_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'FTC' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.fulltext_catalogs WITH(NOLOCK)";
					AppendNewLineQuery(sb, "UNION ALL", ftsql);
				}
			}

			// User-defined types have three version paths: dbo.systypes below 9000000, sys.types
			// without table types below 10000000, and sys.types with is_table_type from 10000000
			// on. Between the two thresholds UserTableType is not queried at all.
			if (!isSql2005AndAbove)
			{
				if (findTypes.Contains("UserDataType"))
				{
					string udtSql = @"SELECT
  xusertype AS [object_id],
  name AS [object_name],
  USER_NAME(uid) AS [schema_name],
  'UT' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM dbo.systypes
WHERE xusertype > 256";
					AppendNewLineQuery(sb, "UNION ALL", udtSql);
				}
			}
			else
			{
				if (!isSql2008AndAbove)
				{
					if (findTypes.Contains("UserDataType") && findTypes.Contains("ClrType"))
					{
						string udtSql = @"SELECT
  user_type_id AS [object_id],
  name AS [object_name],
  SCHEMA_NAME([schema_id]) AS [schema_name],
  CASE 
      WHEN is_assembly_type = 1 THEN 'CLR'
      ELSE 'UT'
    END AS object_type,
    NULL AS parent_name,
    NULL AS parent_type 
FROM sys.types WITH(NOLOCK)
WHERE is_user_defined = 1
    AND [schema_id] != 4";
						AppendNewLineQuery(sb, "UNION ALL", udtSql);
					}
					else if (findTypes.Contains("UserDataType"))
					{
						string udtSql = @"SELECT
  user_type_id AS [object_id],
  name AS [object_name],
  SCHEMA_NAME([schema_id]) AS [schema_name],
  CASE 
      WHEN is_assembly_type = 1 THEN 'CLR'
      ELSE 'UT'
    END AS object_type,
    NULL AS parent_name,
    NULL AS parent_type 
FROM sys.types WITH(NOLOCK)
WHERE is_user_defined = 1
    AND [schema_id] != 4";
						udtSql = string.Format(udtSql + " AND {0}", "is_assembly_type = 0");
						AppendNewLineQuery(sb, "UNION ALL", udtSql);
					}
					else if (findTypes.Contains("ClrType"))
					{
						string udtSql = @"SELECT
  user_type_id AS [object_id],
  name AS [object_name],
  SCHEMA_NAME([schema_id]) AS [schema_name],
  CASE 
      WHEN is_assembly_type = 1 THEN 'CLR'
      ELSE 'UT'
    END AS object_type,
    NULL AS parent_name,
    NULL AS parent_type 
FROM sys.types WITH(NOLOCK)
WHERE is_user_defined = 1
    AND [schema_id] != 4";
						udtSql = string.Format(udtSql + " AND {0}", "is_assembly_type = 1");

						AppendNewLineQuery(sb, "UNION ALL", udtSql);
					}
				}
				else
				{
					// From 10000000 on, the filter keeps only the requested kinds. UserDataType
					// alone gives "is_table_type = 0 AND is_assembly_type = 0"; UserDataType plus
					// UserTableType gives "is_assembly_type = 0"; UserTableType plus ClrType gives
					// "is_table_type = 1 OR is_assembly_type = 1". All three together leave the
					// filter empty, and the unfiltered query below is used instead.
					if (findTypes.Contains("UserDataType") || findTypes.Contains("UserTableType") || findTypes.Contains("ClrType"))
					{
						StringBuilder whereConditions = new StringBuilder();
						if (findTypes.Contains("UserDataType"))
						{
							if (!findTypes.Contains("UserTableType"))
							{
								whereConditions.Append("is_table_type = 0");
							}

							if (!findTypes.Contains("ClrType"))
							{
								AppendQuery(whereConditions, " AND ", "is_assembly_type = 0");
							}
						}
						else
						{
							if (findTypes.Contains("UserTableType"))
							{
								whereConditions.Append("is_table_type = 1");
							}

							if (findTypes.Contains("ClrType"))
							{
								AppendQuery(whereConditions, " OR ", "is_assembly_type = 1");
							}
						}

						if (whereConditions.Length > 0)
						{
							string udtSql = @"SELECT
  user_type_id AS [object_id],
  name AS [object_name],
  SCHEMA_NAME([schema_id]) AS [schema_name],
  CASE 
      WHEN is_table_type = 1 THEN 'TT'
      WHEN is_assembly_type = 1 THEN 'CLR'
      ELSE 'UT'
    END AS object_type,
    NULL AS parent_name,
    NULL AS parent_type 
FROM sys.types WITH(NOLOCK)
WHERE is_user_defined = 1
    AND [schema_id] != 4";
							// The conditions are wrapped in parentheses so an OR inside them
							// cannot escape the is_user_defined and schema_id tests before it.
							udtSql = string.Format(udtSql + " AND ({0})", whereConditions);
							AppendNewLineQuery(sb, "UNION ALL", udtSql);
						}
						else
						{
							string udtSql = @"SELECT
  user_type_id AS [object_id],
  name AS [object_name],
  SCHEMA_NAME([schema_id]) AS [schema_name],
  CASE 
      WHEN is_table_type = 1 THEN 'TT'
      WHEN is_assembly_type = 1 THEN 'CLR'
      ELSE 'UT'
    END AS object_type,
    NULL AS parent_name,
    NULL AS parent_type 
FROM sys.types WITH(NOLOCK)
WHERE is_user_defined = 1
    AND [schema_id] != 4";
							AppendNewLineQuery(sb, "UNION ALL", udtSql);
						}
					}
				}
			}

			// Columns and indexes use shared SqlMetadataSql queries that depend on the server
			// version. The branches from here to the end have no version check of their own; they
			// are added whenever the type is still in findTypes after DeleteUnsupportedTypes.
			if (findTypes.Contains("Column"))
			{
				AppendNewLineQuery(sb, "UNION ALL", SqlMetadataSql.GetFindAllColumns(ConnectionSupport.ServerInformation, SchemaType.Normal, null));
			}

			if (findTypes.Contains("Index"))
			{
				AppendNewLineQuery(sb, "UNION ALL", SqlMetadataSql.GetFindAllIndexes(ConnectionSupport.ServerInformation, SchemaType.Normal, null));
			}

			if (findTypes.Contains("AsymmetricKey"))
			{
				var sql = @"SELECT
  asymmetric_key_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'AK' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.asymmetric_keys WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("Certificate"))
			{
				var sql = @"SELECT
  certificate_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'CE' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.certificates WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("SymmetricKey"))
			{
				string sql = @"SELECT
  symmetric_key_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'SK' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM sys.symmetric_keys WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("PartitionScheme"))
			{
				var sql = @"SELECT
  data_space_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'PS' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.partition_schemes WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("PartitionFunction"))
			{
				var sql = @"SELECT
  function_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'PF' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM sys.partition_functions WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("FullTextStoplist"))
			{
				var sql = @"SELECT
  stoplist_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'FTS' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.fulltext_stoplists WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("SearchPropertyList"))
			{
				var sql = @"SELECT
  property_list_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'FP' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.registered_search_property_lists";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("MessageType"))
			{
				// The name is forced to the database default collation so that this branch's
				// object_name lines up with the other branches in the union.
				var sql = @"SELECT
  message_type_id AS [object_id],
  name COLLATE DATABASE_DEFAULT AS [object_name],
  NULL AS [schema_name],
  'MT' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.service_message_types WITH(NOLOCK)
WHERE message_type_id > 65535";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("Contract"))
			{
				var sql = @"SELECT
  service_contract_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'SC' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.service_contracts WITH(NOLOCK)
WHERE service_contract_id > 65535";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}
			if (findTypes.Contains("Service"))
			{
				var sql = @"SELECT 
  service_id AS [object_id],
  name COLLATE database_default AS [object_name],
  NULL AS [schema_name],
  'SV' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.services WITH(NOLOCK)
WHERE service_id > 65535";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}
			if (findTypes.Contains("Route"))
			{
				var sql = @"SELECT 
  route_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'RT' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.routes WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("RemoteServiceBinding"))
			{
				var sql = @"SELECT
  remote_service_binding_id AS [object_id],
  name COLLATE database_default AS [object_name],
  NULL AS [schema_name],
  'RSB' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.remote_service_bindings";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("BrokerPriority"))
			{
				var sql = @"SELECT
  priority_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'BP' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.conversation_priorities WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("EventNotification"))
			{
				// The left join supplies the parent object's name and type when there is one;
				// notifications without a matching sys.objects row keep NULL parent columns. RTRIM
				// drops trailing spaces from the type code before FilterByName maps it with
				// SqlDbObjectUtils.GetType.
				var sql = @"SELECT
  sysevn.[object_id],
  sysevn.name AS [object_name],
  SCHEMA_NAME(sysobj.[schema_id]) AS [schema_name],
  'EN' AS object_type,
  sysobj.name AS parent_name,
  RTRIM(sysobj.[type]) AS parent_type
FROM sys.event_notifications sysevn WITH(NOLOCK)
LEFT JOIN sys.objects sysobj WITH(NOLOCK) ON sysevn.[parent_id] = sysobj.[object_id]";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("Assembly"))
			{
				var sql = @"SELECT
  assembly_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'ASM' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.assemblies WITH(NOLOCK)";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			if (findTypes.Contains("XmlSchemaCollection"))
			{
				string sql = @"SELECT    
  xml_collection_id AS [object_id],
  name AS [object_name],
  SCHEMA_NAME([schema_id]) AS [schema_name],
  'XML' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.xml_schema_collections WITH(NOLOCK)
WHERE [schema_id] != 4";
				AppendNewLineQuery(sb, "UNION ALL", sql);
			}

			// In Source mode the finished union and the quote-doubled data pattern are passed to
			// GetAllObjectsForDDL, and the builder is replaced by its result. The ORDER BY below
			// is added after that, so it applies to the wrapped statement.
			if (operation != null && operation.SearchMode == ObjectSearchMode.Source)
			{
				sb = new StringBuilder(SqlMetadataSql.GetAllObjectsForDDL(ConnectionSupport.ServerInformation, dataSearchPatternConverted, sb.ToString(), SchemaType.Normal, null));
			}
			sb.AppendLine()
				.Append("ORDER BY schema_name, parent_name, object_name");
			return sb.ToString();
		}

		/// <summary>
		/// Builds a filter on sysobj type codes for the common object query, or returns empty when
		/// every supported common type was requested. For example, Procedure plus View gives
		/// "(sysobj.type in ('RF', 'P', 'PC', 'X', 'V'))". The all-requested check compares against
		/// the trimmed list, so an unsupported common type does not force a filter.
		/// </summary>
		private string GetWhereCondition(List<string> findTypes)
		{
			List<string> validTypes = new List<string>(typesCommon);
			DeleteUnsupportedTypes(validTypes);

			bool isAllParsedTypesEntered = true;
			foreach (string findType in validTypes)
			{
				if (!findTypes.Contains(findType))
				{
					isAllParsedTypesEntered = false;
					break;
				}
			}
			if (isAllParsedTypesEntered)
			{
				return string.Empty;
			}

			StringBuilder typesWhereClause = new StringBuilder();
			StringBuilder whereDefaults = new StringBuilder();
			bool isSql2005AndAbove = ConnectionSupport.ServerInformation.ServerVersionNumber >= 9000000;
			if (findTypes.Contains("Constraint"))
			{
				AppendQuery(typesWhereClause, ", ", "'C', 'F', 'PK', 'UQ'");
			}

			if (findTypes.Contains("Trigger"))
			{
				AppendQuery(typesWhereClause, ", ", "'TA', 'TR'");
			}

			if (findTypes.Contains("Procedure"))
			{
				AppendQuery(typesWhereClause, ", ", "'RF', 'P', 'PC', 'X'");
			}

			if (findTypes.Contains("AggregateFunction"))
			{
				AppendQuery(typesWhereClause, ", ", "'AF'");
			}

			if (findTypes.Contains("ScalarFunction"))
			{
				AppendQuery(typesWhereClause, ", ", "'FN', 'FS'");
			}

			if (findTypes.Contains("TableValuedFunction"))
			{
				AppendQuery(typesWhereClause, ", ", "'IF', 'TF', 'FT'");
			}

			if (findTypes.Contains("Table"))
			{
				AppendQuery(typesWhereClause, ", ", "'U'");
			}

			if (findTypes.Contains("Synonym"))
			{
				AppendQuery(typesWhereClause, ", ", "'SN'");
			}

			if (findTypes.Contains("View"))
			{
				AppendQuery(typesWhereClause, ", ", "'V'");
			}

			if (findTypes.Contains("Sequence"))
			{
				AppendQuery(typesWhereClause, ", ", "'SO'");
			}

			if (findTypes.Contains("Rule"))
			{
				AppendQuery(typesWhereClause, ", ", "'R'");
			}

			if (findTypes.Contains("Queue"))
			{
				AppendQuery(typesWhereClause, ", ", "'SQ'");
			}

			// Code 'D' serves both Constraint and Default. When both are requested, 'D' simply
			// joins the type list. When only one is requested, the parent id splits them: a
			// non-zero parent means Constraint and a zero parent means Default. The column names
			// change with the version threshold.
			if (findTypes.Contains("Constraint") && findTypes.Contains("Default"))
			{
				AppendQuery(typesWhereClause, ", ", "'D'");
			}
			else if (isSql2005AndAbove)
			{
				if (findTypes.Contains("Constraint"))
				{
					whereDefaults.Append("(sysobj.type = 'D' AND sysobj.parent_object_id != 0)");
				}
				else if (findTypes.Contains("Default"))
				{
					whereDefaults.Append("(sysobj.type = 'D' AND sysobj.parent_object_id = 0)");
				}
			}
			else
			{
				if (findTypes.Contains("Constraint"))
				{
					whereDefaults.Append("(sysobj.xtype = 'D' AND sysobj.parent_obj != 0)");
				}
				else if (findTypes.Contains("Default"))
				{
					whereDefaults.Append("(sysobj.xtype = 'D' AND sysobj.parent_obj = 0)");
				}
			}

			// With only Default requested on a newer server, the list stays empty and the result
			// is "((sysobj.type = 'D' AND sysobj.parent_object_id = 0))".
			if (typesWhereClause.Length > 0)
			{
				typesWhereClause.Insert(0, "sysobj.type in (");
				typesWhereClause.Append(")");
			}

			if (whereDefaults.Length > 0)
			{
				AppendQuery(typesWhereClause, " OR ", whereDefaults.ToString());
			}

			return string.Format("({0})", typesWhereClause.ToString());
		}

		/// <summary>
		/// Used only when SqlDbObjectUtils.GetType reports a generic Function; any other code is
		/// returned unchanged as the raw code.
		/// </summary>
		private string GetFunctionSubType(string type)
		{
			switch (type)
			{
				case "AF":
					return SchemaObjectType.AggregateFunction;
				case "FN":
				case "FS":
					return SchemaObjectType.ScalarFunction;
				case "IF":
				case "TF":
				case "FT":
					return SchemaObjectType.TableValuedFunction;
				default:
					return type;
			}
		}

		/// <summary>
		/// Runs the query on the operation's command and keeps rows whose object name or schema
		/// name matches objectSearchPattern. The match ignores case unless MatchCase is set, and an
		/// empty pattern keeps every row. Rows with an Unknown type are dropped.
		/// </summary>
		private IList<Devart.SytaTor.DbObjectInfo> FilterByName(string sqlText, string database)
		{
			IList<Devart.SytaTor.DbObjectInfo> result = new List<Devart.SytaTor.DbObjectInfo>();
			IDataReader reader = QueryHelper.ExecuteReader(this.operation.Command, sqlText, this.ConnectionSupport.ServerInformation);
			bool isObjectSearchPatternExist = !string.IsNullOrEmpty(this.objectSearchPattern);
			try
			{
				while (reader.Read())
				{
					var objectName = reader.GetString(reader.GetOrdinal("object_name"));
					// GetValue with "as string" turns a database NULL into null instead of
					// throwing, because several union branches return NULL for schema_name.
					var schemaName = reader.GetValue(reader.GetOrdinal("schema_name")) as string;

					if (!isObjectSearchPatternExist || base.IsMatch(objectName, this.objectSearchPattern, !this.FindOptions.MatchCase) || (schemaName != null && base.IsMatch(schemaName, this.objectSearchPattern, !this.FindOptions.MatchCase)))
					{
						var dbType = reader.GetString(reader.GetOrdinal("object_type"));
						var type = SqlDbObjectUtils.GetType(dbType);
						if (type != SchemaObjectType.Unknown)
						{
							if (type == SchemaObjectType.Function)
							{
								type = GetFunctionSubType(dbType);
							}

							// When FindObjects is non-empty, a row is kept only if its type is a
							// key and its qualified name is in that key's collection. For example,
							// database Sales, schema dbo and object Orders give
							// "Sales.dbo.Orders", while a row without a schema gives
							// "Sales.Orders".
							if (this.FindObjects != null && this.FindObjects.Count > 0)
							{
								if (!this.FindObjects.ContainsKey(type))
									continue;
								var name = string.IsNullOrEmpty(schemaName) ? string.Format("{0}.{1}", database, objectName) : string.Format("{0}.{1}.{2}", database, schemaName, objectName);
								if (!this.FindObjects[type].Contains(name))
									continue;
							}

							var parentName = reader.GetValue(reader.GetOrdinal("parent_name")) as string;
							var parentObjectRealType = reader.GetValue(reader.GetOrdinal("parent_type")) as string;
							var objectNameConverter = Devart.Shell.IocContainerExtentions.Resolve<Devart.SytaTor.ISchemaObjectNameConverter>(ServiceManager.GetContainer(ConnectionSupport.Provider));
							result.Add(new Devart.SytaTor.DbObjectInfo(database, schemaName, objectName, type, parentName, string.IsNullOrEmpty(parentObjectRealType) ? null : SqlDbObjectUtils.GetType(parentObjectRealType), objectNameConverter));

							// Cancellation is checked after the current row is added, so breaking
							// out returns the objects read so far.
							if (this.operation.CancelRequested)
								break;
						}
					}
				}
				return result;
			}
			finally
			{
				// The reader is closed in every case, including an exception thrown while reading.
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary>
		/// Each type name is checked as a server property name, and unsupported names are removed
		/// from the list in place. While the connection is closed, the list stays unchanged.
		/// </summary>
		private void DeleteUnsupportedTypes(List<string> list)
		{
			if (ConnectionSupport != null && ConnectionSupport.IsOpen)
			{
				list.RemoveAll(x => !((IPropertyProvider)this.ConnectionSupport.ServerInformation).IsPropertySupported(x));
			}
		}

		/// <summary>
		/// Adds the separator only between items, so "'R'" followed by "'A'" with ", " gives "'R',
		/// 'A'" with no leading comma.
		/// </summary>
		private void AppendQuery(StringBuilder commonQuery, string separator, string query)
		{
			if (commonQuery.Length > 0)
			{
				commonQuery.Append(separator);
			}

			commonQuery.Append(query);
		}

		/// <summary>
		/// Works like AppendQuery, but puts line breaks around the separator so each unioned SELECT
		/// starts on its own line.
		/// </summary>
		private void AppendNewLineQuery(StringBuilder commonQuery, string separator, string query)
		{
			if (commonQuery.Length > 0)
			{
				commonQuery.AppendLine();
				commonQuery.Append(separator);
				commonQuery.AppendLine();
			}

			commonQuery.Append(query);
		}

		/// <summary>
		/// Returns true as soon as any one element of source occurs in target, so a single overlap
		/// is enough; an empty source gives false.
		/// </summary>
		private static bool ContainSameElements(List<string> target, IEnumerable<string> source)
		{
			foreach (string element in source)
			{
				if (target.Contains(element))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Offered in every search mode, and the only types offered in Data mode.
		/// </summary>
		string[] typesGeneral = new string[] { SchemaObjectType.Table, SchemaObjectType.View };
		string[] typesSource = new string[]
		{ 
			SchemaObjectType.Procedure,
			SchemaObjectType.AggregateFunction,
			SchemaObjectType.ScalarFunction,
			SchemaObjectType.TableValuedFunction,
			SchemaObjectType.Trigger,
			SchemaObjectType.Synonym
		};

		string[] typesName = new string[]
		{
			SchemaObjectType.Column,
			SchemaObjectType.Index,
			SchemaObjectType.Constraint,
			SchemaObjectType.Synonym,
			SchemaObjectType.Procedure,
			SchemaObjectType.AggregateFunction,
			SchemaObjectType.ScalarFunction,
			SchemaObjectType.TableValuedFunction,
			SchemaObjectType.Trigger,
			SchemaObjectType.Sequence,
			SchemaObjectType.Assembly,
			SchemaObjectType.UserDataType,
			SchemaObjectType.UserTableType,
			SchemaObjectType.ClrType,
			SchemaObjectType.XmlSchemaCollection,
			SchemaObjectType.Rule,
			SchemaObjectType.Default,
			SchemaObjectType.MessageType,
			SchemaObjectType.Contract,
			SchemaObjectType.Queue,
			SchemaObjectType.Service,
			SchemaObjectType.Route,
			SchemaObjectType.RemoteServiceBinding,
			SchemaObjectType.BrokerPriority,
			SchemaObjectType.EventNotification,
			SchemaObjectType.FullTextCatalog,
			SchemaObjectType.PartitionScheme,
			SchemaObjectType.PartitionFunction,
			SchemaObjectType.FullTextStoplist,
			SchemaObjectType.SearchPropertyList,
			SchemaObjectType.User,
			SchemaObjectType.DatabaseRole,
			SchemaObjectType.ApplicationRole,
			SchemaObjectType.Schema,
			SchemaObjectType.AsymmetricKey,
			SchemaObjectType.Certificate,
			SchemaObjectType.SymmetricKey
		};

		/// <summary>
		/// These types come from the shared object query of GetFindAllObjects, and
		/// GetWhereCondition filters them by sysobj type code.
		/// </summary>
		string[] typesCommon = new string[]
		{
			SchemaObjectType.Constraint,
			SchemaObjectType.Trigger,
			SchemaObjectType.Procedure,
			SchemaObjectType.AggregateFunction,
			SchemaObjectType.ScalarFunction,
			SchemaObjectType.TableValuedFunction,
			SchemaObjectType.Table,
			SchemaObjectType.Synonym,
			SchemaObjectType.View,
			SchemaObjectType.Sequence,
			SchemaObjectType.Rule,
			SchemaObjectType.Queue,
			SchemaObjectType.Default,
		};

		/// <summary>
		/// Stored in upper case to match the ToUpper comparison in IsSystemDatabase.
		/// </summary>
		static HashSet<string> systemDatabases = new HashSet<string>() { "MASTER", "MODEL", "MSDB", "TEMPDB" };
	}
}
