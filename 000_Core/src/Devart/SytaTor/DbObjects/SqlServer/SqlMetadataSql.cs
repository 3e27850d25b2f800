using System.Text;
using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>
  /// The catalog queries of the SQL Server object search. Each gives the columns object_id, object_name,
  /// schema_name, object_type (a type code that SqlDbObjectUtils.GetType maps), parent_name and parent_type,
  /// so that they can be joined with UNION ALL; GetFindAllObjects ends in a WHERE clause that the caller
  /// may extend with AND on its alias sysobj.
  /// </summary>
  public static class SqlMetadataSql
  {
    /// <summary>The SQL run in the given database (a USE of the bracketed name before it).</summary>
    public static string SpecifyDatabase(string database, string sql)
    {
      if (string.IsNullOrEmpty(database))
        return sql;
      return "USE [" + database.Replace("]", "]]") + "];\r\n" + sql;
    }

    public static string GetFindAllObjects(IServerInformation serverInformation, SchemaType schemaType, string schema)
    {
      if (serverInformation.ServerVersionNumber < 9000000)
        return @"SELECT
  sysobj.id AS [object_id],
  sysobj.name AS [object_name],
  USER_NAME(sysobj.uid) AS [schema_name],
  RTRIM(sysobj.xtype) AS object_type,
  OBJECT_NAME(sysobj.parent_obj) AS parent_name,
  RTRIM(parent.xtype) AS parent_type
FROM dbo.sysobjects sysobj
LEFT JOIN dbo.sysobjects parent ON parent.id = sysobj.parent_obj
WHERE OBJECTPROPERTY(sysobj.id, 'IsMSShipped') = 0";
      return @"SELECT
  sysobj.[object_id] AS [object_id],
  sysobj.name AS [object_name],
  SCHEMA_NAME(sysobj.[schema_id]) AS [schema_name],
  RTRIM(sysobj.type) AS object_type,
  parent.name AS parent_name,
  RTRIM(parent.type) AS parent_type
FROM sys.objects sysobj WITH(NOLOCK)
LEFT JOIN sys.objects parent WITH(NOLOCK) ON parent.[object_id] = sysobj.parent_object_id
WHERE sysobj.is_ms_shipped = 0";
    }

    /// <summary>The database's DDL triggers (they stand in sys.triggers only).</summary>
    public static string GetFindAllDdlTriggers()
    {
      return @"SELECT
  [object_id] AS [object_id],
  name AS [object_name],
  NULL AS [schema_name],
  'TR' AS object_type,
  NULL AS parent_name,
  NULL AS parent_type
FROM sys.triggers WITH(NOLOCK)
WHERE parent_class = 0 AND is_ms_shipped = 0";
    }

    /// <summary>The columns of the user tables and views, their table as parent.</summary>
    public static string GetFindAllColumns(IServerInformation serverInformation, SchemaType schemaType, string schema)
    {
      if (serverInformation.ServerVersionNumber < 9000000)
        return @"SELECT
  col.id AS [object_id],
  col.name AS [object_name],
  USER_NAME(tbl.uid) AS [schema_name],
  'COL' AS object_type,
  tbl.name AS parent_name,
  RTRIM(tbl.xtype) AS parent_type
FROM dbo.syscolumns col
JOIN dbo.sysobjects tbl ON tbl.id = col.id
WHERE tbl.xtype IN ('U', 'V') AND OBJECTPROPERTY(tbl.id, 'IsMSShipped') = 0";
      return @"SELECT
  col.[object_id] AS [object_id],
  col.name AS [object_name],
  SCHEMA_NAME(tbl.[schema_id]) AS [schema_name],
  'COL' AS object_type,
  tbl.name AS parent_name,
  RTRIM(tbl.type) AS parent_type
FROM sys.columns col WITH(NOLOCK)
JOIN sys.objects tbl WITH(NOLOCK) ON tbl.[object_id] = col.[object_id]
WHERE tbl.type IN ('U', 'V') AND tbl.is_ms_shipped = 0";
    }

    /// <summary>The indexes of the user tables and views that are no primary key or unique constraint, their table as parent.</summary>
    public static string GetFindAllIndexes(IServerInformation serverInformation, SchemaType schemaType, string schema)
    {
      if (serverInformation.ServerVersionNumber < 9000000)
        return @"SELECT
  ind.id AS [object_id],
  ind.name AS [object_name],
  USER_NAME(tbl.uid) AS [schema_name],
  'IX' AS object_type,
  tbl.name AS parent_name,
  RTRIM(tbl.xtype) AS parent_type
FROM dbo.sysindexes ind
JOIN dbo.sysobjects tbl ON tbl.id = ind.id
WHERE tbl.xtype IN ('U', 'V') AND ind.indid BETWEEN 1 AND 254 AND INDEXPROPERTY(ind.id, ind.name, 'IsStatistics') = 0
  AND OBJECT_ID(ind.name) IS NULL AND OBJECTPROPERTY(tbl.id, 'IsMSShipped') = 0";
      return @"SELECT
  ind.[object_id] AS [object_id],
  ind.name AS [object_name],
  SCHEMA_NAME(tbl.[schema_id]) AS [schema_name],
  'IX' AS object_type,
  tbl.name AS parent_name,
  RTRIM(tbl.type) AS parent_type
FROM sys.indexes ind WITH(NOLOCK)
JOIN sys.objects tbl WITH(NOLOCK) ON tbl.[object_id] = ind.[object_id]
WHERE tbl.type IN ('U', 'V') AND ind.name IS NOT NULL AND ind.is_primary_key = 0 AND ind.is_unique_constraint = 0
  AND tbl.is_ms_shipped = 0";
    }

    /// <summary>
    /// The objects of the given query whose text the full-text search scripts and matches. The query keeps
    /// every object: the pattern is matched on the scripted text (FullTextSearch), not in the SQL, so that
    /// no value is written into it.
    /// </summary>
    public static string GetAllObjectsForDDL(IServerInformation serverInformation, string pattern, string objectsQuery, SchemaType schemaType, string schema)
    {
      return "SELECT ddl_objects.* FROM (\r\n" + objectsQuery + "\r\n) ddl_objects";
    }
    /// <summary>
    /// The databases of the server of the kinds <paramref name="types"/> asks for: their names alone, or with their
    /// state (name, state_desc, is_in_standby, is_encrypted) as SqlDatabase.InitializeFromReader reads them.
    /// </summary>
    public static string GetDatabasesText(IServerInformation serverInformation, Devart.SytaTor.SqlServer.DatabaseTypes types, bool namesOnly)
    {
      return GetDatabasesText(serverInformation, types, namesOnly, null, null);
    }

    /// <summary>As above, for a schema read with criteria: the criteria are not applied here, the databases all listed.</summary>
    public static string GetDatabasesText(IServerInformation serverInformation, Devart.SytaTor.SqlServer.DatabaseTypes types, bool namesOnly, object[] criteria, IIocContainer container)
    {
      var sql = new StringBuilder(namesOnly ? "SELECT d.name" : "SELECT d.name, d.state_desc, d.is_in_standby, d.is_encrypted");
      sql.Append(" FROM sys.databases AS d WHERE 1 = 1");
      bool user = (types & Devart.SytaTor.SqlServer.DatabaseTypes.User) != 0;
      bool system = (types & Devart.SytaTor.SqlServer.DatabaseTypes.System) != 0;
      bool snapshot = (types & Devart.SytaTor.SqlServer.DatabaseTypes.Snapshot) != 0;
      if (!user)
        sql.Append(" AND d.database_id <= 4");
      if (!system)
        sql.Append(" AND d.database_id > 4");
      if (!snapshot)
        sql.Append(" AND d.source_database_id IS NULL");
      if ((types & Devart.SytaTor.SqlServer.DatabaseTypes.Online) != 0)
        sql.Append(" AND d.state_desc = N'ONLINE'");
      return sql.Append(" ORDER BY d.name").ToString();
    }

    /// <summary>The databases with their access and state (name, isSystem, user_access, state_desc).</summary>
    public static string GetDatabaseShortInfoQuery(IServerInformation serverInformation)
    {
      return "SELECT d.name, CAST(CASE WHEN d.database_id <= 4 THEN 1 ELSE 0 END AS bit) AS isSystem, CAST(d.user_access AS int) AS user_access, d.state_desc FROM sys.databases AS d ORDER BY d.name";
    }

    /// <summary>The folder where the server puts new data files.</summary>
    public static string GetDefaultDataPathSql(IServerInformation serverInformation)
    {
      return "SELECT CAST(SERVERPROPERTY('InstanceDefaultDataPath') AS nvarchar(4000))";
    }

    /// <summary>The names of the server's logins.</summary>
    public static string GetLogins()
    {
      return "SELECT name FROM sys.server_principals WHERE type IN ('S', 'U', 'G') ORDER BY name";
    }

    /// <summary>The names of the server's collations.</summary>
    public static string GetCollations()
    {
      return "SELECT name FROM sys.fn_helpcollations() ORDER BY name";
    }
  }
}
