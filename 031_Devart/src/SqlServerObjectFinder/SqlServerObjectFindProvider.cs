/*
 * Searches SQL Server databases for objects by name, by definition text or by data, according to
 * the search mode. GetSearchTypeList builds one metadata query. It is a UNION ALL of per-type
 * SELECTs that all return the same six columns (object_id, object_name, schema_name, object_type,
 * parent_name, parent_type), with catalog tables chosen by server version. SearchOperation runs
 * that query once per selected database through SqlMetadataSql.SpecifyDatabase.
 * GetDBObjectsByCondition turns the rows into DbObjectInfo, filtered by name pattern and
 * ObjectNames, and the list is then handled according to the search mode. Type lists are pruned by
 * CheckTypesSupportability, which only acts while the connection is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace SqlServerObjectFinder
{
	/// <summary>
	/// Plugs the SQL Server catalog queries into the DbObjectFindProvider search workflow; every
	/// query built here is shaped so the union arms line up column for column.
	/// </summary>
	class SqlServerObjectFindProvider : DbObjectFindProvider
	{
		/// <summary>
		/// Table and View are in the type list for every search mode returned by
		/// GetSearchObjectTypes.
		/// </summary>
		private string[] lstSearchType = new string[] { "Table", "View" };
		/// <summary>
		/// Entries are upper case because IsSystemDatabase upper-cases the name before the lookup,
		/// so "master" and "Master" both match.
		/// </summary>
		private static readonly HashSet<string> SystemDatabases = new HashSet<string>(new[] { "MASTER", "MODEL", "MSDB", "TEMPDB" });
		/// <summary>
		/// Added to the type list only in FullTextSearch mode.
		/// </summary>
		private string[] lstSearchTypeObject = new string[] { "Procedure", "Function", "Trigger", "Synonym" };
		/// <summary>
		/// Added only in Definitions mode; Synonym, Procedure, Function and Trigger also appear in
		/// lstSearchTypeObject, but the two lists are never added together.
		/// </summary>
		private string[] lstSearchTypeUniversal = new string[] { "Column", "Index", "Constraint", "Synonym", "Procedure", "Function", 
      "Trigger", "Sequence", "Assembly", "UserDataType", "UserTableType", "ClrType", "XmlSchemaCollection", "Rule", "Default",
      "MessageType", "Contract", "Queue", "Service", "Route", "RemoteServiceBinding", "BrokerPriority", "EventNotification",
      "FullTextCatalog", "PartitionScheme", "PartitionFunction", "FullTextStoplist", "SearchPropertyList",
      "User", "DatabaseRole", "ApplicationRole", "Schema", "AsymmetricKey", "Certificate", "SymmetricKey" };
		/// <summary>
		/// Types served by the shared query from SqlMetadataSql.GetFindAllObjects; if any requested
		/// type is in this array, that query heads the union and GetTypeFilterExpression narrows it
		/// by type code.
		/// </summary>
		private string[] constSQLIdentityTypesSys = new string[] { "Constraint", "Trigger", "Procedure", "Function", "Table",
      "Synonym", "View", "Sequence", "Rule", "Queue", "Default" };

		public override bool IsSystemDatabase(string databaseName)
		{
			return SystemDatabases.Contains(databaseName.ToUpper());
		}

		/// <summary>
		/// Passes a one-element list holding dataBase as the type list to GetSearchTypeList and
		/// wraps the result with owner through SpecifyDatabase; each row becomes one display name.
		/// </summary>
		public override List<string> GetAllObjects(string owner,
      string dataBase, IAsyncOperation asyncCallback)
		{
			List<string> dataBaseList = new List<string> { dataBase };

			string sql = SqlMetadataSql.SpecifyDatabase(owner, GetSearchTypeList(dataBaseList));

			List<string> allObjects = new List<string>();

			QueryHelper.ExecuteReader(ConnectionSupport, sql,
				reader =>
					{
						while (reader.Read())
						{
							// Cancellation is checked per row and surfaces as
							// OperationCanceledException, so the caller gets no partial list.
							if (asyncCallback.CancelRequested)
								throw new OperationCanceledException();

							string value = reader.GetString(reader.GetOrdinal("object_name"));
							string schema = reader.GetString(reader.GetOrdinal("schema_name"));
							// A non-empty schema is prefixed, e.g. schema "dbo" and name "Orders"
							// give "dbo.Orders"; an empty schema leaves the bare name.
							allObjects.Add(string.IsNullOrEmpty(schema) ? value : string.Format("{0}.{1}", schema, value));
						}
					});

			return allObjects;
		}

		/// <summary>
		/// The result depends on the mode: Definitions gets Table, View plus
		/// lstSearchTypeUniversal; FullTextSearch gets Table, View plus lstSearchTypeObject; any
		/// other mode gets only Table and View. Types the server does not support are then removed.
		/// </summary>
		public override List<string> GetSearchObjectTypes(ObjectSearchMode mode)
		{
			List<string> objectTypes = new List<string>();

			objectTypes.AddRange(lstSearchType);
			if (mode == ObjectSearchMode.Definitions) objectTypes.AddRange(lstSearchTypeUniversal);
			if (mode == ObjectSearchMode.FullTextSearch) objectTypes.AddRange(lstSearchTypeObject);

			CheckTypesSupportability(objectTypes);

			return objectTypes;
		}

		/// <summary>
		/// The connection is opened first because the version check and the query both need it.
		/// </summary>
		public override string[] GetAvailableDatabases()
		{
			var dataBases = new List<string>();
			ConnectionSupport.Open();

			// Servers below the 9 * 1000000 version threshold read master.dbo.sysdatabases and
			// drop rows with status bit 0x200 set; newer servers read sys.databases and keep
			// states 0, 4 and 5. Both return names sorted by the server.
			QueryHelper.ExecuteReader(ConnectionSupport,
         ConnectionSupport.ServerInformation.ServerVersionNumber < 9 * 1000000
			? "SELECT name FROM master.dbo.sysdatabases WHERE status & 0x200 = 0 ORDER BY name"
			: "SELECT name FROM sys.databases WHERE state IN (0, 4, 5) ORDER BY name",
         reader =>
         {
            while (reader.Read())
            {
               dataBases.Add(reader.GetString(0));
            }
         });

			return dataBases.ToArray();
		}

		/// <summary>
		/// Turns a group key from GetTypeGroupName into its DbObjectSqlSR text; an unknown key is
		/// returned unchanged.
		/// </summary>
		public override string GetDisplayGroupNameByType(string type)
		{
			switch (type)
			{
				case "Programmability":
					return DbObjectSqlSR.Programmability;
				case "ServiceBroker":
					return DbObjectSqlSR.ServiceBroker;
				case "Storage":
					return DbObjectSqlSR.Storage;
				case "Security":
					return DbObjectSqlSR.SecurityObjects;
				case "General":
					return DbObjectSqlSR.CategoryGeneral;
				default:
					return type;
			}
		}

		/// <summary>
		/// The returned keys are the ones GetDisplayGroupNameByType translates. Types not listed
		/// here, such as Table, View, Column, Index, Constraint and Synonym, fall to "General".
		/// </summary>
		public override string GetTypeGroupName(string type)
		{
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

		#region overrides

		/// <summary>
		/// TOP 0 returns the column layout without any rows; objectFullName is inserted verbatim,
		/// so it must already be a valid, quoted name where needed.
		/// </summary>
		protected override string GetSchemaTableQuery(string objectFullName)
		{
			return String.Format(CultureInfo.InvariantCulture,
				"SELECT TOP {1} * FROM {0}", objectFullName, "0");
		}

		/// <summary>
		/// For VarChar, Char and Text columns the value is converted to NVARCHAR before LIKE, using
		/// MAX when the server supports "SupportsSystemView" and 4000 otherwise. Without MatchCase
		/// the converted value is also upper-cased. Every returned condition ends with an ESCAPE
		/// clause naming backslash, so the search pattern escapes wildcards with a backslash.
		/// </summary>
		protected override string GetSubCondition(int dataType)
		{
			if (Enum.IsDefined(typeof(Devart.Data.SqlServer.SqlType), dataType))
			{
				Devart.Data.SqlServer.SqlType sqlType = (Devart.Data.SqlServer.SqlType)dataType;
				if (sqlType == Devart.Data.SqlServer.SqlType.VarChar ||
					sqlType == Devart.Data.SqlServer.SqlType.Char ||
					sqlType == Devart.Data.SqlServer.SqlType.Text)
				{
					string nvarcharType = ConnectionSupport.ServerInformation.IsPropertySupported("SupportsSystemView")
						? "NVARCHAR(MAX)"
						: "NVARCHAR(4000)";
					if (FindOptions.MatchCase)
						return "CONVERT(" + nvarcharType + @", {0}) LIKE '{1}' ESCAPE N'\'";
					return "UPPER(CONVERT(" + nvarcharType + @", {0})) LIKE '{1}' ESCAPE N'\'";
				}
			}

			// Other types use the base condition; the escape literal is made Unicode (N'\') only
			// for the nchar/nvarchar/ntext type names.
			string subCondition = base.GetSubCondition(dataType);
			string typeName = Devart.SytaTor.DbObjects.SqlServer.SqlColumnType.GetTypeName((Devart.Data.SqlServer.SqlType)dataType);

			if (typeName == "nvarchar" || typeName == "nvarchar(max)" || typeName == "nchar" || typeName == "ntext")
				subCondition += @" ESCAPE N'\'";
			else
				subCondition += @" ESCAPE '\'";

			return subCondition;
		}

		/// <summary>
		/// Flow: the base search runs first, then the type list is pruned, the pattern is quoted
		/// for SQL, and one query is built. That query is run per database, and the matched objects
		/// go to the handler for the current mode.
		/// </summary>
		protected override void SearchOperation()
    {
       base.SearchOperation();

       // FindTypes is pruned in place; if nothing supported remains, no query is sent.
       CheckTypesSupportability(FindTypes);
       if (FindTypes.Count == 0) return;

       StringBuilder pattern = new StringBuilder("{0} LIKE ");
       if (String.IsNullOrEmpty(operation.StatusText))
          operation.StatusText = SR.FindObjectForm_SearchStated;

       // Doubles single quotes so the pattern can sit inside an SQL string literal, e.g. O'Brien
       // becomes O''Brien. The field is reassigned before GetSearchSqlQuery, so the full-text
       // wrapping in GetSearchTypeList sees the quoted form.
       dataSearchPatternConverted = dataSearchPatternConverted.Replace("'", "''");
       pattern.Append("'").Append(dataSearchPatternConverted).Append("'");
       // Built once and reused for every database; only the database context differs per pass.
       string sqlQuery = GetSearchSqlQuery();

       List<DbObjectInfo> objList = new List<DbObjectInfo>();

       // OwnerObjects holds database names here; each one becomes the context for SpecifyDatabase
       // and the first part of the names checked against ObjectNames.
       foreach (string dataBase in OwnerObjects)
       {
          // Cancellation returns quietly; results already passed to AddResult stay reported.
          if (operation.CancelRequested) return;

          string sql = SqlMetadataSql.SpecifyDatabase(dataBase, sqlQuery);

          objList.AddRange(GetDBObjectsByCondition(sql, dataBase));

          // Definitions mode reports each matched object with empty text, FullTextSearch hands the
          // whole list over at once, and DefinitionsAndData searches the data of each object.
          if (operation.SearchMode == ObjectSearchMode.Definitions)
          {
             foreach (DbObjectInfo searchObj in objList)
             {
                if (operation.CancelRequested) return;
                operation.StatusBarText(string.Empty, string.Empty, true);
                AddResult(searchObj, string.Empty);
             }
          }
          else if (operation.SearchMode == ObjectSearchMode.FullTextSearch)
          {
             FullTextSearch(objList);
          }
          else if (operation.SearchMode == ObjectSearchMode.DefinitionsAndData)
          {
             foreach (DbObjectInfo searchObj in objList)
             {
                if (operation.CancelRequested) return;
                LookForData(searchObj);
             }
          }
          // Cleared so the next database's pass handles only its own objects.
          objList.Clear();
       }
    }

		#endregion

		#region private methods

		private string GetSearchSqlQuery()
		{
			return GetSearchTypeList(FindTypes);
		}

		/// <summary>
		/// Starts with the shared object query when needed and adds one SELECT per other requested
		/// type, each version-dependent where catalogs differ. In FullTextSearch mode the union is
		/// wrapped for definition search, and ORDER BY is appended last.
		/// </summary>
		private string GetSearchTypeList(List<string> findTypes)
		{
			bool constraintOrTriggerOrProcOrFunction = ContainsAny(findTypes, constSQLIdentityTypesSys);
			bool isServer2005orHigher = ConnectionSupport.ServerInformation.ServerVersionNumber >= 9 * 1000000;
			bool isServer2008orHigher = ConnectionSupport.ServerInformation.ServerVersionNumber >= 10 * 1000000;

		 StringBuilder sbUniversal = new StringBuilder();

		 // If no shared type was requested, the builder stays empty, and the first AppendSelection
		 // below then adds its SELECT without a leading UNION ALL.
		 if (constraintOrTriggerOrProcOrFunction)
		    sbUniversal.Append(SqlMetadataSql.GetFindAllObjects(ConnectionSupport.ServerInformation));

       if (sbUniversal.Length > 0)
       {
          // The type filter is added after AND, extending the shared query's own condition; an
          // empty filter means every supported shared type was requested.
          string filterType = GetTypeFilterExpression(findTypes);
          if (!String.IsNullOrEmpty(filterType))
             sbUniversal.AppendLine().Append(" AND ").AppendLine().Append(filterType);

          // DDL triggers are located on server instance's level, not database.
          if (ConnectionSupport.ServerInformation.ServerVersionNumber >= 9 * 1000000 &&
             findTypes.Contains("Trigger"))
          {
             sbUniversal.AppendLine().Append("UNION ALL").AppendLine();
             sbUniversal.Append(SqlMetadataSql.GetFindAllDdlTriggers());
          }
       }

       // Legacy servers read users and roles from dbo.sysusers with OR-ed flag tests.
       if (!isServer2005orHigher)
       {
          StringBuilder filterSqlUsers = new StringBuilder();
          // Before 2005, users and schemas both come from sysusers and are reported as 'FENRINIX'.
          // Selecting either one adds the same condition.
          if (findTypes.Contains("User") || findTypes.Contains("Schema"))
             filterSqlUsers.Append("isntuser = 1 OR issqluser = 1");
          // Flags are OR-ed, e.g. User plus DatabaseRole gives "isntuser = 1 OR issqluser = 1 OR
          // issqlrole = 1".
          if (findTypes.Contains("DatabaseRole")) 
             AppendWithSeparator(filterSqlUsers, " OR ", "issqlrole = 1");
          if (findTypes.Contains("ApplicationRole"))
             AppendWithSeparator(filterSqlUsers, " OR ", "isapprole = 1");
          // The sysusers SELECT is added only when at least one flag was chosen.
          if (filterSqlUsers.Length > 0)
             AppendSelection(sbUniversal, "UNION ALL", 
                String.Format(@"{0} WHERE {1}", 
                   @"SELECT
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
FROM dbo.sysusers", 
                filterSqlUsers.ToString()));
       }
       else
       {
          // Newer servers read users from sys.database_principals and schemas from sys.schemas in
          // separate arms.
          if (findTypes.Contains("User"))
             AppendSelection(sbUniversal, "UNION ALL",
                @"SELECT 
  principal_id AS [object_id], 
  name AS [object_name],
  NULL AS [schema_name],
  'FENRINIX' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM sys.database_principals
WHERE [type] in ('U', 'S', 'G', 'C', 'K')");

          if (findTypes.Contains("Schema"))
             AppendSelection(sbUniversal, "UNION ALL",
                @"SELECT
  [schema_id] AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'SCH' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.schemas");

          // Role types form an IN list, e.g. both role types give [type] in ('R', 'A').
          StringBuilder filterSqlUsers = new StringBuilder();
          if (findTypes.Contains("DatabaseRole"))
             filterSqlUsers.Append("'R'");
          if (findTypes.Contains("ApplicationRole"))
             AppendWithSeparator(filterSqlUsers, ", ", "'A'");

          if (filterSqlUsers.Length > 0)
             AppendSelection(sbUniversal, "UNION ALL",
                String.Format(@"{0} WHERE [type] in ({1})",
                @"SELECT 
  principal_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  CASE WHEN [type] = 'R' THEN 'RL' ELSE 'ARL' END AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.database_principals WITH(NOLOCK)", 
                   filterSqlUsers.ToString()));
       }

       // Full-text catalogs come from the legacy or the newer catalog table depending on version,
       // with the same output columns.
       if (!isServer2005orHigher)
       {
          if (findTypes.Contains("FullTextCatalog"))
             AppendSelection(sbUniversal, "UNION ALL",
                @"SELECT
  ftcatid AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'FTC' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM dbo.sysfulltextcatalogs");
       }
       else
       {
          if (findTypes.Contains("FullTextCatalog"))
             AppendSelection(sbUniversal, "UNION ALL",
                @"SELECT
  fulltext_catalog_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'FTC' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.fulltext_catalogs WITH(NOLOCK)");
       }

       // Legacy servers keep only systypes rows with xusertype above 256.
       if (!isServer2005orHigher)
       {
          if (findTypes.Contains("UserDataType"))
             AppendSelection(sbUniversal, "UNION ALL",
                @"SELECT
  xusertype AS [object_id],
  name AS [object_name],
  USER_NAME(uid) AS [schema_name],
  'UT' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM dbo.systypes
WHERE xusertype > 256");
       }
       else if (!isServer2008orHigher)
       {
          // Between the two thresholds: when both type kinds are requested, the SELECT is
          // unfiltered; when only one is requested, is_assembly_type picks plain or CLR types.
          if (findTypes.Contains("UserDataType") && findTypes.Contains("ClrType"))
             AppendSelection(sbUniversal, "UNION ALL",
                @"SELECT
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
    AND [schema_id] != 4");
          else if (findTypes.Contains("UserDataType"))
             AppendSelection(sbUniversal, "UNION ALL",
                String.Format(@"{0} AND {1}",
                @"SELECT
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
    AND [schema_id] != 4",
                @"is_assembly_type = 0"));
          else if (findTypes.Contains("ClrType"))
             AppendSelection(sbUniversal, "UNION ALL",
                String.Format(@"{0} AND {1}", 
                @"SELECT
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
    AND [schema_id] != 4",
                @"is_assembly_type = 1"));
       }
       else
       {
          // From the 2008 threshold on, table types exist too. UserDataType alone gives
          // "is_table_type = 0 AND is_assembly_type = 0". UserDataType plus ClrType gives
          // "is_table_type = 0". All three give an empty filter. Without UserDataType, table and
          // CLR types are OR-ed, e.g. "is_table_type = 1 OR is_assembly_type = 1".
          if (findTypes.Contains("UserDataType") ||
             findTypes.Contains("UserTableType") ||
             findTypes.Contains("ClrType"))
          {
             StringBuilder filterSql = new StringBuilder();
             if (findTypes.Contains("UserDataType"))
             {
                if (!findTypes.Contains("UserTableType"))
                   filterSql.Append("is_table_type = 0");
                if (!findTypes.Contains("ClrType"))
                   AppendWithSeparator(filterSql, " AND ", "is_assembly_type = 0");
             }
             else
             {
                if (findTypes.Contains("UserTableType"))
                   filterSql.Append("is_table_type = 1");
                if (findTypes.Contains("ClrType"))
                   AppendWithSeparator(filterSql, " OR ", "is_assembly_type = 1");
             }

             // The filter is parenthesised so an OR inside it cannot bypass is_user_defined and
             // the schema condition.
             if (filterSql.Length > 0)
                AppendSelection(sbUniversal, "UNION ALL",
                   String.Format(@"{0} AND ({1})",
                      @"SELECT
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
    AND [schema_id] != 4", filterSql));
             else
                AppendSelection(sbUniversal, "UNION ALL",
   @"SELECT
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
    AND [schema_id] != 4");
          }
       }

       // Column and index arms come from SqlMetadataSql, which receives the server information to
       // choose version-specific SQL.
       if (findTypes.Contains("Column"))
          AppendSelection(sbUniversal, "UNION ALL", SqlMetadataSql.GetFindAllColumns(ConnectionSupport.ServerInformation));

       if (findTypes.Contains("Index"))
          AppendSelection(sbUniversal, "UNION ALL", SqlMetadataSql.GetFindAllIndexes(ConnectionSupport.ServerInformation));

		 // Each remaining type adds one fixed SELECT from a catalog view, with no version branch.
		 if (findTypes.Contains("AsymmetricKey"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  asymmetric_key_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'AK' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.asymmetric_keys WITH(NOLOCK)");

		 if (findTypes.Contains("Certificate"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  certificate_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'CE' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.certificates WITH(NOLOCK)");

		 if (findTypes.Contains("SymmetricKey"))
       AppendSelection(sbUniversal, "UNION ALL",
          @"SELECT
  symmetric_key_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'SK' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM sys.symmetric_keys WITH(NOLOCK)");

		 if (findTypes.Contains("PartitionScheme"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  data_space_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'PS' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.partition_schemes WITH(NOLOCK)");

		 if (findTypes.Contains("PartitionFunction"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  function_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'PF' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM sys.partition_functions WITH(NOLOCK)");

		 if (findTypes.Contains("FullTextStoplist"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  stoplist_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'FTS' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.fulltext_stoplists WITH(NOLOCK)");
		 
		 if (findTypes.Contains("SearchPropertyList"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  property_list_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'FP' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.registered_search_property_lists");

		 // COLLATE DATABASE_DEFAULT gives this name column the database collation so it can be
		 // unioned with the other arms; rows with id 65535 or lower are excluded.
		 if (findTypes.Contains("MessageType"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  message_type_id AS [object_id],
  name COLLATE DATABASE_DEFAULT AS [object_name],
  NULL AS [schema_name],
  'MT' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.service_message_types WITH(NOLOCK)
WHERE message_type_id > 65535");

		 if (findTypes.Contains("Contract"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  service_contract_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'SC' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.service_contracts WITH(NOLOCK)
WHERE service_contract_id > 65535");

		 if (findTypes.Contains("Service"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT 
  service_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'SV' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.services WITH(NOLOCK)
WHERE service_id > 65535");

		 if (findTypes.Contains("Route"))
       AppendSelection(sbUniversal, "UNION ALL",
          @"SELECT 
  route_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'RT' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.routes WITH(NOLOCK)");

		 if (findTypes.Contains("RemoteServiceBinding"))
       AppendSelection(sbUniversal, "UNION ALL",
          @"SELECT
  remote_service_binding_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'RSB' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.remote_service_bindings");

		 if (findTypes.Contains("BrokerPriority"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  priority_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'BP' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.conversation_priorities WITH(NOLOCK)");

		 // LEFT JOIN keeps notifications whose parent_id matches no sys.objects row, with NULL
		 // parent and schema.
		 if (findTypes.Contains("EventNotification"))
       AppendSelection(sbUniversal, "UNION ALL",
          @"SELECT
  sysevn.[object_id],
  sysevn.name AS [object_name],
  SCHEMA_NAME(sysobj.[schema_id]) AS [schema_name],
  'EN' AS object_type,
  sysobj.name AS parent_name,
  RTRIM(sysobj.[type]) AS parent_type
FROM sys.event_notifications sysevn WITH(NOLOCK)
LEFT JOIN sys.objects sysobj WITH(NOLOCK) ON sysevn.[parent_id] = sysobj.[object_id]");

		 if (findTypes.Contains("Assembly"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT
  assembly_id AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'ASM' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.assemblies WITH(NOLOCK)");

		 if (findTypes.Contains("XmlSchemaCollection"))
       AppendSelection(sbUniversal, "UNION ALL", 
          @"SELECT    
  xml_collection_id AS [object_id],
  name AS [object_name],
  SCHEMA_NAME([schema_id]) AS [schema_name],
  'XML' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type 
FROM sys.xml_schema_collections WITH(NOLOCK)
WHERE [schema_id] != 4");

       // The null check lets this method run without an active operation; full-text mode wraps the
       // whole union together with the quoted pattern.
       if (operation != null && operation.SearchMode == ObjectSearchMode.FullTextSearch)
          sbUniversal = new StringBuilder(SqlMetadataSql.GetAllObjectsForDDL(ConnectionSupport.ServerInformation,
             dataSearchPatternConverted, sbUniversal.ToString()));

       // Placed after every arm so it sorts the whole union; all arms expose these column names.
       sbUniversal.AppendLine().Append("ORDER BY schema_name, parent_name, object_name");

		 return sbUniversal.ToString();
		}

		/// <summary>
		/// Returns an empty string when every supported shared type is requested, because the
		/// shared query needs no narrowing then. Otherwise it returns a parenthesised condition on
		/// sysobj type codes.
		/// </summary>
		private string GetTypeFilterExpression(List<string> findTypes)
		{
			List<string> supportConstraintOrTriggerOrProcOrFunction = new List<string>(constSQLIdentityTypesSys);
			// Works on a copy so the constSQLIdentityTypesSys array is not pruned.
			CheckTypesSupportability(supportConstraintOrTriggerOrProcOrFunction);

			bool containAllSupport = true;
			foreach (string type in supportConstraintOrTriggerOrProcOrFunction)
			{
				if (!findTypes.Contains(type))
				{
					containAllSupport = false;
					break;
				}
			}

			if (containAllSupport)
				return String.Empty;

			StringBuilder list = new StringBuilder();
			StringBuilder defaultCondition = new StringBuilder();
			bool isServer2005orHigher = ConnectionSupport.ServerInformation.ServerVersionNumber >= 9 * 1000000;

			if (findTypes.Contains("Constraint"))
				AppendWithSeparator(list, ", ", "'C', 'F', 'PK', 'UQ'");
			if (findTypes.Contains("Trigger"))
				AppendWithSeparator(list, ", ", "'TA', 'TR'");
			if (findTypes.Contains("Procedure"))
				AppendWithSeparator(list, ", ", "'RF', 'P', 'PC', 'X'");
			if (findTypes.Contains("Function"))
				AppendWithSeparator(list, ", ", "'IF', 'TF', 'FN', 'FS', 'FT', 'AF'");
			if (findTypes.Contains("Table"))
				AppendWithSeparator(list, ", ", "'U'");
			if (findTypes.Contains("Synonym"))
				AppendWithSeparator(list, ", ", "'SN'");
			if (findTypes.Contains("View"))
				AppendWithSeparator(list, ", ", "'V'");
			if (findTypes.Contains("Sequence"))
				AppendWithSeparator(list, ", ", "'SO'");
			if (findTypes.Contains("Rule"))
				AppendWithSeparator(list, ", ", "'R'");
			if (findTypes.Contains("Queue"))
				AppendWithSeparator(list, ", ", "'SQ'");

			// Code 'D' serves both default constraints and standalone defaults. With both types
			// requested, 'D' joins the IN list. With only one, the parent column splits them: a
			// non-zero parent means a constraint, zero means a standalone default. Legacy servers
			// use xtype/parent_obj instead of type/parent_object_id.
			if (findTypes.Contains("Constraint") && findTypes.Contains("Default"))
				AppendWithSeparator(list, ", ", "'D'");
			else
				if (isServer2005orHigher)
				{
					if (findTypes.Contains("Constraint"))
						defaultCondition.Append("(sysobj.type = 'D' AND sysobj.parent_object_id != 0)");
					else if (findTypes.Contains("Default"))
						defaultCondition.Append("(sysobj.type = 'D' AND sysobj.parent_object_id = 0)");
				}
				else
				{
					if (findTypes.Contains("Constraint"))
						defaultCondition.Append("(sysobj.xtype = 'D' AND sysobj.parent_obj != 0)");
					else if (findTypes.Contains("Default"))
						defaultCondition.Append("(sysobj.xtype = 'D' AND sysobj.parent_obj = 0)");
				}

			// e.g. Trigger plus View gives "sysobj.type in ('TA', 'TR', 'V')".
			if (list.Length > 0)
			{
				list.Insert(0, "sysobj.type in (");
				list.Append(")");
			}

			// The default test is OR-ed, e.g. Table plus Default on newer servers gives
			// "(sysobj.type in ('U') OR (sysobj.type = 'D' AND sysobj.parent_object_id = 0))".
			if (defaultCondition.Length > 0)
				AppendWithSeparator(list, " OR ", defaultCondition.ToString());

			return string.Format("({0})", list.ToString());
		}

		/// <summary>
		/// Runs on the operation's command; the reader is closed in finally on normal end, break
		/// and exception alike.
		/// </summary>
		private IList<DbObjectInfo> GetDBObjectsByCondition(string sql, string dataBase)
    {
       var objectList = new List<DbObjectInfo>();
       IDataReader reader = QueryHelper.ExecuteReader(operation.Command, sql, ConnectionSupport.ServerInformation);

       // With a name pattern, a row is kept when either its name or its schema matches; IsMatch
       // ignores case unless MatchCase is set.
       bool skipByObjectName = !String.IsNullOrEmpty(objectSearchPattern);

       try
       {
          while (reader.Read())
          {
             string name = reader.GetString(reader.GetOrdinal("object_name"));
             string owner = reader.GetValue(reader.GetOrdinal("schema_name")) as string;

             if (skipByObjectName && !IsMatch(name, objectSearchPattern, !FindOptions.MatchCase) &&
                (owner == null || !IsMatch(owner, objectSearchPattern, !FindOptions.MatchCase)))
                continue;

             // When ObjectNames is set, only exact full names pass: database.schema.name, or
             // database.name when the schema is empty.
             if (ObjectNames != null && ObjectNames.Count > 0)
             {
                string fName = String.IsNullOrEmpty(owner)
                   ? String.Format("{0}.{1}", dataBase, name)
                   : String.Format("{0}.{1}.{2}", dataBase, owner, name);

                if (!ObjectNames.Contains(fName))
                   continue;
             }

             // Type codes that SqlDbObjectUtils maps to "Unknown" are dropped.
             string type = (SqlDbObjectUtils.GetType(reader.GetString(reader.GetOrdinal("object_type"))));
             if (type == "Unknown") continue;

				 string parName = reader.GetValue(reader.GetOrdinal("parent_name")) as string;
				 string parentType = reader.GetValue(reader.GetOrdinal("parent_type")) as string;
				 // The converter is resolved from the provider's service container for every row.
				 ISchemaObjectNameConverter schemaObjectNameConverter = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
				 objectList.Add(new DbObjectInfo(dataBase, owner, name, type, parName,
                  String.IsNullOrEmpty(parentType) ? null : SqlDbObjectUtils.GetType(parentType), schemaObjectNameConverter));

             // On cancellation the loop stops and the objects gathered so far are returned.
             if (operation.CancelRequested) break;
          }
          return objectList;
       }
       finally
       {
          if (reader != null)
             reader.Close();
       }
		}

		/// <summary>
		/// Type names double as property names for IsPropertySupported. Iterating backwards keeps
		/// RemoveAt from skipping entries. With a null or closed connection the list is left
		/// unchanged.
		/// </summary>
		private void CheckTypesSupportability(List<string> list)
		{
			if (ConnectionSupport != null && ConnectionSupport.IsOpen)
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (!ConnectionSupport.ServerInformation.IsPropertySupported(list[i]))
						list.RemoveAt(i);
				}
		}

		/// <summary>
		/// The separator goes only between items: "a" then "b" with ", " gives "a, b".
		/// </summary>
		private void AppendWithSeparator(StringBuilder sb, string separator, string val)
		{
			if (sb.Length > 0)
				sb.Append(separator);

			sb.Append(val);
		}

		/// <summary>
		/// Puts the separator on its own line between SELECTs, and nothing before the first one.
		/// </summary>
		private void AppendSelection(StringBuilder sb, string separator, string val)
		{
			if (sb.Length > 0)
			{
				sb.AppendLine();
				sb.Append(separator);
				sb.AppendLine();
			}

			sb.Append(val);
		}

		/// <summary>
		/// Returns on the first shared value; an empty source gives false.
		/// </summary>
		private static bool ContainsAny(List<string> target, IEnumerable<string> source)
		{
			foreach (string val in source)
				if (target.Contains(val))
					return true;

			return false;
		}

		#endregion
	}
}
