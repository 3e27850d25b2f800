/*
 * Holds the T-SQL text used to read SQL Server catalog metadata, one constant per object kind and
 * often one per server generation. Name suffixes such as 2000, 2005, 2008, 2012, 2014, 2016, Azure
 * and Backup mark the variant. Many strings are not ready to run as stored: they carry #if(flag)#,
 * #else# and #endif# markers, {0} format placeholders or #name# tokens, and these must be resolved
 * or replaced before the text reaches the server. Most reads use the NOLOCK table hint and end
 * with ORDER BY on schema and object names, so rows for one parent object arrive together.
 * Variants of one object kind mostly return the same column aliases, with NULL or constant columns
 * where a catalog has no source for the value.
 */
namespace Devart.SytaTor.SourceControl.SqlServer
{
  /// <summary>
  /// Static class whose only members are public const strings. Each query is compiled into the code
  /// that reads it, and the class has no state and no required call order.
  /// </summary>
  public static class Queries
  {
    /// <summary>
    /// Lists assemblies with their permission set and owner. The owner comes from a LEFT JOIN, so
    /// an assembly whose principal_id has no database principal still appears, with a NULL owner.
    /// When is_2008 holds, the WHERE clause keeps only rows with is_user_defined = 1; otherwise
    /// every row of sys.assemblies is returned. Rows are ordered by assembly_id, which is exposed
    /// under the alias object_id.
    /// </summary>
    public const string Assembly = "SELECT\r\n  a.assembly_id as object_id,\r\n  a.name,\r\n  a.permission_set,\r\n  p.name AS owner\r\nFROM sys.assemblies as a\r\nLEFT JOIN sys.database_principals p WITH(NOLOCK) ON p.principal_id = a.principal_id\r\n#if(is_2008)#\r\nWHERE a.is_user_defined = 1\r\n#endif#\r\nORDER BY object_id";

    /// <summary>
    /// Returns one row per file of each assembly, including the binary content column, so the
    /// result can be large. The INNER JOIN to sys.assemblies drops files that have no parent row.
    /// The is_2008 branch applies the same is_user_defined filter as Assembly, so both results
    /// cover the same assemblies. Rows are ordered only by assembly id, so the files of one
    /// assembly come out together but this query does not fix their order within it.
    /// </summary>
    public const string AssemblyFiles = "SELECT\r\n  a.assembly_id as object_id,\r\n  a.name as assm_name,\r\n  af.name as file_name,\r\n  af.content,\r\n  af.file_id as id\r\nfrom sys.assembly_files AS af\r\nINNER JOIN sys.assemblies a WITH(NOLOCK) ON a.assembly_id = af.assembly_id\r\n#if(is_2008)#\r\nWHERE a.is_user_defined = 1\r\n#endif#\r\nORDER BY object_id";

    /// <summary>
    /// Reads every certificate with its owner, the BEGIN DIALOG flag, its validity dates and its
    /// subject, ordered by certificate name. The owner is LEFT JOINed, so a missing principal gives
    /// NULL instead of dropping the row. The string starts with a line break, which T-SQL ignores.
    /// </summary>
    public const string Certificate = "\r\nSELECT\r\n  c.name,\r\n  p.name AS owner,\r\n  c.is_active_for_begin_dialog,\r\n  c.start_date,\r\n  c.expiry_date,\r\n  c.subject\r\nFROM sys.certificates AS c WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = c.principal_id\r\nORDER BY c.name";

    /// <summary>
    /// Returns one row per check constraint whose parent object type is in {0}, which has to become
    /// a comma-separated list of quoted type codes. col is LEFT JOINed on parent_column_id, so a
    /// constraint whose parent_column_id matches no column comes back with a NULL column_name.
    /// is_system is computed from the filetable join only under is_2012 and not is_azure; in every
    /// other build it is still selected, as NULL, so the column set stays the same. Under is_backup
    /// the type is RTRIM-ed before the IN test.
    /// </summary>
    public const string CheckConstraints = "SELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , c.name\r\n  , c.is_system_named\r\n  , c.is_not_for_replication\r\n  , c.is_disabled\r\n  , c.is_not_trusted\r\n  , c.definition AS check_definition\r\n  , col.name AS column_name\r\n#if(is_2012&&!is_azure)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.check_constraints c WITH (NOLOCK)\r\n  JOIN sys.schemas s WITH (NOLOCK) ON c.schema_id = s.schema_id\r\n  JOIN sys.objects o WITH (NOLOCK) ON c.parent_object_id = o.object_id\r\n  LEFT JOIN sys.columns col WITH (NOLOCK) ON col.object_id = c.parent_object_id AND col.column_id = c.parent_column_id\r\n#if(is_2012&&!is_azure)#\r\n  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id\r\n#endif#\r\nWHERE\r\n#if(is_backup)#\r\n  RTRIM(o.type) IN ({0})\r\n#else#\r\n  o.type IN ({0})\r\n#endif#\r\nORDER BY\r\n  s.name, parent_name, c.name";

    /// <summary>
    /// Reads column metadata from dbo.syscolumns, sysobjects, sysusers and systypes for non-shipped
    /// objects whose RTRIM-ed type is in {0}. Flags are bit masks cast to bit, so any nonzero
    /// masked value becomes 1: colstat 10 gives is_rowguidcol 1 (10 &amp; 2 = 2) and
    /// is_not_for_replication 1 (10 &amp; 8 = 8). type_length uses prec for the char and binary
    /// family names and length for all other types. Identity seed and increment are read by quoted
    /// schema.object name only when IsIdentity is 1, else 0. The indexes subquery counts unique and
    /// primary-key indexes per column, and the outer CASE turns any count above 0 into 1.
    /// </summary>
    public const string Columns2000 = "SELECT\r\n  stbl.name AS schema_name,\r\n  o.name AS object_name,\r\n  result_objects.name AS column_name,\r\n  result_objects.xprec AS type_precision,\r\n  result_objects.scale AS type_scale,\r\n  CAST(CASE WHEN baset.name IN ('char', 'varchar', 'binary', 'varbinary', 'nchar', 'nvarchar') THEN result_objects.prec ELSE result_objects.length END AS int) AS type_length,\r\n  result_objects.isnullable AS is_nullable,\r\n  result_objects.collation,\r\n  CAST(result_objects.colstat & 2 AS bit) AS is_rowguidcol,\r\n  CAST(result_objects.colstat & 8 AS bit) AS is_not_for_replication,\r\n  CAST(result_objects.status & 128 AS bit) AS is_identity,\r\n  COALESCE(baset.name, utypes.name) AS type_name,\r\n  utypes.name AS user_type,\r\n  s.name AS type_schema_name,\r\n  CAST((CASE WHEN utypes.xusertype > 256 OR utypes.name = 'sysname' THEN 1 ELSE 0 END) AS bit) AS is_user_defined,\r\n  result_objects.domain AS rule_object_id,\r\n  rules.name AS rule_name,\r\n  rule_schema.name AS rule_schema_name,\r\n  CASE COLUMNPROPERTY(result_objects.id, result_objects.name, 'IsIdentity') WHEN 1 THEN IDENT_SEED(QUOTENAME(stbl.name) + '.' + QUOTENAME(o.name)) ELSE 0 END AS identity_seed,\r\n  CASE COLUMNPROPERTY(result_objects.id, result_objects.name, 'IsIdentity') WHEN 1 THEN IDENT_INCR(QUOTENAME(stbl.name) + '.' + QUOTENAME(o.name)) ELSE 0 END AS identity_increment,\r\n  result_objects.iscomputed AS is_computed,\r\n  com.text AS computed_text,\r\n  CASE WHEN indexes.is_unique = 0 OR indexes.is_unique IS NULL THEN 0 ELSE 1 END is_unique,\r\n  CASE WHEN indexes.is_primary_key = 0 OR indexes.is_primary_key IS NULL THEN 0 ELSE 1 END is_primary_key\r\nFROM dbo.syscolumns AS result_objects WITH(NOLOCK)\r\n  INNER JOIN dbo.sysobjects AS o WITH(NOLOCK)\r\n    ON o.id = result_objects.id\r\n  INNER JOIN dbo.sysusers AS stbl WITH(NOLOCK)\r\n    ON stbl.uid = o.uid\r\n  LEFT JOIN dbo.sysobjects AS rules WITH (NOLOCK)\r\n    ON rules.id = result_objects.domain\r\n  LEFT JOIN dbo.sysusers AS rule_schema WITH (NOLOCK)\r\n    ON rules.uid = rule_schema.uid\r\n  LEFT OUTER JOIN dbo.systypes AS utypes WITH(NOLOCK)\r\n    ON utypes.xusertype = result_objects.xusertype \r\n  LEFT OUTER JOIN dbo.systypes AS baset WITH(NOLOCK)\r\n    ON baset.xusertype = result_objects.xtype AND baset.xusertype = baset.xtype\r\n  LEFT OUTER JOIN dbo.syscomments AS com WITH(NOLOCK)\r\n    ON com.id = result_objects.id AND com.number = result_objects.colid\r\n  INNER JOIN dbo.sysusers AS s WITH(NOLOCK)\r\n    ON utypes.uid = s.uid\r\n  LEFT JOIN (\r\n    SELECT i.id, ik.colid,\r\n      COUNT(CASE WHEN i.status & 2 > 0 OR i.status & 4096 > 0 THEN 1 ELSE NULL END) is_unique,\r\n      COUNT(CASE WHEN status & 2048 > 0 THEN 1 ELSE NULL END) is_primary_key\r\n    FROM (SELECT * FROM dbo.sysindexes WITH(NOLOCK) WHERE status & 2 > 0 OR status & 2048 > 0 OR status & 4096 > 0) i\r\n    JOIN dbo.sysindexkeys ik WITH(NOLOCK) ON ik.id = i.id AND ik.indid = i.indid\r\n    GROUP BY i.id, ik.colid\r\n  ) indexes\r\n    ON indexes.id = result_objects.id AND indexes.colid = result_objects.colid\r\nWHERE RTRIM(o.type) IN ({0}) AND OBJECTPROPERTY(result_objects.id, N'IsMSShipped') = 0\r\nORDER BY stbl.name, o.name, result_objects.colid";

    /// <summary>
    /// Reads column metadata from the sys.* catalog views for non-shipped objects whose type is in
    /// {0}. type_length halves max_length for nchar and nvarchar, whose length is held in bytes,
    /// but leaves -1 alone: nvarchar(50) has max_length 100 and reports 50, nvarchar(max) reports
    /// -1. The ix subquery counts the unique, non-hypothetical indexes that cover each column, so
    /// is_unique and is_primary_key are counts that can exceed 1, and are 0 when no row joins.
    /// is_bound_default is 1 only when no default constraint matched but a default object with
    /// parent_object_id 0 did.
    /// </summary>
    public const string Columns = "SELECT\r\n    schemas.name AS schema_name\r\n  , o.name AS object_name\r\n  , c.name AS column_name\r\n  , c.precision AS type_precision\r\n  , c.scale AS type_scale\r\n  , CAST(CASE WHEN TYPE_NAME(c.system_type_id) IN ('nchar', 'nvarchar') AND c.max_length != -1 THEN c.max_length / 2 ELSE c.max_length END AS int) AS type_length\r\n  , x.name AS xml_schema_collection\r\n  , SCHEMA_NAME(x.schema_id) AS xml_schema_collection_schema\r\n  , c.is_xml_document\r\n  , c.is_filestream\r\n  , c.is_nullable\r\n  , c.is_rowguidcol\r\n  , ISNULL(i.is_not_for_replication, 0) AS is_not_for_replication\r\n  , c.is_identity\r\n  , c.collation_name AS collation\r\n  , ISNULL(TYPE_NAME(c.system_type_id), t.name) AS type_name\r\n  , t.name AS user_type\r\n  , s.name AS type_schema_name\r\n  , CASE WHEN t.name = 'sysname' THEN 1 ELSE t.is_user_defined END AS is_user_defined\r\n  , r.name AS rule_name\r\n  , SCHEMA_NAME(r.schema_id) AS rule_schema_name\r\n  , CASE WHEN dc.name IS NULL AND defaults.name IS NOT NULL THEN 1 ELSE 0 END AS is_bound_default\r\n  , COALESCE(dc.name, defaults.name) AS default_name\r\n  , SCHEMA_NAME(defaults.schema_id) AS default_schema_name\r\n  , i.seed_value AS identity_seed\r\n  , i.increment_value AS identity_increment\r\n  , i.last_value AS current_identity_seed\r\n  , c.is_computed\r\n  , com.is_persisted\r\n  , com.definition AS computed_text\r\n  , ISNULL(ix.is_unique, 0) AS is_unique\r\n  , ISNULL(ix.is_primary_key, 0) AS is_primary_key\r\n#if(is_2008)#\r\n  , c.is_sparse\r\n  , c.is_column_set AS is_xml_column_set\r\n#endif#\r\nFROM sys.columns c WITH (NOLOCK)\r\n  INNER JOIN sys.objects o WITH (NOLOCK) ON o.object_id = c.object_id\r\n  INNER JOIN sys.schemas schemas WITH (NOLOCK) ON o.schema_id = schemas.schema_id\r\n  LEFT JOIN sys.types t WITH (NOLOCK) ON c.user_type_id = t.user_type_id\r\n  LEFT JOIN sys.xml_schema_collections x WITH (NOLOCK) ON c.xml_collection_id = x.xml_collection_id\r\n  LEFT JOIN sys.objects r WITH (NOLOCK) ON r.object_id = c.rule_object_id\r\n  LEFT JOIN sys.default_constraints dc WITH (NOLOCK) ON c.default_object_id = dc.object_id AND c.column_id = dc.parent_column_id\r\n  LEFT JOIN sys.objects AS defaults WITH (NOLOCK) ON c.default_object_id = defaults.object_id AND defaults.parent_object_id = 0\r\n  LEFT JOIN sys.computed_columns com WITH (NOLOCK) ON com.column_id = c.column_id AND com.object_id = c.object_id\r\n  LEFT JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id\r\n  LEFT JOIN sys.identity_columns i WITH (NOLOCK) ON i.object_id = c.object_id AND i.column_id = c.column_id\r\n  LEFT JOIN (\r\n    SELECT\r\n        ic.object_id\r\n      , ic.column_id\r\n      , COUNT(i.is_unique) AS is_unique\r\n      , COUNT(CASE WHEN i.is_primary_key = 1 THEN 1 END) AS is_primary_key\r\n    FROM (SELECT * FROM sys.indexes WITH (NOLOCK) WHERE is_unique = 1 AND index_id > 0 AND is_hypothetical = 0) i\r\n      INNER JOIN sys.index_columns ic WITH (NOLOCK) ON i.object_id = ic.object_id AND i.index_id = ic.index_id\r\n    GROUP BY ic.object_id, ic.column_id\r\n  ) ix ON ix.object_id = c.object_id AND ix.column_id = c.column_id\r\nWHERE RTRIM(o.type) IN ({0}) AND o.is_ms_shipped = 0\r\nORDER BY schemas.name, o.name, c.column_id";

    /// <summary>
    /// Lists symmetric keys with their algorithm and owner name, ordered by key name. The owner is
    /// LEFT JOINed, so a key whose principal has no database principal row still appears, with a
    /// NULL owner. SymmetricKeysMechanism is sorted on the same sk.name key.
    /// </summary>
    public const string SymmetricKeys2005 = "SELECT\r\n  sk.name,\r\n  p.name AS owner,\r\n  sk.key_algorithm\r\nFROM\r\n  sys.symmetric_keys AS sk WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = sk.principal_id\r\nORDER BY sk.name";

    /// <summary>
    /// Returns one row per encryption of each symmetric key; sys.key_encryptions is INNER JOINed,
    /// so keys without any encryption row are left out. crypt_name is the first non-NULL of the
    /// asymmetric key, certificate and symmetric key names. The asymmetric key and certificate
    /// joins are each guarded by a different crypt_type value, so at most one of those two can
    /// match a given row. crypt_property is returned unchanged.
    /// </summary>
    public const string SymmetricKeysMechanism = "SELECT\r\n  sk.name,\r\n  ke.crypt_type,\r\n  COALESCE(ak.name, c.name, sk1.name) AS crypt_name,\r\n  ke.crypt_property\r\nFROM\r\n  sys.symmetric_keys AS sk WITH(NOLOCK)\r\nINNER JOIN sys.key_encryptions ke WITH(NOLOCK) ON ke.key_id = sk.symmetric_key_id\r\nLEFT JOIN sys.asymmetric_keys ak WITH(NOLOCK) ON ke.thumbprint = ak.thumbprint AND ke.crypt_type = 'EPUA'\r\nLEFT JOIN sys.certificates c WITH(NOLOCK) ON ke.thumbprint = c.thumbprint AND ke.crypt_type = 'EPUC'\r\nLEFT JOIN sys.symmetric_keys sk1 WITH(NOLOCK) ON ke.thumbprint = ak.thumbprint AND ke.crypt_type = 'ESKS'\r\nORDER BY sk.name";

    /// <summary>
    /// Lists asymmetric keys with their owner, their algorithm under the alias key_algorithm (the
    /// name SymmetricKeys2005 also returns) and the private key encryption type. A missing
    /// principal gives a NULL owner, and rows are sorted by key name.
    /// </summary>
    public const string AsymmetricKeys2005 = "SELECT\r\n  ak.name,\r\n  p.name AS owner,\r\n  ak.algorithm as key_algorithm,\r\n  ak.pvt_key_encryption_type\r\nFROM\r\n  sys.asymmetric_keys AS ak\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = ak.principal_id\r\nORDER BY ak.name";

    /// <summary>
    /// Builds database option rows from master.dbo.sysdatabases by testing bits of the status and
    /// status2 integers. Each flag is 1 when its masked bit is set: status2 = 0x4000 | 0x2000 gives
    /// is_ansi_null_default_on 1 and is_ansi_padding_on 1, and every other status2 flag 0. Text
    /// columns take the first CASE branch that matches, so a status with both 0x1000 and 0x800 set
    /// reports SINGLE_USER, and 0x4 wins over 0x8 for recovery. Four state flags are constant 0.
    /// Collation falls back to the server collation when DATABASEPROPERTYEX returns NULL. Under
    /// has_Database, N{0} requires {0} to be a quoted literal.
    /// </summary>
    public const string Databases2000 = "SELECT\r\n  name,\r\n  dbid AS database_id,\r\n  cmptlevel AS compatibility_level,\r\n  SUSER_ID(SUSER_SNAME(sid)) AS principal_id,\r\n  SUSER_SNAME(sid) AS principal_name,\r\n  crdate AS create_date,\r\n  CAST(CASE WHEN (status2 & 0x1000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_auto_create_stats_on,\r\n  CAST(CASE WHEN (status2 & 0x40000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_auto_update_stats_on,\r\n  CAST(CASE WHEN (status2 & 0x4000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_ansi_null_default_on,\r\n  CAST(CASE WHEN (status2 & 0x4000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_ansi_nulls_on,\r\n  CAST(CASE WHEN (status2 & 0x2000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_ansi_padding_on,\r\n  CAST(CASE WHEN (status2 & 0x10000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_ansi_warnings_on,\r\n  CAST(CASE WHEN (status2 & 0x20000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_recursive_triggers_on,\r\n  CASE WHEN (status & 0x10) <> 0 THEN 'TORN_PAGE_DETECTION' ELSE 'NONE' END AS page_verify,\r\n  CASE WHEN (status & 0x1000) <> 0 THEN 'SINGLE_USER' WHEN (status & 0x800) <> 0 THEN 'RESTRICTED_USER' ELSE 'MULTI_USER' END AS user_access_desc,\r\n  CASE WHEN DATABASEPROPERTYEX(name, 'Collation') IS NULL THEN SERVERPROPERTY('Collation') ELSE DATABASEPROPERTYEX(name, 'Collation') END AS collation_name,\r\n  CAST(CASE WHEN (status2 & 0x400) <> 0 THEN 1 ELSE 0 END AS bit) AS is_db_chaining_on,\r\n  CAST(CASE WHEN (status2 & 0x20000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_fulltext_enabled,\r\n  CASE WHEN (status & 0x4) <> 0 THEN 'BULK_LOGGED' WHEN (status & 0x8) <> 0 THEN 'SIMPLE' ELSE 'FULL' END AS recovery,\r\n  CAST(CASE WHEN (status2 & 0x400000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_auto_shrink_on,\r\n  CAST(CASE WHEN (status2 & 0x2000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_cursor_close_on_commit_on,\r\n  CAST(CASE WHEN (status2 & 0x100000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_cursor_default_local,\r\n  CAST(CASE WHEN (status2 & 0x1000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_arithabort_on,\r\n  CAST(CASE WHEN (status2 & 0x10000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_concat_null_yields_null_on,\r\n  CAST(CASE WHEN (status2 & 0x800) <> 0 THEN 1 ELSE 0 END AS bit) AS is_numeric_roundabort_on,\r\n  CAST(CASE WHEN (status2 & 0x800000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_quoted_identifier_on,\r\n  CAST(CASE WHEN (status & 0x1) <> 0 THEN 1 ELSE 0 END AS bit) AS is_auto_close_on,\r\n  CAST(CASE WHEN (status & 0x200) <> 0 THEN 1 ELSE 0 END AS bit) AS is_offline,\r\n  CAST(CASE WHEN (status & 0x1000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_recovering,\r\n  CAST(0 AS bit) AS is_restoring,\r\n  CAST(0 AS bit) AS is_in_standby,\r\n  CAST(0 AS bit) AS is_recovery_pending,\r\n  CAST(0 AS bit) AS is_suspect,\r\n  CAST(CASE WHEN (status & 0x400) <> 0 THEN 1 ELSE 0 END AS bit) AS is_read_only,\r\n  CAST(CASE WHEN (status & 0x8000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_emergency\r\nFROM\r\n  master.dbo.sysdatabases db WITH(NOLOCK)\r\n#if(has_Database)#\r\nWHERE name = N{0}\r\n#endif#\r\nORDER BY name";

    /// <summary>
    /// Reads database options directly from sys.databases, taking the owner from a LEFT JOIN on
    /// owner_sid, so a database whose owner sid has no server principal keeps a NULL
    /// principal_name. The state integer becomes six bit columns: 6 sets is_offline, 1
    /// is_restoring, 2 is_recovering, 3 is_recovery_pending, 4 is_suspect and 5 is_emergency, while
    /// state 0 leaves all six at 0. source_database_id becomes 0 when it is NULL. The has_Database
    /// filter and the N{0} literal work as in Databases2000.
    /// </summary>
    public const string Databases2005 = "SELECT\r\n  db.name,\r\n  db.database_id,\r\n  db.create_date,\r\n  compatibility_level,\r\n  sp.principal_id,\r\n  sp.name AS principal_name,\r\n  is_auto_create_stats_on,\r\n  is_auto_update_stats_on,\r\n  is_auto_update_stats_async_on,\r\n  is_ansi_null_default_on,\r\n  is_ansi_nulls_on,\r\n  is_ansi_padding_on,\r\n  is_ansi_warnings_on,\r\n  is_date_correlation_on,\r\n  is_parameterization_forced,\r\n  is_recursive_triggers_on,\r\n  page_verify_option_desc AS page_verify,\r\n  user_access_desc,\r\n  CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END AS collation_name,\r\n  is_trustworthy_on,\r\n  is_db_chaining_on,\r\n  snapshot_isolation_state,\r\n  is_read_committed_snapshot_on,\r\n  is_fulltext_enabled,\r\n  is_broker_enabled,\r\n  recovery_model_desc AS recovery,\r\n  is_auto_shrink_on,\r\n  is_cursor_close_on_commit_on,\r\n  is_local_cursor_default AS is_cursor_default_local,\r\n  is_arithabort_on,\r\n  is_concat_null_yields_null_on,\r\n  is_numeric_roundabort_on,\r\n  is_quoted_identifier_on,\r\n  is_auto_close_on,\r\n  service_broker_guid,\r\n  isnull(source_database_id, 0) as source_database_id,\r\n  CAST(CASE WHEN db.state = 6 THEN 1 ELSE 0 END AS bit) AS is_offline,\r\n  CAST(CASE WHEN db.state = 1 THEN 1 ELSE 0 END AS bit) AS is_restoring,\r\n  CAST(CASE WHEN db.state = 2 THEN 1 ELSE 0 END AS bit) AS is_recovering,\r\n  CAST(CASE WHEN db.state = 3 THEN 1 ELSE 0 END AS bit) AS is_recovery_pending,\r\n  CAST(CASE WHEN db.state = 4 THEN 1 ELSE 0 END AS bit) AS is_suspect,\r\n  CAST(CASE WHEN db.state = 5 THEN 1 ELSE 0 END AS bit) AS is_emergency,\r\n  db.is_in_standby,\r\n  db.is_read_only\r\nFROM sys.databases AS db WITH(NOLOCK)\r\n  LEFT OUTER JOIN sys.server_principals sp ON db.owner_sid = sp.sid\r\n#if(has_Database)#\r\nWHERE db.name = N{0}\r\n#endif#\r\nORDER BY db.name";

    /// <summary>
    /// Returns the columns of Databases2005 plus is_encrypted, is_honor_broker_priority_on and the
    /// change tracking settings. Change tracking comes from a LEFT JOIN to
    /// sys.change_tracking_databases: a database that has a row there gets is_change_tracking_on 1
    /// with its retention settings, and one without gets 0 and NULL retention values. The state
    /// expansion and the optional single-database filter are the same as in Databases2005.
    /// </summary>
    public const string Databases2008 = "SELECT\r\n  db.name,\r\n  db.database_id,\r\n  db.create_date,\r\n  compatibility_level,\r\n  sp.principal_id,\r\n  sp.name AS principal_name,\r\n  is_auto_create_stats_on,\r\n  is_auto_update_stats_on,\r\n  is_auto_update_stats_async_on,\r\n  is_ansi_null_default_on,\r\n  is_ansi_nulls_on,\r\n  is_ansi_padding_on,\r\n  is_ansi_warnings_on,\r\n  is_date_correlation_on,\r\n  is_parameterization_forced,\r\n  is_recursive_triggers_on,\r\n  page_verify_option_desc AS page_verify,\r\n  user_access_desc,\r\n  CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END AS collation_name,\r\n  is_encrypted,\r\n  CASE WHEN ct_db.database_id IS NOT NULL THEN 1 ELSE 0 END AS is_change_tracking_on,\r\n  ct_db.is_auto_cleanup_on,\r\n  ct_db.retention_period,\r\n  ct_db.retention_period_units_desc,\r\n  is_trustworthy_on,\r\n  is_db_chaining_on,\r\n  snapshot_isolation_state,\r\n  is_read_committed_snapshot_on,\r\n  is_fulltext_enabled,\r\n  is_broker_enabled,\r\n  is_honor_broker_priority_on,\r\n  recovery_model_desc AS recovery,\r\n  is_auto_shrink_on,\r\n  is_cursor_close_on_commit_on,\r\n  is_local_cursor_default AS is_cursor_default_local,\r\n  is_arithabort_on,\r\n  is_concat_null_yields_null_on,\r\n  is_numeric_roundabort_on,\r\n  is_quoted_identifier_on,\r\n  is_auto_close_on,\r\n  service_broker_guid,\r\n  isnull(source_database_id, 0) as source_database_id,\r\n  CAST(CASE WHEN db.state = 6 THEN 1 ELSE 0 END AS bit) AS is_offline,\r\n  CAST(CASE WHEN db.state = 1 THEN 1 ELSE 0 END AS bit) AS is_restoring,\r\n  CAST(CASE WHEN db.state = 2 THEN 1 ELSE 0 END AS bit) AS is_recovering,\r\n  CAST(CASE WHEN db.state = 3 THEN 1 ELSE 0 END AS bit) AS is_recovery_pending,\r\n  CAST(CASE WHEN db.state = 4 THEN 1 ELSE 0 END AS bit) AS is_suspect,\r\n  CAST(CASE WHEN db.state = 5 THEN 1 ELSE 0 END AS bit) AS is_emergency,\r\n  db.is_in_standby,\r\n  db.is_read_only\r\nFROM sys.databases AS db WITH(NOLOCK)\r\n  LEFT JOIN sys.change_tracking_databases AS ct_db WITH(NOLOCK) ON ct_db.database_id = db.database_id\r\n  LEFT OUTER JOIN sys.server_principals sp ON db.owner_sid = sp.sid\r\n#if(has_Database)#\r\nWHERE db.name = N{0}\r\n#endif#\r\nORDER BY db.name";

    /// <summary>
    /// Extends Databases2008 with containment, the default language settings, the nested trigger
    /// and noise word options, two_digit_year_cutoff, and FILESTREAM directory options from a LEFT
    /// JOIN to sys.database_filestream_options, which are NULL when no row exists.
    /// is_query_store_on is selected only under has_QueryStore. The comma after it sits inside the
    /// block, so the select list stays valid whether or not the block is kept.
    /// </summary>
    public const string Databases2012 = "SELECT\r\n  db.name,\r\n  db.database_id,\r\n  db.create_date,\r\n  compatibility_level,\r\n  sp.principal_id,\r\n  sp.name AS principal_name,\r\n  is_auto_create_stats_on,\r\n  is_auto_update_stats_on,\r\n  is_auto_update_stats_async_on,\r\n  is_ansi_null_default_on,\r\n  is_ansi_nulls_on,\r\n  is_ansi_padding_on,\r\n  is_ansi_warnings_on,\r\n  is_date_correlation_on,\r\n  is_parameterization_forced,\r\n  is_recursive_triggers_on,\r\n  page_verify_option_desc AS page_verify,\r\n  user_access_desc,\r\n  CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END AS collation_name,\r\n  is_encrypted,\r\n  CASE WHEN ct_db.database_id IS NOT NULL THEN 1 ELSE 0 END AS is_change_tracking_on,\r\n  ct_db.is_auto_cleanup_on,\r\n  ct_db.retention_period,\r\n  ct_db.retention_period_units_desc,\r\n  is_trustworthy_on,\r\n  is_db_chaining_on,\r\n  snapshot_isolation_state,\r\n  is_read_committed_snapshot_on,\r\n  is_fulltext_enabled,\r\n  is_broker_enabled,\r\n  is_honor_broker_priority_on,\r\n  recovery_model_desc AS recovery,\r\n  is_auto_shrink_on,\r\n  is_cursor_close_on_commit_on,\r\n  is_local_cursor_default AS is_cursor_default_local,\r\n  is_arithabort_on,\r\n  is_concat_null_yields_null_on,\r\n  is_numeric_roundabort_on,\r\n  is_quoted_identifier_on,\r\n  is_auto_close_on,\r\n  service_broker_guid,\r\n  isnull(source_database_id, 0) as source_database_id,\r\n  is_auto_cleanup_on,\r\n#if(has_QueryStore)#\r\n  is_query_store_on,\r\n#endif#\r\n  db.containment,\r\n  db.default_fulltext_language_name,\r\n  db.default_language_name,\r\n  db.is_nested_triggers_on,\r\n  db.is_transform_noise_words_on,\r\n  db.two_digit_year_cutoff,\r\n  db_fs.directory_name,\r\n  db_fs.non_transacted_access_desc,\r\n  CAST(CASE WHEN db.state = 6 THEN 1 ELSE 0 END AS bit) AS is_offline,\r\n  CAST(CASE WHEN db.state = 1 THEN 1 ELSE 0 END AS bit) AS is_restoring,\r\n  CAST(CASE WHEN db.state = 2 THEN 1 ELSE 0 END AS bit) AS is_recovering,\r\n  CAST(CASE WHEN db.state = 3 THEN 1 ELSE 0 END AS bit) AS is_recovery_pending,\r\n  CAST(CASE WHEN db.state = 4 THEN 1 ELSE 0 END AS bit) AS is_suspect,\r\n  CAST(CASE WHEN db.state = 5 THEN 1 ELSE 0 END AS bit) AS is_emergency,\r\n  db.is_in_standby,\r\n  db.is_read_only\r\nFROM sys.databases AS db WITH(NOLOCK)\r\n  LEFT JOIN sys.change_tracking_databases AS ct_db WITH(NOLOCK) ON ct_db.database_id = db.database_id\r\n  LEFT JOIN sys.database_filestream_options AS db_fs WITH(NOLOCK) ON db_fs.database_id = db.database_id\r\n  LEFT OUTER JOIN sys.server_principals sp ON db.owner_sid = sp.sid\r\n#if(has_Database)#\r\nWHERE db.name = N{0}\r\n#endif#\r\nORDER BY db.name";

    /// <summary>
    /// Pivots the name/value rows of sys.database_scoped_configurations into one row. Each MAX(CASE
    /// ...) picks value or value_for_secondary from the row with the given name, and gives NULL
    /// when no row has that name. The query aggregates without GROUP BY, so it always returns
    /// exactly one row of eight columns, even when the view is empty. The MAXDOP values come back
    /// under the aliases maxpod and maxpod_secondary.
    /// </summary>
    public const string DatabaseScopedConfiguration2016 = "\r\nSELECT\r\n  MAX(CASE WHEN name = 'MAXDOP' THEN value END) AS maxpod,\r\n  MAX(CASE WHEN name = 'MAXDOP' THEN value_for_secondary END) AS maxpod_secondary,\r\n  MAX(CASE WHEN name = 'LEGACY_CARDINALITY_ESTIMATION' THEN value END) AS legacy_cardinality_estimation,\r\n  MAX(CASE WHEN name = 'LEGACY_CARDINALITY_ESTIMATION' THEN value_for_secondary END) AS legacy_cardinality_estimation_secondary,\r\n  MAX(CASE WHEN name = 'PARAMETER_SNIFFING' THEN value END) AS parameter_sniffing,\r\n  MAX(CASE WHEN name = 'PARAMETER_SNIFFING' THEN value_for_secondary END) AS parameter_sniffing_secondary,\r\n  MAX(CASE WHEN name = 'QUERY_OPTIMIZER_HOTFIXES' THEN value END) AS query_optimizer_hotfixes,\r\n  MAX(CASE WHEN name = 'QUERY_OPTIMIZER_HOTFIXES' THEN value_for_secondary END) AS query_optimizer_hotfixes_secondary\r\nFROM sys.database_scoped_configurations";

    /// <summary>
    /// Reads the Query Store option columns from sys.database_query_store_options with no filter
    /// and no ORDER BY, so row order is whatever the server returns.
    /// </summary>
    public const string GetQueryStore2016 = "SELECT\r\n  desired_state_desc,\r\n  flush_interval_seconds,\r\n  interval_length_minutes,\r\n  max_storage_size_mb,\r\n  stale_query_threshold_days,\r\n  max_plans_per_query,\r\n  query_capture_mode_desc,\r\n  size_based_cleanup_mode_desc\r\nFROM sys.database_query_store_options";

    /// <summary>
    /// Uses the column names of the on-premises database queries, but several of them are constants
    /// here. The owner and retention columns are NULL; encryption, change tracking and broker
    /// priority are 0; the six state flags are CAST(0 AS bit). MaxSize and Edition come from
    /// DATABASEPROPERTYEX and appear only in this query. There is no has_Database block, so every
    /// row of sys.databases is returned, ordered by name.
    /// </summary>
    public const string DatabasesAzure = "SELECT\r\n  db.name,\r\n  db.database_id,\r\n  db.create_date,\r\n  compatibility_level,\r\n  null as principal_id,\r\n  null AS principal_name,\r\n  is_auto_create_stats_on,\r\n  is_auto_update_stats_on,\r\n  is_auto_update_stats_async_on,\r\n  is_ansi_null_default_on,\r\n  is_ansi_nulls_on,\r\n  is_ansi_padding_on,\r\n  is_ansi_warnings_on,\r\n  is_date_correlation_on,\r\n  is_parameterization_forced,\r\n  is_recursive_triggers_on,\r\n  page_verify_option_desc AS page_verify,\r\n  user_access_desc,\r\n  CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END AS collation_name,\r\n  0 as is_encrypted,\r\n  0 AS is_change_tracking_on,\r\n  0 as is_auto_cleanup_on,\r\n  null as retention_period,\r\n  null as retention_period_units_desc,\r\n  is_trustworthy_on,\r\n  is_db_chaining_on,\r\n  snapshot_isolation_state,\r\n  is_read_committed_snapshot_on,\r\n  is_fulltext_enabled,\r\n  is_broker_enabled,\r\n  0 as is_honor_broker_priority_on,\r\n  recovery_model_desc AS recovery,\r\n  is_auto_shrink_on,\r\n  is_cursor_close_on_commit_on,\r\n  is_local_cursor_default AS is_cursor_default_local,\r\n  is_arithabort_on,\r\n  is_concat_null_yields_null_on,\r\n  is_numeric_roundabort_on,\r\n  is_quoted_identifier_on,\r\n  is_auto_close_on,\r\n  service_broker_guid,\r\n  isnull(source_database_id, 0) as source_database_id,\r\n  DATABASEPROPERTYEX ( db.name , 'MaxSizeInBytes' ) as MaxSize,\r\n  DATABASEPROPERTYEX ( db.name , 'Edition' ) as Edition,\r\n  db.containment,\r\n  db.default_fulltext_language_name,\r\n  db.default_language_name,\r\n  db.is_nested_triggers_on,\r\n  db.is_transform_noise_words_on,\r\n  db.two_digit_year_cutoff,\r\n  CAST(0 AS bit) AS is_offline,\r\n  CAST(0 AS bit) AS is_restoring,\r\n  CAST(0 AS bit) AS is_recovering,\r\n  CAST(0 AS bit) AS is_recovery_pending,\r\n  CAST(0 AS bit) AS is_suspect,\r\n  CAST(0 AS bit) AS is_emergency,\r\n  db.is_in_standby,\r\n  db.is_read_only\r\nFROM sys.databases AS db WITH(NOLOCK)\r\nORDER BY db.name";

    /// <summary>
    /// Lists user-defined alias types. t is each type with is_user_defined = 1, and b is the type
    /// whose user_type_id equals t.system_type_id, which supplies the base type name. type_length
    /// halves max_length for nchar and nvarchar unless it is -1, so an alias of nvarchar(20) with
    /// max_length 40 reports 20. Bound rule and default names come from LEFT JOINs and are NULL
    /// when nothing is bound. The is_user_defined column returned is the base type's, not the alias
    /// type's.
    /// </summary>
    public const string DataType = "SELECT\r\n  t.name AS name,\r\n  s.name AS type_schema_name,\r\n  b.name AS type_name,\r\n  defaults.name as default_name,\r\n  SCHEMA_NAME(defaults.schema_id) as default_schema,\r\n  r.name as rule_name,\r\n  SCHEMA_NAME(r.schema_id) as rule_schema,\r\n  t.precision as type_precision,\r\n  t.scale as type_scale,\r\n  CAST(CASE WHEN TYPE_NAME(t.system_type_id) IN ('nchar', 'nvarchar') AND t.max_length <> -1 THEN t.max_length/2 ELSE t.max_length END AS int) AS type_length,\r\n  t.is_nullable,\r\n  b.is_user_defined\r\nFROM\r\n  sys.types t WITH(NOLOCK)\r\nINNER JOIN\r\n  sys.types b WITH(NOLOCK)\r\n  ON t.system_type_id = b.user_type_id\r\nINNER JOIN\r\n  sys.schemas s WITH(NOLOCK)\r\n  ON t.schema_id = s.schema_id\r\nLEFT JOIN sys.objects AS r WITH(NOLOCK)\r\n    ON r.object_id = t.rule_object_id\r\nLEFT JOIN sys.objects AS defaults WITH(NOLOCK)\r\n    ON t.default_object_id = defaults.object_id\r\nWHERE\r\n  t.is_user_defined = 1\r\nORDER BY\r\n  type_schema_name,\r\n  name";

    /// <summary>
    /// Lists user-defined CLR types from sys.assembly_types with their class name, assembly and
    /// schema. The INNER JOINs drop any type whose schema or assembly row is missing, while the
    /// owner is LEFT JOINed and can be NULL. Rows are sorted by schema, then type name.
    /// </summary>
    public const string ClrDataType = "SELECT\r\n  at.name AS name,\r\n  at.user_type_id,\r\n  s.name AS schema_name,\r\n  at.assembly_class AS class,\r\n  a.name AS assembly,\r\n  p.name AS principal_name,\r\n  at.is_user_defined\r\nFROM\r\n  sys.assembly_types at WITH(NOLOCK)\r\nINNER JOIN\r\n  sys.schemas s WITH(NOLOCK)\r\n  ON at.schema_id = s.schema_id\r\nINNER JOIN\r\n  sys.assemblies AS a WITH(NOLOCK)\r\n  ON at.assembly_id = a.assembly_id\r\nLEFT JOIN\r\n  sys.database_principals p WITH(NOLOCK)\r\n  ON p.principal_id = at.principal_id\r\nWHERE\r\n  at.is_user_defined = 1\r\nORDER BY\r\n  schema_name,\r\n  name";

    /// <summary>
    /// Reads standalone defaults from sysobjects, requiring both type 'D' and an IsDefault property
    /// of 1, with the defining text from syscomments. The syscomments join is one-to-many, so a
    /// definition stored in several syscomments rows gives several rows for the same default, and
    /// one with no text row gives NULL.
    /// </summary>
    public const string Defaults2000 = "SELECT\r\n  schemas.name AS default_schema,\r\n  defaults.name AS default_name,\r\n  dfn.text AS bound_object_expression\r\nFROM dbo.sysobjects AS defaults WITH(NOLOCK)\r\nINNER JOIN dbo.sysusers AS schemas WITH(NOLOCK) ON defaults.uid = schemas.uid\r\nLEFT JOIN dbo.syscomments AS dfn WITH(NOLOCK) ON defaults.id = dfn.id\r\nWHERE\r\n  RTRIM(defaults.type) = 'D' AND OBJECTPROPERTY(defaults.id, 'IsDefault') = 1\r\nORDER BY schemas.name, defaults.name";

    /// <summary>
    /// Lists objects of type 'D' with their definition from sys.sql_modules. The INNER JOIN keeps
    /// only objects that have a module row, and rows are ordered by schema, then default name.
    /// </summary>
    public const string Defaults2005 = "SELECT\r\n  schemas.name AS default_schema,\r\n  defaults.name AS default_name,\r\n  dfn.definition AS bound_object_expression\r\nFROM sys.objects AS defaults WITH(NOLOCK)\r\nINNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON defaults.schema_id = schemas.schema_id\r\nINNER JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON defaults.object_id = dfn.object_id\r\nWHERE\r\n  RTRIM(defaults.type) = 'D'\r\nORDER BY schemas.name, defaults.name";

    /// <summary>
    /// Same as Defaults2005, plus is_system outside Azure: it is 1 when the default appears in
    /// sys.filetable_system_defined_objects under the same parent_object_id, and 0 otherwise. On
    /// Azure both the column and its join are removed rather than replaced by NULL, so the result
    /// there has one column fewer.
    /// </summary>
    public const string Defaults2012 = "SELECT\r\n  schemas.name AS default_schema,\r\n  defaults.name AS default_name,\r\n#if(!is_azure)#\r\n  CAST(CASE WHEN fsdo.object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system,\r\n#endif#\r\n  dfn.definition AS bound_object_expression\r\nFROM sys.objects AS defaults WITH(NOLOCK)\r\n#if(!is_azure)#\r\nLEFT JOIN sys.filetable_system_defined_objects as fsdo\r\n  ON defaults.parent_object_id = fsdo.parent_object_id AND defaults.object_id = fsdo.object_id\r\n#endif#\r\nINNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON defaults.schema_id = schemas.schema_id\r\nINNER JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON defaults.object_id = dfn.object_id\r\nWHERE\r\n  RTRIM(defaults.type) = 'D'\r\nORDER BY schemas.name, defaults.name";

    /// <summary>
    /// Returns the default constraints of objects whose type is in {0}, with the constraint's
    /// column from a LEFT JOIN on parent_column_id, so a missing column gives a NULL column_name.
    /// is_system follows the same is_2012 and not is_azure rule as CheckConstraints and falls back
    /// to NULL, and is_backup switches the type test to RTRIM(o.type) in the same way. Rows are
    /// ordered by schema, parent name and constraint name.
    /// </summary>
    public const string DefaultConstraints = "SELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , c.name\r\n  , c.is_system_named\r\n  , c.definition AS default_definition\r\n  , col.name AS column_name\r\n#if(is_2012&&!is_azure)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.default_constraints c WITH (NOLOCK)\r\n  JOIN sys.schemas s WITH (NOLOCK) ON c.schema_id = s.schema_id\r\n  JOIN sys.objects o WITH (NOLOCK) ON c.parent_object_id = o.object_id\r\n  LEFT JOIN sys.columns col WITH (NOLOCK) ON col.object_id = c.parent_object_id AND col.column_id = c.parent_column_id\r\n#if(is_2012&&!is_azure)#\r\n  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id\r\n#endif#\r\nWHERE\r\n#if(is_backup)#\r\n  RTRIM(o.type) IN ({0})\r\n#else#\r\n  o.type IN ({0})\r\n#endif#\r\nORDER BY\r\n  s.name, parent_name, c.name";

    /// <summary>
    /// Lists database event notifications with their target service and broker instance. parent_id
    /// is LEFT JOINed to sys.service_queues and then to sys.schemas, so queue_name and schema_name
    /// are NULL for a notification whose parent is not a queue. Fan_in is 1 when creator_sid is set
    /// and 0 otherwise. Rows are sorted by object_id under the alias obj_id, the same key
    /// DatabaseEventNotificationEvents sorts by.
    /// </summary>
    public const string DatabaseEventNotification = "SELECT \r\n  s.name as schema_name,\r\n  en.object_id as obj_id,\r\n  q.name as queue_name,\r\n  en.name,\r\n  en.parent_id,\r\n  en.parent_class,\r\n  en.service_name,\r\n  en.broker_instance,\r\n  CASE WHEN en.creator_sid IS NULL THEN CAST(0 AS bit) ELSE CAST(1 AS bit) END AS Fan_in\r\nFROM sys.event_notifications AS en WITH(NOLOCK)\r\nLEFT JOIN sys.service_queues q ON q.object_id = en.parent_id\r\nLEFT JOIN sys.schemas s ON q.schema_id = s.schema_id\r\nORDER BY obj_id";

    /// <summary>
    /// Server-scope version of DatabaseEventNotification over sys.server_event_notifications. It
    /// has no queue lookup, so queue_name is a constant NULL and there is no schema_name column.
    /// Fan_in uses the same creator_sid test.
    /// </summary>
    public const string ServerEventNotification = "SELECT\r\n  en.object_id as obj_id,\r\n  NULL as queue_name, \r\n  en.name,\r\n  en.parent_id,\r\n  en.parent_class,\r\n  en.service_name,\r\n  en.broker_instance,\r\n  CASE WHEN en.creator_sid IS NULL THEN CAST(0 AS bit) ELSE CAST(1 AS bit) END AS Fan_in\r\nFROM sys.server_event_notifications AS en WITH(NOLOCK)\r\nORDER BY obj_id";

    /// <summary>
    /// Starts from sys.events, keeps only events with is_trigger_event = 0, and LEFT JOINs the
    /// notification by object_id, so an event whose notification is missing keeps a NULL name and
    /// obj_id. Rows are ordered by obj_id, the key DatabaseEventNotification also uses. NULL obj_id
    /// values sort first in ascending order.
    /// </summary>
    public const string DatabaseEventNotificationEvents = "SELECT\r\n  e.object_id,\r\n  en.name,\r\n  en.object_id as obj_id,\r\n  e.type_desc\r\nFROM sys.events AS e WITH(NOLOCK)\r\nLEFT JOIN sys.event_notifications AS en WITH(NOLOCK)\r\n  ON en.object_id = e.object_id\r\nWHERE e.is_trigger_event = 0\r\nORDER BY obj_id";

    /// <summary>
    /// Server-scope counterpart of DatabaseEventNotificationEvents. The WHERE test en.object_id IS
    /// NOT NULL turns the LEFT JOIN into an inner match, so only server events that belong to an
    /// existing notification are returned. Unlike the database version it has no is_trigger_event
    /// filter.
    /// </summary>
    public const string ServerEventNotificationEvents = "SELECT \r\n  e.object_id,\r\n  en.name,\r\n  en.object_id as obj_id,\r\n  e.type_desc\r\nFROM sys.server_events e \r\nLEFT JOIN sys.server_event_notifications en\r\n  ON e.object_id = en.object_id\r\nWHERE en.object_id IS NOT NULL\r\nORDER BY obj_id";

    /// <summary>
    /// Reads extended properties of class 0 with no join, ordered by property name. Each
    /// sql_variant value is returned as it is, along with its BaseType, Precision, Scale, Collation
    /// and MaxLength from SQL_VARIANT_PROPERTY, so the value's declared type can be rebuilt. The
    /// same five metadata columns recur in every extended property query below.
    /// </summary>
    public const string ExtendedPropertiesForDatabase2005 = "SELECT\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nWHERE\r\n  p.class = 0\r\nORDER BY\r\n  p.name";

    /// <summary>
    /// Reads class 1, minor_id 0 properties whose major_id is a trigger with parent_class 0,
    /// skipping the property named microsoft_database_tools_support. The INNER JOIN to sys.triggers
    /// drops properties whose major_id is not a trigger. Rows are ordered by trigger name, then
    /// property name.
    /// </summary>
    public const string ExtendedPropertiesForDatabaseTrigger2005 = "SELECT\r\n  t.name AS object_name,\r\n  t.type,\r\n  p.class,\r\n  p.name,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.triggers AS t WITH(NOLOCK) ON p.major_id = t.object_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  t.parent_class = 0 AND\r\n  p.name <> 'microsoft_database_tools_support'\r\nORDER BY\r\n  object_name,\r\n  p.name";

    /// <summary>
    /// Reads class 3 properties and turns major_id into a name with SCHEMA_NAME, without any join.
    /// If SCHEMA_NAME finds no schema for an id, schema_name is NULL and that row sorts first. Rows
    /// are ordered by schema name, then property name.
    /// </summary>
    public const string ExtendedPropertiesForSchema2005 = "SELECT\r\n  SCHEMA_NAME(p.major_id) as schema_name,\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nWHERE\r\n  p.class = 3\r\nORDER BY\r\n  schema_name,\r\n  p.name";

    /// <summary>
    /// Reads class 1 properties with minor_id 0 on objects whose RTRIM-ed type is in {0}.
    /// Properties with minor_id above 0 are returned by ExtendedPropertiesForColumn2005 instead.
    /// Here the type test always uses RTRIM, with no is_backup switch. Properties named
    /// microsoft_database_tools_support are skipped, and rows sort by schema, object and property
    /// name.
    /// </summary>
    public const string ExtendedPropertiesForObject2005 = "SELECT\r\n  SCHEMA_NAME(o.schema_id) AS schema_name,\r\n  o.name AS object_name,\r\n  o.type,\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  RTRIM(o.type) IN ({0}) AND\r\n  p.name <> 'microsoft_database_tools_support'\r\nORDER BY\r\n  schema_name,\r\n  object_name,\r\n  p.name";

    /// <summary>
    /// Like ExtendedPropertiesForObject2005, but adds the parent object's name and type through an
    /// INNER JOIN on parent_object_id. Only objects whose parent_object_id matches an object row
    /// are returned, so types in {0} that have no parent produce no rows.
    /// </summary>
    public const string ExtendedPropertiesForConstraint2005 = "SELECT\r\n  SCHEMA_NAME(o.schema_id) AS schema_name,\r\n  o.name AS object_name,\r\n  o.type,\r\n  po.name AS parent_name,\r\n  po.type AS parent_type,\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id\r\nJOIN sys.objects AS po WITH(NOLOCK) ON po.object_id = o.parent_object_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  RTRIM(o.type) IN ({0}) AND\r\n  p.name <> 'microsoft_database_tools_support'\r\nORDER BY\r\n  schema_name,\r\n  object_name,\r\n  p.name";

    /// <summary>
    /// Reads class 1 properties with minor_id above 0 and matches minor_id to a column_id of the
    /// same object, so each row names the column the property is on. The sort runs by schema,
    /// object, then minor_id, so columns come out in column_id order rather than by name, with
    /// properties by name within each column. No microsoft_database_tools_support filter is applied
    /// here.
    /// </summary>
    public const string ExtendedPropertiesForColumn2005 = "SELECT\r\n  SCHEMA_NAME(o.schema_id) AS schema_name,\r\n  p.class,\r\n  o.name AS object_name,\r\n  c.name AS column_name,\r\n  o.type,\r\n  p.name,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id\r\nJOIN sys.columns AS c WITH(NOLOCK) ON o.object_id = c.object_id AND p.minor_id = c.column_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id > 0 AND\r\n  RTRIM(o.type) IN ({0}) \r\nORDER BY\r\n  schema_name,\r\n  object_name,\r\n  p.minor_id,\r\n  p.name";

    /// <summary>
    /// Reads class 8 properties with minor_id above 0: major_id is matched to
    /// sys.table_types.user_type_id, and minor_id to a column of the object named by that type's
    /// type_table_object_id. Within each table type, columns come back in column_id order, as in
    /// ExtendedPropertiesForColumn2005.
    /// </summary>
    public const string ExtendedPropertiesForTypeColumn2008 = "SELECT\r\n  SCHEMA_NAME(o.schema_id) AS schema_name,\r\n  o.name AS object_name,\r\n  c.name AS column_name,\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.table_types AS o WITH(NOLOCK) ON p.major_id = o.user_type_id\r\nJOIN sys.columns AS c WITH(NOLOCK) ON o.type_table_object_id = c.object_id AND p.minor_id = c.column_id\r\nWHERE p.class = 8 AND p.minor_id > 0 \r\nORDER BY\r\n  schema_name,\r\n  o.name,\r\n  p.minor_id,\r\n  p.name";

    /// <summary>
    /// Reads class 7 properties whose major_id is an object and whose minor_id is an index_id on
    /// it, so each row names the index the property belongs to; minor_id above 0 leaves out index
    /// id 0. Unlike the object and column queries there is no {0} type filter, so indexes on any
    /// object type are included.
    /// </summary>
    public const string ExtendedPropertiesForIndex2005 = "SELECT\r\n  SCHEMA_NAME(o.schema_id) AS schema_name,\r\n  o.name AS object_name,\r\n  i.name AS index_name,\r\n  o.type,\r\n  p.name, \r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id\r\nJOIN sys.indexes AS i WITH(NOLOCK) ON p.major_id = i.object_id AND p.minor_id = i.index_id\r\nWHERE p.class = 7 AND p.minor_id > 0\r\nORDER BY\r\n  schema_name,\r\n  object_name,\r\n  index_name,\r\n  p.name";

    /// <summary>
    /// Reads class 2 properties with minor_id matched to a parameter_id of the object in major_id.
    /// Rows sort by schema, object, then parameter_id, so parameters come in position order. No
    /// type filter is applied.
    /// </summary>
    public const string ExtendedPropertiesForParameter2005 = "SELECT\r\n  SCHEMA_NAME(o.schema_id) AS schema_name,\r\n  o.name AS object_name,\r\n  pm.name AS parameter_name,\r\n  p.class,\r\n  o.type,\r\n  p.name,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id\r\nJOIN sys.parameters AS pm WITH(NOLOCK) ON p.major_id = pm.object_id AND p.minor_id = pm.parameter_id\r\nWHERE p.class = 2 AND p.minor_id > 0 \r\nORDER BY\r\n  schema_name,\r\n  object_name,\r\n  pm.parameter_id,\r\n  p.name";

    /// <summary>
    /// Reads class 4 properties and matches major_id to a database principal, returning the
    /// principal's name and type. Properties whose principal is missing are dropped by the INNER
    /// JOIN. Rows are sorted by principal name, then property name.
    /// </summary>
    public const string ExtendedPropertiesForPrincipal2005 = "SELECT\r\n  dp.name AS principal_name,\r\n  dp.type,\r\n  p.class,\r\n  p.name,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.database_principals AS dp WITH(NOLOCK) ON p.major_id = dp.principal_id\r\nWHERE p.class = 4 \r\nORDER BY\r\n  dp.name,\r\n  p.name";

    /// <summary>
    /// Reads class 21 properties whose major_id matches a partition function's function_id,
    /// returning the function name with each property. Properties with no matching function are
    /// dropped by the INNER JOIN. Rows are sorted by function name, then property name.
    /// </summary>
    public const string ExtendedPropertiesForPartititonFunction = "SELECT\r\n  pf.name AS function_name,\r\n  p.name,\r\n  p.class,\r\n  p.value as property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.partition_functions AS pf WITH(NOLOCK) ON p.major_id = pf.function_id\r\nWHERE\r\n  p.class = 21 \r\nORDER BY\r\n  pf.name,\r\n  p.name";

    /// <summary>
    /// Reads class 20 properties matched to sys.partition_schemes on data_space_id, which is the id
    /// a partition scheme carries. Properties with no matching scheme are dropped, and rows sort by
    /// scheme name, then property name.
    /// </summary>
    public const string ExtendedPropertiesForPartitionScheme2005 = "SELECT\r\n  ps.name AS scheme_name,\r\n  p.name,\r\n  p.class,\r\n  p.value as property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.partition_schemes AS ps WITH(NOLOCK) ON p.major_id = ps.data_space_id\r\nWHERE\r\n  p.class = 20\r\nORDER BY\r\n  ps.name,\r\n  p.name";

    /// <summary>
    /// Reads class 10 properties matched to sys.xml_schema_collections on xml_collection_id.
    /// schema_name comes from the collection's schema_id, and rows sort by schema, collection name
    /// and property name.
    /// </summary>
    public const string ExtendedPropertiesForXmlSchemaCollection2005 = "SELECT\r\n  SCHEMA_NAME(t.schema_id) AS schema_name,\r\n  t.name AS object_name,\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.xml_schema_collections AS t WITH(NOLOCK) ON p.major_id = t.xml_collection_id\r\nWHERE\r\n  p.class = 10\r\nORDER BY\r\n  schema_name,\r\n  t.name,\r\n  p.name";

    /// <summary>
    /// Reads class 15, minor_id 0 properties on message types. Like several queries after it, this
    /// one also returns string_value, which is the value cast to nvarchar(42) when its base type is
    /// numeric or decimal and NULL otherwise. It also returns dbcollation, which is the current
    /// database collation when the value has a collation and NULL when it has none. The message
    /// type is LEFT JOINed, so a property with no matching type keeps a NULL parent and object_id,
    /// and such rows sort first.
    /// </summary>
    public const string ExtendedProperiesForMessageType = "SELECT\r\n  p.class,\r\n  p.name,\r\n  mt.name as parent,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  mt.message_type_id as object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.service_message_types AS mt WITH(NOLOCK)\r\n  ON p.major_id = mt.message_type_id\r\nWHERE\r\n  p.class = 15 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  object_id,\r\n  p.name";

    /// <summary>
    /// Reads class 25 properties on certificates, matched on certificate_id through a LEFT JOIN, so
    /// a property with no certificate keeps a NULL parent. It returns dbcollation but no
    /// string_value column. Rows are sorted by property name only, so properties of different
    /// certificates are interleaved and parent tells them apart.
    /// </summary>
    public const string ExtendedPropertiesForCertificate = "\r\nSELECT\r\n  p.class,\r\n  p.name,\r\n  p.value as property_value,\r\n  o.name as parent,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.certificates AS o WITH(NOLOCK)\r\n  ON p.major_id = o.certificate_id\r\nWHERE\r\n  p.class = 25 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  p.name";

    /// <summary>
    /// Reads class 16 properties on service contracts, with string_value and dbcollation computed
    /// as in ExtendedProperiesForMessageType. The contract id is exposed as object_id and is the
    /// first sort key, so all properties of one contract are adjacent, with NULL ids first.
    /// </summary>
    public const string ExtendedPropertiesForContract = "\r\nSELECT\r\n  p.class,\r\n  p.name,\r\n  sc.name as parent,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  sc.service_contract_id as object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN sys.service_contracts AS sc WITH(NOLOCK)\r\n  ON p.major_id = sc.service_contract_id\r\nWHERE\r\n  p.class = 16 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  sc.service_contract_id,\r\n  p.name";

    /// <summary>
    /// Reads class 1 properties and keeps only those whose major_id is a service queue. The LEFT
    /// JOIN to sys.service_queues is followed by an INNER JOIN to sys.schemas on q.schema_id and a
    /// WHERE object_id IS NOT NULL, and both of these discard rows that have no queue. schema_name
    /// and parent identify the queue, and rows sort by queue object_id, then property name.
    /// </summary>
    public const string ExtendedProperiesForQueue = "SELECT\r\n  p.class,\r\n  p.name,\r\n  s.name as schema_name,\r\n  q.name as parent,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  q.object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN sys.service_queues AS q WITH(NOLOCK)\r\n  ON p.major_id = q.object_id\r\nINNER JOIN sys.schemas AS s\r\n  ON s.schema_id = q.schema_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  object_id IS NOT NULL\r\nORDER BY\r\n  q.object_id,\r\n  p.name";

    /// <summary>
    /// Reads class 17 properties on services, matched on service_id and sorted by it, with the same
    /// string_value and dbcollation columns as the other Service Broker property queries.
    /// </summary>
    public const string ExtendedPropertiesForService = "SELECT\r\n  p.class,\r\n  p.name,\r\n  s.name as parent,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  s.service_id as object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN sys.services AS s WITH(NOLOCK)\r\n  ON p.major_id = s.service_id\r\nWHERE\r\n  p.class = 17 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  s.service_id,\r\n  p.name";

    /// <summary>
    /// Reads class 19 properties on routes, matched on route_id through a LEFT JOIN and sorted by
    /// route id, then property name. The column set is the same as the service and contract
    /// property queries.
    /// </summary>
    public const string ExtendedPropertiesForRoute = "SELECT\r\n  p.class,\r\n  p.name,\r\n  r.name as parent,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  r.route_id as object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN sys.routes AS r WITH(NOLOCK)\r\n  ON p.major_id = r.route_id\r\nWHERE\r\n  p.class = 19 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  r.route_id,\r\n  p.name";

    /// <summary>
    /// Reads class 18 properties on remote service bindings, with the binding id exposed as
    /// object_id. Properties with no matching binding keep a NULL parent and object_id, and those
    /// rows sort first.
    /// </summary>
    public const string ExtendedPropertiesForRemoteServiceBinding = "SELECT\r\n  p.class,\r\n  p.name,\r\n  rsb.name as parent,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  rsb.remote_service_binding_id as object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.remote_service_bindings AS rsb WITH(NOLOCK)\r\n  ON p.major_id = rsb.remote_service_binding_id\r\nWHERE\r\n  p.class = 18 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  object_id,\r\n  p.name";

    /// <summary>
    /// Reads class 1 properties whose major_id is an event notification. The test en.object_id &gt;
    /// 0 in the WHERE clause rejects the NULLs a failed LEFT JOIN leaves, so only notification
    /// properties remain. The notification's parent_id is LEFT JOINed to a queue for schema_name
    /// and queue_name, which stay NULL when the parent is not a queue. Rows are grouped by
    /// parent_id, then notification name, then property name.
    /// </summary>
    public const string ExtendedPropertiesForEventNotifications = "SELECT\r\n  en.parent_id,\r\n  p.class,\r\n  en.name as parent,\r\n  SCHEMA_NAME(q.schema_id) as schema_name,\r\n  q.name as queue_name,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  en.object_id,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.event_notifications AS en WITH(NOLOCK)\r\n  ON p.major_id = en.object_id\r\nLEFT JOIN\r\n  sys.service_queues AS q WITH(NOLOCK)\r\n  ON en.parent_id = q.object_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id = 0 AND\r\n  en.object_id > 0\r\nORDER BY\r\n  en.parent_id,\r\n  en.name,\r\n  p.name";

    /// <summary>
    /// Starts from objects of type 'D' and drops any whose object_id appears in
    /// sys.default_constraints, leaving standalone defaults; each class 1 property on them is
    /// returned with string_value and dbcollation. These CASE expressions have no ELSE, which gives
    /// the same NULLs as the explicit ELSE NULL elsewhere: a non-numeric value has a NULL
    /// string_value, and a value without a collation has a NULL dbcollation. Rows are ordered by
    /// schema name and default name.
    /// </summary>
    public const string ExtendedPropertiesForDefaults2005 = "SELECT\r\n  d.object_id,\r\n  p.class,\r\n  p.name,\r\n  p.value AS property_value,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'BaseType') IN ('numeric', 'decimal') THEN CAST(p.value AS NVARCHAR(42)) END AS string_value,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NOT NULL THEN DATABASEPROPERTYEX(DB_NAME(), 'Collation') END AS dbcollation\r\nFROM sys.objects AS d WITH(NOLOCK)\r\nJOIN sys.extended_properties AS p WITH(NOLOCK) ON p.major_id = d.object_id\r\nWHERE\r\n  RTRIM(d.type) = 'D' \r\n  AND p.class = 1\r\n  AND d.object_id NOT IN (SELECT dc.object_id FROM sys.default_constraints AS dc)  \r\nORDER BY\r\n  SCHEMA_NAME(d.schema_id), \r\n  d.name";

    /// <summary>
    /// Reads class 26 properties on asymmetric keys, matched on asymmetric_key_id by a LEFT JOIN.
    /// Rows are sorted by property name only, so properties of different keys can interleave, and
    /// the parent column tells them apart.
    /// </summary>
    public const string ExtendedPropertiesForAssymmetricKeys = "SELECT\r\n  p.class,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  o.name as parent,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.asymmetric_keys AS o WITH(NOLOCK)\r\n  ON p.major_id = o.asymmetric_key_id\r\nWHERE\r\n  p.class = 26 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  p.name";

    /// <summary>
    /// Reads class 24 properties on symmetric keys, matched on symmetric_key_id. It has the same
    /// columns and name-only ordering as the asymmetric key query, so parent identifies which key
    /// each row belongs to.
    /// </summary>
    public const string ExtendedPropertiesForSymmetricKeys = "SELECT\r\n  p.class,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  o.name as parent,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.symmetric_keys AS o WITH(NOLOCK)\r\n  ON p.major_id = o.symmetric_key_id\r\nWHERE\r\n  p.class = 24 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  p.name";

    /// <summary>
    /// Reads class 5 properties on assemblies, matched on assembly_id through a LEFT JOIN. parent
    /// is the assembly name, and rows sort by property name alone.
    /// </summary>
    public const string ExtendedPropertiesForAssembly = "SELECT\r\n  p.class,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  o.name as parent,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.assemblies AS o WITH(NOLOCK)\r\n  ON p.major_id = o.assembly_id\r\nWHERE\r\n  p.class = 5 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  p.name";

    /// <summary>
    /// Lists every filegroup of the current database with its type and default flag. There is no
    /// WHERE or ORDER BY clause, so row order is whatever the server returns.
    /// </summary>
    public const string FileGroup = "SELECT\r\n  name, type, is_default\r\nFROM\r\n  sys.filegroups";

    /// <summary>
    /// Builds the FileGroup columns from sysfilegroups. type is the constant 'FG' for every row,
    /// and is_default is the 0x10 bit of status cast to bit, so status 0x18 gives 1 and 0x08 gives
    /// 0.
    /// </summary>
    public const string Filegroups2000 = "SELECT\r\n  groupname AS name,\r\n  'FG' AS type,\r\n   CAST(status & 0x10 as BIT) is_default\r\nFROM\r\n  sysfilegroups";

    /// <summary>
    /// Lists the current database's files with their filegroup, found through a LEFT JOIN on
    /// data_space_id. A file whose data_space_id matches no filegroup gets a NULL filegroup_name
    /// and, through COALESCE, is_primary 0. is_primary is the filegroup's is_default flag. size,
    /// max_size and growth are passed through unchanged, and rows sort by file_id.
    /// </summary>
    public const string File = "SELECT\r\n  db_name() AS database_name,\r\n  COALESCE(f.is_default, 0) AS is_primary,\r\n  f.name AS filegroup_name,\r\n  df.file_id as file_id,\r\n  df.name,\r\n  df.physical_name,\r\n  df.type,\r\n  df.size size,\r\n  df.max_size as max_size,\r\n  df.growth as growth,\r\n  df.is_percent_growth\r\nFROM\r\n  sys.database_files df\r\nLEFT\r\n  JOIN sys.filegroups f ON df.data_space_id = f.data_space_id\r\nORDER BY\r\n  file_id";

    /// <summary>
    /// Builds the File columns from sysfiles and sysfilegroups. is_primary is the filegroup's 0x10
    /// status bit, and is_percent_growth is the 0x100000 bit. type is status &amp; 0x40 cast to
    /// int, so it is 0 or 64, not 0 or 1. The INNER JOIN on groupid drops files whose groupid has
    /// no filegroup row, and rows are ordered by file name, not by file_id.
    /// </summary>
    public const string Files2000 = "SELECT \r\n  DB_NAME() AS database_name,\r\n  COALESCE(CAST(fg.status & 0x10 as BIT), 0) AS is_primary,\r\n  fg.groupname filegroup_name,\r\n  df.file_id as file_id,\r\n  df.name,\r\n  df.filename physical_name,\r\n  CAST(df.status & 0x40 as INT) type,\r\n  df.size,\r\n  df.maxsize max_size,\r\n  df.growth,\r\n  CAST(df.status & 0x100000 as BIT) is_percent_growth\r\nFROM dbo.sysfiles df\r\n  JOIN dbo.sysfilegroups fg\r\n    ON df.groupid = fg.groupid\r\nORDER BY df.name";

    /// <summary>
    /// Returns each foreign key with its parent table and referenced table. The referenced
    /// constraint name comes from sys.indexes through key_index_id; the join is a LEFT JOIN, so the
    /// name is NULL when no index row matches. Referential actions come back as description text.
    /// is_system is added only under is_2012 and not is_azure, and unlike CheckConstraints there is
    /// no NULL fallback otherwise, so the column set differs between builds. No type filter is
    /// applied.
    /// </summary>
    public const string ForeignKeys = "SELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , fk.name\r\n  , fk.is_system_named\r\n  , fk.is_not_for_replication\r\n  , fk.is_disabled\r\n  , fk.is_not_trusted\r\n  , rs.name AS referenced_schema\r\n  , rt.name AS referenced_table\r\n  , rc.name AS referenced_constraint\r\n  , fk.delete_referential_action_desc\r\n  , fk.update_referential_action_desc\r\n#if(is_2012&&!is_azure)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#endif#\r\nFROM sys.foreign_keys fk WITH (NOLOCK)\r\n  JOIN sys.objects o WITH (NOLOCK) ON o.object_id = fk.parent_object_id\r\n  JOIN sys.schemas s WITH (NOLOCK) ON o.schema_id = s.schema_id\r\n  JOIN sys.objects rt WITH (NOLOCK) ON rt.object_id = fk.referenced_object_id\r\n  JOIN sys.schemas rs WITH (NOLOCK) ON rt.schema_id = rs.schema_id\r\n  LEFT JOIN sys.indexes rc WITH (NOLOCK) ON rc.object_id = fk.referenced_object_id AND rc.index_id = fk.key_index_id\r\n#if(is_2012&&!is_azure)#\r\n  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = fk.parent_object_id AND fsd.object_id = fk.object_id\r\n#endif#\r\nORDER BY s.name, parent_name, fk.name";

    /// <summary>
    /// Returns one row per column pair of each foreign key on non-shipped user tables, naming the
    /// local column and the referenced column. Sorting by constraint_column_id keeps each key's
    /// pairs in constraint order. is_backup chooses between RTRIM(o.type) = 'U' and a direct
    /// comparison.
    /// </summary>
    public const string ForeignKeyColumns = "SELECT\r\n    s.name AS schema_name\r\n  , o.name AS table_name\r\n  , fk.name AS foreign_key\r\n  , c.name AS column_name\r\n  , rc.name AS referenced_column_name\r\nFROM sys.foreign_key_columns fkc WITH(NOLOCK)\r\n  JOIN sys.foreign_keys fk WITH (NOLOCK) ON fk.object_id = fkc.constraint_object_id\r\n  JOIN sys.columns c WITH(NOLOCK) ON c.object_id = fkc.parent_object_id AND c.column_id = fkc.parent_column_id\r\n  JOIN sys.columns rc WITH(NOLOCK) ON rc.object_id = fkc.referenced_object_id AND rc.column_id = fkc.referenced_column_id\r\n  JOIN sys.objects o WITH(NOLOCK) ON c.object_id = o.object_id\r\n  JOIN sys.schemas s WITH(NOLOCK) ON s.schema_id = o.schema_id\r\nWHERE\r\n#if(is_backup)#\r\n  RTRIM(o.type) = 'U'\r\n#else#\r\n  o.type = 'U'\r\n#endif#\r\n  AND o.is_ms_shipped != 1\r\nORDER BY\r\n  schema_name, table_name, foreign_key, fkc.constraint_column_id";

    /// <summary>
    /// Lists full-text stoplists with their owner. The owner join is INNER, so a stoplist whose
    /// principal row is missing is left out. Rows are sorted by stoplist name, which is also the
    /// first sort key of FulltextStopwords.
    /// </summary>
    public const string FulltextStoplist = "SELECT\r\n  sl.name,\r\n  principals.name AS owner\r\nFROM sys.fulltext_stoplists AS sl WITH (NOLOCK)\r\nINNER JOIN sys.database_principals AS principals WITH (NOLOCK) ON principals.principal_id = sl.principal_id\r\nORDER BY sl.name";

    /// <summary>
    /// Returns every stopword with its stoplist name and language id. Sorting by list name,
    /// language, then word keeps each list's words grouped by language.
    /// </summary>
    public const string FulltextStopwords = "SELECT\r\n  sl.name,\r\n  sw.stopword,\r\n  sw.language_id as lang\r\nFROM sys.fulltext_stopwords AS sw WITH (NOLOCK)\r\nINNER JOIN sys.fulltext_stoplists AS sl WITH (NOLOCK) ON sl.stoplist_id = sw.stoplist_id\r\nORDER BY sl.name, sw.language_id, sw.stopword";

    /// <summary>
    /// Lists full-text catalogs with accent sensitivity, path, default flag, owner and filegroup.
    /// Both the data space join and the owner join are LEFT, so a missing row gives a NULL
    /// filegroup or owner. Bracketed names such as [name] and [path] are quoted identifiers and
    /// mean the same as the plain names.
    /// </summary>
    public const string FullTextCatalog2005 = "SELECT\r\n  fc.[name],\r\n  fc.is_accent_sensitivity_on AS accent_sensitivity,\r\n  fc.[path],\r\n  fc.is_default,\r\n  p.name as owner,\r\n  ds.[name] AS filegroup\r\nFROM sys.fulltext_catalogs fc WITH (NOLOCK)\r\nLEFT JOIN sys.data_spaces ds WITH (NOLOCK) ON fc.data_space_id = ds.data_space_id\r\nLEFT JOIN sys.database_principals p WITH (NOLOCK) ON fc.principal_id = p.principal_id\r\nORDER BY fc.[name]";

    /// <summary>
    /// Reads only name and path from sysfulltextcatalogs, so the other columns of
    /// FullTextCatalog2005 are absent from this result.
    /// </summary>
    public const string FullTextCatalog2000 = "SELECT\r\n  [name],\r\n  [path]\r\nFROM sysfulltextcatalogs AS fc WITH (NOLOCK)\r\nORDER BY fc.[name]";

    /// <summary>
    /// Reads functions of xtype 'FN', 'TF' and 'IF' from sysobjects. The columns that later
    /// variants fill from module views are NULL here (definition, execute_as and the assembly
    /// columns), and null_on_null_input is 0. uses_quoted_identifier falls back to 1 when
    /// OBJECTPROPERTYEX returns NULL. principal_id is the owner uid, and isSystem is the
    /// IsMSShipped property.
    /// </summary>
    public const string Functions2000 = "SELECT\r\n  o.name AS routine_name,\r\n  ssp.name AS schema_name,\r\n  o.xtype AS function_type,\r\n  o.crdate AS create_date,\r\n  o.refdate AS modify_date,\r\n  NULL AS routine_definition,\r\n  RTRIM(o.xtype) AS type,\r\n  CAST(COALESCE(OBJECTPROPERTYEX(o.id, 'IsQuotedIdentOn'),1) AS bit) AS uses_quoted_identifier,\r\n  CAST(OBJECTPROPERTY(o.id, 'ExecIsAnsiNullsOn') AS bit) AS uses_ansi_nulls,\r\n  CAST(OBJECTPROPERTY(o.id, 'IsSchemaBound') AS bit) AS schema_bound,\r\n  0 AS null_on_null_input,\r\n  NULL AS execute_as,\r\n  NULL AS assembly_class,\r\n  NULL AS assembly_method,\r\n  NULL AS assembly_name,\r\n  NULL AS execute_as_principal_id,\r\n  OBJECTPROPERTY(o.id, 'IsEncrypted') encrypted,\r\n  o.uid AS principal_id,\r\n  OBJECTPROPERTY(o.id, N'IsMSShipped') AS isSystem\r\nFROM dbo.sysobjects AS o WITH(NOLOCK)\r\nINNER JOIN dbo.sysusers AS ssp WITH(NOLOCK) ON ssp.uid = o.uid\r\nWHERE o.xtype IN ('FN', 'TF', 'IF')\r\nORDER BY schema_name, routine_name";

    /// <summary>
    /// Reads both T-SQL function types ('FN', 'IF', 'TF') and CLR types ('AF', 'FS', 'FT'), LEFT
    /// JOINing sys.sql_modules and sys.assembly_modules so each row finds whichever module it has.
    /// A CASE on o.type chooses the source for each column: T-SQL types take definition and
    /// null_on_null_input from sql_modules, and CLR types take assembly name, class and method from
    /// assembly_modules. execute_as is the first non-NULL of the two EXECUTE AS principal names,
    /// and principal_name is an empty string when the owner is unknown. uses_native_compilation is
    /// added under is_2014.
    /// </summary>
    public const string Functions2005 = "SELECT\r\n  o.name AS routine_name,\r\n  schemas.name AS schema_name,\r\n  o.type AS function_type,\r\n  o.create_date,\r\n  o.modify_date,\r\n  RTRIM(o.type) AS type,\r\n  COALESCE(p2.name,p3.name) AS execute_as,\r\n  sm.uses_quoted_identifier,\r\n  sm.uses_ansi_nulls,\r\n  CASE WHEN sm.is_schema_bound IS NULL THEN CAST(0 AS bit) ELSE sm.is_schema_bound END AS schema_bound,\r\n  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.definition ELSE NULL END AS routine_definition,\r\n  COALESCE(OBJECTPROPERTY(o.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,\r\n  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.null_on_null_input ELSE am.null_on_null_input END AS null_on_null_input,\r\n  CASE WHEN o.type IN ('AF','FS','FT') THEN ass.name ELSE NULL END AS assembly_name,\r\n  CASE WHEN o.type IN ('AF','FS','FT') THEN am.assembly_class ELSE NULL END AS assembly_class,\r\n  CASE WHEN o.type IN ('AF','FS','FT') THEN am.assembly_method ELSE NULL END AS assembly_method,\r\n  CASE WHEN o.type IN ('AF','FS','FT') THEN am.execute_as_principal_id ELSE sm.execute_as_principal_id END AS execute_as_principal_id,\r\n  o.principal_id AS principal_id,\r\n  isnull(p1.name, N'') AS principal_name,\r\n#if(is_2014)#\r\n  sm.uses_native_compilation,\r\n#endif#\r\n  o.is_ms_shipped AS isSystem\r\nFROM sys.objects AS o WITH(NOLOCK)\r\n  INNER JOIN sys.schemas AS schemas ON schemas.schema_id = o.schema_id\r\n  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON o.object_id = sm.object_id\r\n  LEFT JOIN sys.assembly_modules AS am WITH(NOLOCK) ON o.object_id = am.object_id\r\n  LEFT JOIN sys.database_principals p1 WITH(NOLOCK) ON p1.principal_id = o.principal_id\r\n  LEFT JOIN sys.database_principals p2 WITH(NOLOCK) ON p2.principal_id=am.execute_as_principal_id\r\n  LEFT JOIN sys.database_principals p3 WITH(NOLOCK) ON p3.principal_id=sm.execute_as_principal_id\r\n  LEFT JOIN sys.assemblies AS ass WITH(NOLOCK) ON ass.assembly_id = am.assembly_id\r\nWHERE o.type IN ('FN','IF','TF','AF','FS','FT')\r\nORDER BY schema_name, routine_name;";

    /// <summary>
    /// Azure version of Functions2005 with no assembly module or assembly joins. The assembly
    /// columns are constant NULL, null_on_null_input is NULL for the CLR type codes, and execute_as
    /// comes from sql_modules only. uses_native_compilation is always selected, with no flag around
    /// it.
    /// </summary>
    public const string Functions2005Azure = "SELECT\r\n  o.name AS routine_name,\r\n  schemas.name AS schema_name,\r\n  o.type AS function_type,\r\n  o.create_date,\r\n  o.modify_date,\r\n  RTRIM(o.type) AS type,\r\n  p3.name AS execute_as,\r\n  sm.uses_quoted_identifier,\r\n  sm.uses_ansi_nulls,\r\n  CASE WHEN sm.is_schema_bound IS NULL THEN CAST(0 AS bit) ELSE sm.is_schema_bound END AS schema_bound,\r\n  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.definition ELSE NULL END AS routine_definition,\r\n  COALESCE(OBJECTPROPERTY(o.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,\r\n  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.null_on_null_input ELSE NULL END AS null_on_null_input,\r\n  NULL AS assembly_name,\r\n  NULL AS assembly_class,\r\n  NULL AS assembly_method,\r\n  sm.execute_as_principal_id AS execute_as_principal_id,\r\n  o.principal_id AS principal_id,\r\n  isnull(p1.name, N'') AS principal_name,\r\n  o.is_ms_shipped AS isSystem,\r\n  sm.uses_native_compilation\r\nFROM sys.objects AS o WITH(NOLOCK)\r\n  INNER JOIN sys.schemas AS schemas ON schemas.schema_id = o.schema_id\r\n  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON o.object_id = sm.object_id\r\n  LEFT JOIN sys.database_principals p1 WITH(NOLOCK) ON p1.principal_id = o.principal_id\r\n  LEFT JOIN sys.database_principals p3 WITH(NOLOCK) ON p3.principal_id=sm.execute_as_principal_id\r\nWHERE o.type IN ('FN','IF','TF','AF','FS','FT')\r\nORDER BY schema_name, routine_name";

    /// <summary>
    /// Reads function parameters from syscolumns. It keeps every row of an 'FN' function, but for
    /// 'IF' and 'TF' only rows with number &gt; 0, and only objects with status &gt; 0. is_output
    /// falls back to 1 when COLUMNPROPERTY returns NULL. is_user_defined is 1 for xusertype above
    /// 256, and the XML and read-only columns are constants. The INNER JOIN from systypes to
    /// sysusers drops parameters whose type row is missing. Rows come in colid order within each
    /// function.
    /// </summary>
    public const string FunctionsParameters2000 = "SELECT\r\n  ssp.name AS schema_name,\r\n  o.name as function_name,\r\n  pm.name AS parameter_name,\r\n  ISNULL(COLUMNPROPERTY(pm.id, pm.name, 'IsOutParam'), 1) AS is_output,\r\n  null AS default_value,\r\n  0 AS is_readonly,\r\n  u.name AS type_name,\r\n  u.prec AS type_precision,\r\n  u.scale AS type_scale,\r\n  u.allownulls AS is_nullable,\r\n  s.name AS type_schema_name,\r\n  u.length as type_length,\r\n  CAST((CASE WHEN u.xusertype > 256 THEN 1 ELSE 0 END) AS bit) AS is_user_defined,\r\n  NULL AS xml_schema_collection,\r\n  NULL xml_schema_collection_schema,\r\n  0 AS is_xml_document\r\nFROM dbo.syscolumns pm WITH(NOLOCK)\r\n  LEFT JOIN dbo.sysobjects o WITH(NOLOCK) ON pm.id = o.id\r\n  LEFT JOIN dbo.sysusers AS ssp WITH(NOLOCK) ON ssp.uid = o.uid\r\n  LEFT JOIN dbo.systypes AS u WITH(NOLOCK) ON u.xusertype = pm.xusertype\r\n  INNER JOIN dbo.sysusers AS s WITH(NOLOCK) ON s.uid = u.uid\r\nWHERE (RTRIM(o.xtype)='FN' OR (RTRIM(o.xtype) IN ('IF','TF') AND pm.number > 0)) AND o.status > 0\r\nORDER BY schema_name, function_name, pm.colid;";

    /// <summary>
    /// Reads sys.parameters for the T-SQL and CLR function types, INNER JOINing types and schemas,
    /// so a parameter whose type or schema row is missing is dropped. type_length divides the byte
    /// length by 2 for nchar and nvarchar, so nchar(8) with max_length 16 reports 8. is_readonly is
    /// read from the view only under is_2008 and is 0 otherwise. XML collection names are returned
    /// only when xml_collection_id is non-zero. Rows are in parameter_id order within each
    /// function.
    /// </summary>
    public const string FunctionsParameters2005 = "SELECT\r\n  s.name AS schema_name,\r\n  o.name AS function_name,\r\n  p.name AS parameter_name,\r\n  p.is_output AS is_output,\r\n  CAST(p.default_value AS varchar) AS default_value,\r\n#if(is_2008)#\r\n  p.is_readonly,\r\n#else#\r\n  0 AS is_readonly,\r\n#endif#\r\n  t.name AS type_name,\r\n  t.precision AS type_precision,\r\n  p.scale AS type_scale,\r\n  t.is_nullable,\r\n  t.is_user_defined,\r\n  CASE WHEN t.name IN (N'nchar', N'nvarchar') THEN p.max_length/2 ELSE p.max_length END AS type_length,\r\n  ss.name AS type_schema_name,\r\n  CASE WHEN p.xml_collection_id <> 0 THEN x.name ELSE null END AS xml_schema_collection,\r\n  CASE WHEN p.xml_collection_id <> 0 THEN sss.name ELSE null END AS xml_schema_collection_schema,\r\n  p.is_xml_document AS is_xml_document\r\nFROM sys.parameters AS p WITH(NOLOCK)\r\n  INNER JOIN sys.objects AS o WITH(NOLOCK) ON o.object_id = p.object_id\r\n  INNER JOIN sys.types AS t WITH(NOLOCK) ON p.user_type_id = t.user_type_id\r\n  INNER JOIN sys.schemas AS s WITH(NOLOCK) ON s.schema_id = o.schema_id\r\n  INNER JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id\r\n  LEFT JOIN sys.xml_schema_collections AS x WITH(NOLOCK) ON x.xml_collection_id = p.xml_collection_id\r\n  LEFT JOIN sys.schemas AS sss WITH(NOLOCK) ON sss.schema_id = x.schema_id\r\nWHERE o.type IN ('FN','IF','TF','AF','FS','FT')\r\nORDER BY schema_name, function_name, p.parameter_id;";

    /// <summary>
    /// Returns indexes on objects of the six function type codes used by Functions2005, skipping
    /// index id 0 and hypothetical indexes. type comes from a LEFT JOIN to sys.key_constraints, so
    /// it is NULL for an index with no key constraint, and is_system_named is then 0.
    /// filter_definition and is_system are read only under is_2008 and is_2012 respectively, and
    /// are NULL otherwise. There is no is_azure check, so the filetable join is present whenever
    /// is_2012 holds.
    /// </summary>
    public const string FunctionIndexConstraints2005 = "SELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , i.name\r\n  , RTRIM(k.type) AS type\r\n  , CAST(COALESCE(k.is_system_named, 0) AS BIT) AS is_system_named\r\n  , i.is_disabled\r\n  , i.is_unique\r\n  , i.is_unique_constraint\r\n  , i.is_padded\r\n  , i.fill_factor\r\n  , i.ignore_dup_key\r\n  , st.no_recompute AS is_statistic_no_recompute\r\n  , i.allow_row_locks\r\n  , i.allow_page_locks\r\n  , i.type AS index_type\r\n#if(is_2008)#\r\n  , i.filter_definition\r\n#else#\r\n  , null AS filter_definition\r\n#endif#\r\n#if(is_2012)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.objects AS t WITH (NOLOCK)\r\nINNER JOIN sys.indexes AS i WITH (NOLOCK)\r\n  ON (i.index_id > '0'\r\n  AND i.is_hypothetical = 0)\r\n  AND (i.object_id = t.object_id)\r\nLEFT JOIN sys.objects AS o WITH (NOLOCK)\r\n  ON i.object_id = o.object_id\r\nLEFT JOIN sys.schemas AS s WITH (NOLOCK)\r\n  ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.stats AS st WITH (NOLOCK)\r\n  ON st.stats_id = i.index_id\r\n  AND st.object_id = i.object_id\r\nLEFT JOIN sys.key_constraints AS k WITH (NOLOCK)\r\n  ON k.parent_object_id = i.object_id\r\n  AND k.unique_index_id = i.index_id\r\n#if(is_2012)#\r\nLEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK)\r\n  ON fsd.parent_object_id = k.parent_object_id\r\n  AND fsd.object_id = k.object_id\r\n#endif#\r\nWHERE o.type IN ('FN', 'IF', 'TF', 'AF', 'FS', 'FT')\r\nAND i.index_id > 0\r\nAND i.is_hypothetical = 0\r\nORDER BY schema_name, parent_name, i.name";

    /// <summary>
    /// Azure version of FunctionIndexConstraints2005 with no filetable join, so is_system is always
    /// NULL. In this text is_system comes before filter_definition, so the column order differs
    /// from FunctionIndexConstraints2005. The string starts with a line break.
    /// </summary>
    public const string FunctionIndexConstraints2005Azure = "\r\nSELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , i.name\r\n  , RTRIM(k.type) AS type\r\n  , CAST(COALESCE(k.is_system_named, 0) AS BIT) AS is_system_named\r\n  , i.is_disabled\r\n  , i.is_unique\r\n  , i.is_unique_constraint\r\n  , i.is_padded\r\n  , i.fill_factor\r\n  , i.ignore_dup_key\r\n  , st.no_recompute AS is_statistic_no_recompute\r\n  , i.allow_row_locks\r\n  , i.allow_page_locks\r\n  , i.type AS index_type\r\n  , null AS is_system\r\n#if(is_2008)#\r\n  , i.filter_definition\r\n#else#\r\n  , null AS filter_definition\r\n#endif#\r\nFROM sys.objects AS t WITH (NOLOCK)\r\nINNER JOIN sys.indexes AS i WITH (NOLOCK)\r\n  ON (i.index_id > '0'\r\n  AND i.is_hypothetical = 0)\r\n  AND (i.object_id = t.object_id)\r\nLEFT JOIN sys.objects AS o WITH (NOLOCK)\r\n  ON i.object_id = o.object_id\r\nLEFT JOIN sys.schemas AS s WITH (NOLOCK)\r\n  ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.stats AS st WITH (NOLOCK)\r\n  ON st.stats_id = i.index_id\r\n  AND st.object_id = i.object_id\r\nLEFT JOIN sys.key_constraints AS k WITH (NOLOCK)\r\n  ON k.parent_object_id = i.object_id\r\n  AND k.unique_index_id = i.index_id\r\nWHERE o.type IN ('FN', 'IF', 'TF', 'AF', 'FS', 'FT')\r\nAND i.index_id > 0\r\nAND i.is_hypothetical = 0\r\nORDER BY schema_name, parent_name, i.name";

    /// <summary>
    /// Reads index key columns from sysindexes and sysindexkeys for objects whose type is in {0}
    /// and whose status is above 0. It skips statistics entries through INDEXPROPERTY IsStatistics
    /// = 0, and syscolumns rows with a non-zero number or an empty name. is_descending comes from
    /// INDEXKEY_PROPERTY for each key position. The sort ends with indid and keyno, so columns come
    /// out in key order within each index.
    /// </summary>
    public const string IndexColumns2000 = "SELECT\r\n    schemas.name AS schema_name\r\n  , o.name AS object_name\r\n  , i.name AS index_name\r\n  , c.name AS column_name\r\n  , INDEXKEY_PROPERTY(k.id, k.indid , k.keyno, 'IsDescending') AS is_descending\r\nFROM\r\n  dbo.sysindexes i\r\n  INNER JOIN dbo.sysindexkeys k ON i.id = k.id AND i.indid = k.indid\r\n  INNER JOIN dbo.syscolumns c ON c.id = i.id AND k.colid = c.colid\r\n  INNER JOIN dbo.sysobjects AS o WITH(NOLOCK) ON c.id = o.id\r\n  INNER JOIN dbo.sysusers AS schemas WITH(NOLOCK) ON o.uid = schemas.uid\r\nWHERE\r\n  RTRIM(o.type) IN ({0}) AND\r\n  o.status > 0 AND\r\n  INDEXPROPERTY(i.id, i.name, 'IsStatistics') = 0 AND\r\n  (c.number = 0 AND c.name <> '')\r\nORDER BY schemas.name, o.name, i.name, k.indid, k.keyno";

    /// <summary>
    /// Returns the key and included columns of non-hypothetical indexes with index_id above 0 on
    /// objects whose type is in {0}; index_columns rows with column_id 0 are skipped.
    /// is_partitioning_column is 1 when partition_ordinal is non-zero. Sorting by key_ordinal, then
    /// index_column_id, puts key columns in key order. Included columns, whose key_ordinal is 0,
    /// sort ahead of the key columns within each index, in index_column_id order.
    /// </summary>
    public const string IndexColumns2005 = "SELECT\r\n    schemas.name AS schema_name\r\n  , o.name AS object_name\r\n  , i.name AS index_name\r\n  , clmns.name AS column_name\r\n  , ic.is_descending_key AS is_descending\r\n  , CASE WHEN ic.partition_ordinal = 0 THEN 0 ELSE 1 END AS is_partitioning_column\r\n  , ic.is_included_column AS is_included_column\r\nFROM sys.objects o WITH(NOLOCK)\r\n  INNER JOIN (SELECT * FROM sys.indexes WITH(NOLOCK) WHERE index_id > 0 AND is_hypothetical = 0) i ON i.object_id = o.object_id\r\n  INNER JOIN (SELECT * FROM sys.index_columns WITH(NOLOCK) WHERE column_id > 0) ic ON ic.index_id = CAST(i.index_id AS int) AND ic.object_id = i.object_id\r\n  INNER JOIN sys.columns clmns WITH(NOLOCK) ON clmns.object_id = ic.object_id AND clmns.column_id = ic.column_id\r\n  INNER JOIN sys.schemas schemas WITH(NOLOCK) ON o.schema_id = schemas.schema_id\r\nWHERE\r\n#if(is_backup)#\r\n  RTRIM(o.type) IN ({0})\r\n#else#\r\n  o.type IN ({0})\r\n#endif#\r\nORDER BY\r\n  schemas.name, o.name, i.name, i.index_id, ic.key_ordinal, ic.index_column_id";

    /// <summary>
    /// Returns each full-text indexed column of objects whose type is in {0}, with its language id
    /// and, under is_2012, statistical_semantics. The type column is LEFT JOINed on type_column_id
    /// within the same object, so a column without one gets a NULL type_column_name. Rows are
    /// sorted by schema and object name only.
    /// </summary>
    public const string FulltextIndexColumns = "SELECT\r\n  SCHEMA_NAME(objects.schema_id) AS schema_name,\r\n  objects.name AS parent_name,\r\n  fullTextColumns.[name] AS column_name,\r\n  index_columns.language_id AS language,\r\n#if(is_2012)#\r\n  index_columns.statistical_semantics,\r\n#endif#\r\n  columns.[name] AS type_column_name\r\nFROM sys.fulltext_index_columns AS index_columns WITH (NOLOCK)\r\nJOIN sys.columns AS fullTextColumns WITH (NOLOCK)\r\n  ON index_columns.column_id = fullTextColumns.column_id AND index_columns.[object_id] = fullTextColumns.[object_id]\r\nJOIN sys.objects AS objects WITH (NOLOCK)\r\n  ON fullTextColumns.[object_id] = objects.[object_id]\r\nLEFT JOIN sys.columns AS columns WITH (NOLOCK)\r\n  ON columns.column_id = index_columns.type_column_id\r\n  AND columns.[object_id] = fullTextColumns.[object_id]\r\nJOIN sys.schemas AS schemas ON schemas.schema_id = objects.schema_id\r\nWHERE\r\n#if(is_backup)#\r\n  RTRIM(objects.type) IN ({0})\r\n#else#\r\n  objects.type IN ({0})\r\n#endif#\r\nORDER BY schemas.name, objects.name";

    /// <summary>
    /// Keeps a sysindexes row when INDEXPROPERTY marks it as the full-text key, and joins it to
    /// every column flagged IsFulltextIndexed on that object. The type column is found by the
    /// IsTypeForFullTextBlob property rather than by id, so an object with several such columns
    /// gives one row for each combination. {0} is compared with = to tbl.type, so it has to be a
    /// single quoted code, not a list.
    /// </summary>
    public const string FulltextIndexColumns2000 = "SELECT\r\n  USER_NAME(tbl.uid) AS schema_name,\r\n  tbl.name AS parent_name,\r\n  cols.name AS column_name,\r\n  cols.[language],\r\n  type_cols.name AS type_column_name\r\nFROM sysindexes AS si WITH (NOLOCK)\r\nJOIN sysobjects AS tbl WITH (NOLOCK) ON si.id = tbl.id\r\nJOIN dbo.syscolumns AS cols WITH (NOLOCK)\r\n    ON COLUMNPROPERTY(si.id, cols.name, 'IsFulltextIndexed') <> 0 AND cols.id = si.id\r\nLEFT JOIN dbo.syscolumns AS type_cols WITH (NOLOCK)\r\n    ON COLUMNPROPERTY(si.id, type_cols.name, 'IsTypeForFullTextBlob') <> 0 AND type_cols.id = si.id\r\nWHERE\r\n  INDEXPROPERTY(si.id, si.name, 'IsFulltextKey') <> 0\r\n  AND tbl.type = {0}\r\nORDER BY schema_name, tbl.name";

    /// <summary>
    /// A plain index has no key constraint, so its type is reported as 'IX'. Before 2008, stats are
    /// matched by name on the same table and only rows with no_recompute = 1 are kept; a missing match gives 0.
    /// Storage, XML index and filestream columns are left out on the cloud edition. Only user
    /// tables ('U') and internal tables ('IT') are read.
    /// </summary>
    public const string IndexesConstraints = "SELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , i.name\r\n  , RTRIM(COALESCE(k.type, 'IX')) AS type\r\n  , CAST(COALESCE(k.is_system_named, 0) AS bit) AS is_system_named\r\n  , i.is_disabled\r\n  , i.is_unique\r\n  , i.is_unique_constraint\r\n  , i.type AS index_type\r\n  , i.is_padded\r\n  , i.fill_factor\r\n  , i.ignore_dup_key\r\n#if(is_2008||is_azure)#\r\n  , isnull(st.no_recompute, 0) AS is_statistic_no_recompute\r\n  , i.filter_definition\r\n#else#\r\n  , COALESCE(st.no_recompute, 0) AS is_statistic_no_recompute\r\n#endif#\r\n  , i.allow_row_locks\r\n  , i.allow_page_locks\r\n#if(!is_azure)#\r\n  , CASE WHEN 'PS' = dps.type THEN dps.name ELSE '' END AS partition_scheme\r\n  , CASE WHEN 'FG' = dps.type THEN dps.name ELSE '' END AS file_group\r\n  , dps.is_default AS is_default_filegroup\r\n  , COALESCE(xi2.name, '') AS parent_index\r\n  , xi.secondary_type_desc\r\n#if(is_2008)#\r\n  , CASE WHEN 'FD' = dfs.type THEN dfs.name ELSE '' END AS filestream_filegroup\r\n  , CASE WHEN 'PS' = dfs.type THEN dfs.name ELSE '' END AS filestream_partitionscheme\r\n#endif#\r\n#endif#\r\n#if(is_2012&&!is_azure)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.indexes i WITH (NOLOCK)\r\n  JOIN sys.tables o WITH (NOLOCK) ON i.object_id = o.object_id\r\n  JOIN sys.schemas s WITH (NOLOCK) ON o.schema_id = s.schema_id\r\n  LEFT JOIN sys.key_constraints k WITH (NOLOCK) ON k.parent_object_id = i.object_id AND k.unique_index_id = i.index_id\r\n#if(is_2008||is_azure)#\r\n  LEFT JOIN sys.stats st WITH (NOLOCK) ON st.stats_id = i.index_id AND st.object_id = i.object_id\r\n#else#\r\n  LEFT JOIN (SELECT * FROM sys.stats WITH(NOLOCK) WHERE no_recompute = 1) st ON st.name = i.name AND st.object_id = i.object_id\r\n#endif#\r\n#if(!is_azure)#\r\n  LEFT JOIN sys.xml_indexes xi WITH (NOLOCK) ON xi.object_id = i.object_id AND xi.index_id = i.index_id\r\n  LEFT JOIN sys.xml_indexes xi2 WITH (NOLOCK) ON xi2.object_id = xi.object_id AND xi2.index_id = xi.using_xml_index_id\r\n#if(is_2008)#\r\n  LEFT JOIN sys.data_spaces dfs WITH (NOLOCK) ON dfs.data_space_id = o.filestream_data_space_id\r\n#endif#\r\n  LEFT JOIN sys.data_spaces dps WITH (NOLOCK) ON dps.data_space_id = i.data_space_id\r\n#if(is_2012)#\r\n  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = k.parent_object_id AND fsd.object_id = k.object_id\r\n#endif#\r\n#endif#\r\nWHERE\r\n  i.index_id > 0\r\n  AND i.is_hypothetical = 0\r\n#if(is_backup)#\r\n  AND RTRIM(o.type) IN ('U', 'IT')\r\n#else#\r\n  AND o.type IN ('U', 'IT')\r\n#endif#\r\nORDER BY s.name, parent_name, i.name";

    /// <summary>
    /// Returns the tessellation settings of spatial indexes, from an INNER JOIN of
    /// sys.spatial_indexes and sys.spatial_index_tessellations on object and index id. The four
    /// bounding box values become 0 when NULL and are cast to float(53); the four grid levels come
    /// back as description text. Only indexes whose object is in sys.tables appear.
    /// </summary>
    public const string SpatialIndexesProperties = "SELECT\r\n    s.name AS schema_name\r\n  , t.name AS parent_name\r\n  , si.name\r\n  , si.tessellation_scheme\r\n  , CAST(COALESCE(sit.bounding_box_xmax,0) AS float(53)) AS boundingbox_xmax\r\n  , CAST(COALESCE(sit.bounding_box_xmin,0) AS float(53)) AS boundingbox_xmin\r\n  , CAST(COALESCE(sit.bounding_box_ymax,0) AS float(53)) AS boundingbox_ymax\r\n  , CAST(COALESCE(sit.bounding_box_ymin,0) AS float(53)) AS boundingbox_ymin\r\n  , sit.level_1_grid_desc AS grid_level1\r\n  , sit.level_2_grid_desc AS grid_level2\r\n  , sit.level_3_grid_desc AS grid_level3\r\n  , sit.level_4_grid_desc AS grid_level4\r\n  , sit.cells_per_object\r\nFROM sys.spatial_indexes AS si WITH (NOLOCK)\r\nJOIN sys.spatial_index_tessellations AS sit WITH (NOLOCK) ON si.object_id = sit.object_id AND si.index_id = sit.index_id\r\nJOIN sys.tables AS t WITH (NOLOCK) ON si.object_id = t.object_id\r\nJOIN sys.schemas s WITH(NOLOCK) ON t.schema_id = s.schema_id\r\nORDER BY\r\n  schema_name, parent_name, si.name";

    /// <summary>
    /// Returns the full-text indexes of objects whose type is in {0}, with the key index name and
    /// the catalog name. Under is_2008 it adds stoplist_value (stoplist_id, or -1 when NULL), the
    /// stoplist name from a join that skips stoplist_id 0, and the filegroup. The filegroup is
    /// INNER JOINed, so indexes with no data space row are dropped. The is_2012 block sits inside
    /// the is_2008 block, so property_list is returned only when both flags hold.
    /// </summary>
    public const string FulltextIndexes = "SELECT\r\n  o.name AS parent_name\r\n, SCHEMA_NAME(o.schema_id) AS schema_name\r\n, i.name AS index_name\r\n, fi.is_enabled AS is_enabled\r\n, fi.change_tracking_state AS change_tracking_state\r\n, fi.crawl_type AS population_type\r\n, fc.name AS fulltext_catalog\r\n#if(is_2008)#\r\n, COALESCE(fi.stoplist_id, -1) AS stoplist_value\r\n, fs.name AS stoplist_name\r\n#if(is_2012)#\r\n, rspl.name AS property_list\r\n#endif#\r\n, ds.name AS file_group\r\n#endif#\r\nFROM sys.fulltext_indexes fi WITH (NOLOCK)\r\nJOIN sys.objects o WITH (NOLOCK) ON fi.object_id = o.object_id\r\nJOIN sys.indexes i WITH (NOLOCK) ON o.object_id = i.object_id AND fi.unique_index_id = i.index_id\r\nJOIN sys.fulltext_catalogs fc WITH (NOLOCK) ON fi.fulltext_catalog_id = fc.fulltext_catalog_id\r\n#if(is_2008)#\r\nLEFT JOIN sys.fulltext_stoplists fs WITH (NOLOCK) ON fi.stoplist_id <> 0 AND fi.stoplist_id = fs.stoplist_id\r\n#if(is_2012)#\r\nLEFT JOIN sys.registered_search_property_lists rspl WITH (NOLOCK) ON fi.property_list_id = rspl.property_list_id\r\n#endif#\r\nJOIN sys.data_spaces ds WITH (NOLOCK) ON fi.data_space_id = ds.data_space_id\r\n#endif#\r\nWHERE\r\n#if(is_backup)#\r\n  RTRIM(o.type) IN ({0})\r\n#else#\r\n  o.type IN ({0})\r\n#endif#\r\nORDER BY schema_name, o.name";

    /// <summary>
    /// Derives full-text index settings from OBJECTPROPERTY values on sysobjects.
    /// change_tracking_state is the sum of the background update and change tracking properties,
    /// with NULL counted as 0, so both on gives 2 and one on gives 1. The catalog join also
    /// requires TableFullTextCatalogId cast to bit to equal 1, which keeps only tables with a
    /// non-zero catalog id. {0} is compared with = to tbl.type and must be a single quoted code.
    /// </summary>
    public const string FulltextIndexes2000 = "SELECT\r\n  USER_NAME(tbl.uid) AS schema_name,\r\n  tbl.name AS parent_name,\r\n  CAST(OBJECTPROPERTY(tbl.id,'TableHasActiveFulltextIndex') AS bit) AS is_enabled,\r\n  cat.name AS fulltext_catalog,\r\n  OBJECTPROPERTY(tbl.id, 'TableFullTextPopulateStatus') AS population_type,\r\n  COALESCE(OBJECTPROPERTY(tbl.id,'TableFullTextBackgroundUpdateIndexOn'), 0) + COALESCE(OBJECTPROPERTY(tbl.id,'TableFullTextChangeTrackingOn'), 0) AS [change_tracking_state],\r\n  si.name AS index_name\r\nFROM\r\n  dbo.sysobjects AS tbl WITH (NOLOCK)\r\n  INNER JOIN sysfulltextcatalogs AS cat WITH (NOLOCK) ON (cat.ftcatid = OBJECTPROPERTY(tbl.id, 'TableFullTextCatalogId')) AND (1=CAST(OBJECTPROPERTY(tbl.id, 'TableFullTextCatalogId') AS bit))\r\n  INNER JOIN sysindexes AS si WITH (NOLOCK) ON si.id = tbl.id and INDEXPROPERTY(tbl.id, si.name, 'IsFulltextKey') <> 0\r\nWHERE tbl.type = {0}\r\nORDER BY USER_NAME(tbl.uid), tbl.name";

    /// <summary>
    /// Lists server principals whose type is neither 'G' nor 'R'. sys.sql_logins is LEFT JOINed, so
    /// password_hash and the policy flags come only from SQL login rows, and the two flags default
    /// to 0 elsewhere. sourceName is the certificate name for type 'C', the asymmetric key name for
    /// type 'K', and an empty string for any other type; both of those joins match on sid. Rows are
    /// sorted by login name.
    /// </summary>
    public const string Login = "SELECT\r\n  princ.name,\r\n  princ.sid,\r\n  princ.type,\r\n  princ.default_database_name,\r\n  princ.default_language_name,\r\n  COALESCE(logins.is_policy_checked, 0) as is_policy_checked,\r\n  COALESCE(logins.is_expiration_checked, 0) as is_expiration_checked,\r\n \r\n  logins.password_hash,\r\n  princ.is_disabled,\r\n  CASE princ.type\r\n  WHEN 'C' THEN certs.name\r\n  WHEN 'K' THEN asm_keys.name\r\n   ELSE ''\r\nEND as sourceName\r\nFROM \r\n  sys.server_principals princ\r\nLEFT JOIN\r\n  sys.sql_logins logins\r\nON\r\n  princ.principal_id = logins.principal_id\r\nLEFT JOIN \r\n  sys.asymmetric_keys asm_keys\r\nON \r\n  princ.sid = asm_keys.sid\r\nLEFT JOIN \r\n  sys.certificates certs\r\nON \r\n  princ.sid = certs.sid\r\nWHERE \r\n  princ.type <> 'G' AND princ.type <> 'R'\r\nORDER BY\r\n  princ.name";

    /// <summary>
    /// Azure version that reads only sys.sql_logins, so every row is a SQL login with its password
    /// hash. sourceName is always an empty string. Unlike Login, it includes principal_id,
    /// type_desc and the create and modify dates.
    /// </summary>
    public const string LoginAzure = "SELECT \r\n  logins.name,\r\n  logins.principal_id,\r\n  logins.sid,\r\n  logins.type,\r\n  logins.type_desc,\r\n  logins.is_disabled,\r\n  logins.create_date,\r\n  logins.modify_date,\r\n  logins.default_database_name,\r\n  logins.default_language_name,\r\n  COALESCE(logins.is_policy_checked, 0) as is_policy_checked,\r\n  COALESCE(logins.is_expiration_checked, 0) as is_expiration_checked,\r\n  logins.password_hash,\r\n  '' as sourceName\r\nFROM \r\n  sys.sql_logins logins\r\nORDER BY\r\n  logins.name";

    /// <summary>
    /// Returns one row per partition function parameter, with its type taken from sys.types rows
    /// where system_type_id equals user_type_id, so alias types sharing the system type id do not
    /// add rows. type_length halves max_length for nchar and nvarchar: nvarchar(10) has max_length
    /// 20 and reports 10. Both the parameter's own precision and scale and the type's are returned.
    /// </summary>
    public const string PartitionFunction = "SELECT\r\n  pf.name as name,\r\n  pf.boundary_value_on_right AS is_right_range,\r\n  CASE WHEN t.name IN (N'nchar', N'nvarchar') THEN pp.max_length/2 ELSE pp.max_length END AS type_length,\r\n  pp.precision,\r\n  pp.scale,\r\n  t.name as type_name,\r\n  t.scale AS type_scale, \r\n  t.precision AS type_precision,\r\n  t.is_user_defined,\r\n  s.name AS type_schema_name\r\nFROM sys.partition_functions as pf WITH (NOLOCK)\r\nINNER JOIN sys.partition_parameters as pp WITH (NOLOCK) ON pf.function_id = pp.function_id\r\nINNER JOIN sys.types as t WITH (NOLOCK) ON pp.system_type_id = t.system_type_id AND t.system_type_id=t.user_type_id\r\nINNER JOIN sys.schemas s ON t.schema_id = s.schema_id\r\nORDER BY pf.name";

    /// <summary>
    /// Returns the boundary values of partition functions as partition_value, next to the function
    /// name. Rows are ordered by function name, then parameter_id.
    /// </summary>
    public const string PartitionFunctionRange = "SELECT\r\n  pr.value as partition_value,\r\n  pf.name\r\nFROM sys.partition_range_values pr WITH (NOLOCK)\r\nINNER JOIN sys.partition_functions pf WITH (NOLOCK) ON pf.function_id = pr.function_id\r\nORDER BY pf.name, pr.parameter_id";

    /// <summary>
    /// Lists partition schemes with their function name and the type of data space their partitions
    /// map to. The derived table pairs each scheme with the DISTINCT types of its destination data
    /// spaces, so a scheme whose destinations all share one type yields one row. The derived table
    /// is INNER JOINed, and its own inner join to sys.data_spaces drops NULL matches, so a scheme
    /// with no destination rows does not appear.
    /// </summary>
    public const string PartitionScheme = "SELECT\r\n  schemas.name,\r\n  schemas.is_default,\r\n  schemas.data_space_id as object_id,\r\n  functions.name as [functionName],\r\n  schemaTypeQuery.destination_type\r\nFROM sys.partition_schemes schemas WITH (NOLOCK)\r\nLEFT JOIN sys.partition_functions functions WITH (NOLOCK) ON functions.function_id=schemas.function_id\r\nINNER JOIN\r\n(\r\n  SELECT DISTINCT\r\n    partit_schemas.data_space_id AS partit_schema_id,\r\n    targetspaces.type AS destination_type\r\n  FROM\r\n    sys.partition_schemes partit_schemas WITH (NOLOCK)\r\n    LEFT OUTER JOIN sys.destination_data_spaces dds WITH (NOLOCK)\r\n      ON partit_schemas.data_space_id = dds.partition_scheme_id \r\n    INNER JOIN sys.data_spaces targetspaces\r\n      ON targetspaces.data_space_id = dds.data_space_id\r\n) AS schemaTypeQuery\r\non schemas.data_space_id = schemaTypeQuery.partit_schema_id\r\nORDER BY schemas.name";

    /// <summary>
    /// Returns one row per destination data space of each partition scheme, naming the filegroup.
    /// ps is the same scheme joined again on data_space_id and supplies the name column. Rows sort
    /// by scheme name.
    /// </summary>
    public const string PartitionSchemeFilegroup = "SELECT\r\n  ps.name,\r\n  dataSpaces.name as filegroupName\r\nFROM sys.partition_schemes schemas WITH (NOLOCK)\r\nLEFT JOIN sys.destination_data_spaces data_spaces WITH (NOLOCK) ON data_spaces.partition_scheme_id = schemas.data_space_id\r\nLEFT JOIN sys.data_spaces dataSpaces WITH (NOLOCK) ON dataSpaces.data_space_id=data_spaces.data_space_id\r\nLEFT JOIN sys.partition_schemes AS ps ON schemas.data_space_id = ps.data_space_id\r\nORDER BY schemas.name";

    /// <summary>
    /// Lists server-level permissions with their state, permission name, grantee and grantor. Both
    /// principal joins are INNER, so a permission whose grantee or grantor principal is missing is
    /// dropped. Rows are sorted by grantee name.
    /// </summary>
    public const string ServerPermission = "SELECT\r\n  p.state,\r\n  p.permission_name,\r\n  sp.name AS target_name,\r\n  sp.name AS grantee,\r\n  ssp.name AS owner_name\r\nFROM sys.server_permissions p WITH (NOLOCK)\r\nINNER JOIN sys.server_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id\r\nINNER JOIN sys.server_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id\r\nORDER BY sp.name";

    /// <summary>
    /// Reads class 0 permissions from sys.database_permissions and names the target by LEFT JOINing
    /// sys.databases on major_id. The grantee is required by an INNER JOIN, while a missing grantor
    /// gives a NULL owner_name. Rows are sorted by grantee name.
    /// </summary>
    public const string DatabasePermission = "SELECT\r\n  p.state,\r\n  p.permission_name,\r\n  t.name as target_name,\r\n  sp.name AS grantee,\r\n  ssp.name AS owner_name\r\nFROM (SELECT * FROM sys.database_permissions WITH (NOLOCK) WHERE class = 0) AS p\r\nINNER JOIN sys.database_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id\r\nLEFT JOIN sys.databases t WITH (NOLOCK) ON t.database_id = p.major_id\r\nLEFT JOIN sys.database_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id\r\nORDER BY sp.name";

    /// <summary>
    /// Template for the permissions of one securable class. #class_id#, #view_name# and
    /// #column_name# are text tokens that must be replaced with a class number, a sys view name and
    /// that view's id column before the query runs: a view name of schemas and a column of
    /// schema_id would read sys.schemas t ON t.schema_id = p.major_id. Rows with major_id 0 are
    /// excluded, and the target join is INNER, so a permission whose target is not found is
    /// dropped.
    /// </summary>
    public const string Permission = "SELECT\r\n  p.state,\r\n  p.permission_name,\r\n  t.name as target_name,\r\n  sp.name AS grantee,\r\n  ssp.name AS owner_name\r\nFROM (SELECT * FROM sys.database_permissions WITH (NOLOCK) WHERE class = #class_id#) AS p\r\nINNER JOIN sys.database_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id\r\nINNER JOIN sys.#view_name# t WITH (NOLOCK) ON t.#column_name# = p.major_id\r\nLEFT JOIN sys.database_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id\r\nWHERE p.major_id > 0\r\nORDER BY sp.name";

    /// <summary>
    /// Reads class 1 permissions on objects with the object's schema and type. When minor_id names
    /// a column, the column is found by a LEFT JOIN on column_id, so object-wide grants have a NULL
    /// column_name. The object and schema joins are INNER, so a permission on an unknown object id
    /// is dropped. The WHERE clause keeps rows where either id is positive.
    /// </summary>
    public const string SchemaLevelObjectsPermission = "SELECT\r\n  p.state,\r\n  p.permission_name,\r\n  s.name as target_schema,\r\n  o.name as target_name,\r\n  o.type as target_type,\r\n  c.name as column_name,\r\n  sp.name AS grantee,\r\n  ssp.name AS owner_name\r\nFROM (SELECT * FROM sys.database_permissions WITH (NOLOCK) WHERE class = 1) AS p\r\nINNER JOIN sys.database_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id\r\nINNER JOIN sys.objects o WITH (NOLOCK) ON o.object_id = p.major_id\r\nINNER JOIN sys.schemas s WITH (NOLOCK) ON s.schema_id = o.schema_id\r\nLEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = p.major_id AND c.column_id = p.minor_id\r\nLEFT JOIN sys.database_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id\r\nWHERE p.major_id > 0 OR p.minor_id > 0\r\nORDER BY sp.name";

    /// <summary>
    /// The derived table has no class filter, so permissions of every class are read; the INNER
    /// JOIN of major_id to sys.types.user_type_id and the test major_id &gt; 0 decide which rows
    /// remain. schema_name comes from the type's schema_id, and rows are sorted by grantee name.
    /// </summary>
    public const string TypesPermission = "SELECT\r\n  p.state,\r\n  p.permission_name,\r\n  SCHEMA_NAME(t.schema_id) as schema_name,\r\n  t.name as target_name,\r\n  sp.name AS grantee,\r\n  ssp.name AS owner_name\r\nFROM (SELECT * FROM sys.database_permissions WITH (NOLOCK)) AS p\r\nINNER JOIN sys.database_principals sp WITH (NOLOCK) ON sp.principal_id = p.grantee_principal_id\r\nINNER JOIN sys.types t WITH (NOLOCK) ON t.user_type_id = p.major_id\r\nLEFT JOIN sys.database_principals ssp WITH (NOLOCK) ON ssp.principal_id = p.grantor_principal_id\r\nWHERE p.major_id > 0\r\nORDER BY sp.name";

    /// <summary>
    /// Reads procedures of xtype 'P' and 'RF' with status &gt;= 0 from sysobjects, taking flags
    /// from status bits cast to bit. uses_quoted_identifier is bit 1073741824 (0x40000000),
    /// uses_ansi_nulls is bit 536870912 (0x20000000) and is_recompiled is bit 4. routine_definition
    /// is NULL here; ProcedureDefinition2000 returns the text. principal_id is the owner uid.
    /// </summary>
    public const string Procedures2000 = "SELECT\r\n  sp.name AS routine_name,\r\n  ssp.name AS schema_name,\r\n  sp.crdate AS create_date,\r\n  sp.refdate AS modify_date,\r\n  sp.crdate AS create_date,\r\n  RTRIM(sp.xtype) AS type,\r\n  NULL AS routine_definition,\r\n  OBJECTPROPERTY(sp.id, 'IsEncrypted') encrypted,\r\n  CAST(sp.status & 1073741824 AS bit) AS uses_quoted_identifier,\r\n  CAST(sp.status & 536870912 AS bit) AS uses_ansi_nulls,\r\n  CAST(sp.status & 4 AS bit) AS is_recompiled,\r\n  sp.uid AS principal_id\r\nFROM\r\n  dbo.sysobjects AS sp WITH(NOLOCK)\r\nINNER JOIN\r\n  dbo.sysusers AS ssp WITH(NOLOCK)\r\n  ON ssp.uid = sp.uid\r\nWHERE\r\n  RTRIM(sp.xtype) IN ('P', 'RF') AND sp.status >= 0\r\nORDER BY\r\n  schema_name,\r\n  routine_name";

    /// <summary>
    /// Reads sys.procedures with T-SQL settings from sys.sql_modules and CLR details from
    /// sys.assembly_modules. For type 'PC' the assembly name, class, method and EXECUTE AS
    /// principal come from the assembly module; for other types they are NULL or come from
    /// sql_modules. Shipped procedures, and those with the microsoft_database_tools_support
    /// property at object level, are excluded. The dp join matches either EXECUTE AS principal, so
    /// execute_as is filled for both module kinds. Under is_2014 it adds uses_native_compilation
    /// and is_schema_bound.
    /// </summary>
    public const string Procedures2005 = "SELECT\r\n  p.name AS routine_name,\r\n  s.name AS schema_name,\r\n  p.create_date,\r\n  p.modify_date,\r\n  RTRIM(p.type) AS type,\r\n  sm.is_recompiled,\r\n  sm.uses_quoted_identifier,\r\n  sm.uses_ansi_nulls,\r\n#if(is_2014)#\r\n  sm.uses_native_compilation,\r\n  sm.is_schema_bound,\r\n#endif#\r\n  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,\r\n  CASE WHEN p.type = 'PC' THEN a.name ELSE NULL END AS assembly_name,\r\n  CASE WHEN p.type = 'PC' THEN am.assembly_class ELSE NULL END AS assembly_class,\r\n  CASE WHEN p.type = 'PC' THEN am.assembly_method ELSE NULL END AS assembly_method,\r\n  CASE WHEN p.type = 'PC' THEN am.execute_as_principal_id ELSE sm.execute_as_principal_id END AS execute_as_principal_id,\r\n  o.principal_id AS principal_id,\r\n  dp.name AS execute_as,\r\n  dp1.name AS principal_name\r\nFROM\r\n  sys.procedures AS p WITH(NOLOCK)\r\nLEFT JOIN \r\n  sys.schemas AS s WITH(NOLOCK)\r\n  ON p.schema_id = s.schema_id\r\nLEFT JOIN\r\n  sys.sql_modules AS sm WITH(NOLOCK)\r\n  ON p.object_id = sm.object_id\r\nLEFT JOIN\r\n  sys.assembly_modules AS am WITH(NOLOCK)\r\n  ON p.object_id = am.object_id\r\nLEFT JOIN\r\n  sys.assemblies AS a\r\n  ON a.assembly_id = am.assembly_id\r\nLEFT JOIN\r\n  sys.objects AS o WITH(NOLOCK)\r\n  ON sm.object_id = o.object_id\r\nLEFT JOIN\r\n  sys.database_principals AS dp WITH(NOLOCK)\r\n  ON sm.execute_as_principal_id = dp.principal_id OR am.execute_as_principal_id = dp.principal_id\r\nLEFT JOIN\r\n  sys.database_principals dp1 WITH(NOLOCK)\r\n  ON dp1.principal_id = o.principal_id\r\nWHERE\r\n  (CAST(CASE  WHEN p.is_ms_shipped = 1 then 1\r\n            WHEN (SELECT major_id FROM sys.extended_properties WHERE \r\n                  major_id = p.object_id AND minor_id = 0 AND class = 1 AND \r\n                  name = 'microsoft_database_tools_support') IS NOT NULL THEN 1\r\n            ELSE 0 END AS bit)=0)\r\nORDER BY\r\n  schema_name,\r\n  routine_name";

    /// <summary>
    /// Azure version of Procedures2005 with no assembly joins. The assembly columns and
    /// execute_as_principal_id are constant NULL, execute_as comes from sql_modules only, and only
    /// shipped procedures are excluded, with no tools-support property check. It also returns
    /// object_id, which Procedures2005 does not.
    /// </summary>
    public const string Procedure2005Azure = "SELECT\r\n  p.object_id AS object_id,\r\n  p.name AS routine_name,\r\n  s.name AS schema_name,\r\n  p.create_date,\r\n  p.modify_date,\r\n  RTRIM(p.type) AS type,\r\n  sm.is_recompiled,\r\n  sm.uses_quoted_identifier,\r\n  sm.uses_ansi_nulls,\r\n  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,\r\n  NULL AS assembly_name,\r\n  NULL AS assembly_class,\r\n  NULL AS assembly_method,\r\n  NULL AS execute_as_principal_id,\r\n  o.principal_id AS principal_id,\r\n  dp.name AS execute_as,\r\n  dp1.name AS principal_name\r\nFROM\r\n  sys.procedures AS p WITH(NOLOCK)\r\nLEFT JOIN \r\n  sys.schemas AS s WITH(NOLOCK)\r\n  ON p.schema_id = s.schema_id\r\nLEFT JOIN\r\n  sys.sql_modules AS sm WITH(NOLOCK)\r\n  ON p.object_id = sm.object_id\r\nLEFT JOIN\r\n  sys.objects AS o WITH(NOLOCK)\r\n  ON sm.object_id = o.object_id\r\nLEFT JOIN\r\n  sys.database_principals AS dp WITH(NOLOCK)\r\n  ON sm.execute_as_principal_id = dp.principal_id\r\nLEFT JOIN\r\n  sys.database_principals dp1 WITH(NOLOCK)\r\n  ON dp1.principal_id = o.principal_id\r\nWHERE\r\n  (CAST(CASE WHEN p.is_ms_shipped = 1 then 1 ELSE 0 END AS bit)=0)\r\nORDER BY\r\n  schema_name,\r\n  routine_name";

    /// <summary>
    /// Reads procedure parameters from syscolumns joined to syscomments. Only syscomments rows with
    /// colid = 1 are kept, so a parameter is not repeated for each later chunk of procedure text,
    /// and com.number supplies procedure_number. Types are LEFT JOINed, but the INNER JOIN from
    /// systypes to sysusers drops parameters with no type row. Rows sort by schema, procedure,
    /// procedure_number and colid.
    /// </summary>
    public const string ProcedureParameters2000 = "SELECT\r\n  ssp.name AS schema_name,\r\n  sp.name as procedure_name,\r\n  com.number AS procedure_number,\r\n  pm.name AS name,\r\n  u.name AS type_name,\r\n  pm.isoutparam AS is_output,\r\n  u.prec AS type_precision,\r\n  u.scale AS type_scale,\r\n  0 AS is_readonly,\r\n  null AS default_value,\r\n  s.name AS type_schema_name,\r\n  u.length as type_length,\r\n  CAST((CASE WHEN u.xusertype > 256 THEN 1 ELSE 0 END) AS bit) AS is_user_defined,\r\n  NULL AS xml_schema_collection,\r\n  NULL xml_schema_collection_schema,\r\n  0 AS is_xml_document\r\nFROM\r\n  dbo.syscolumns pm WITH(NOLOCK)\r\nLEFT JOIN\r\n  dbo.sysobjects sp WITH(NOLOCK)\r\n  ON pm.id = sp.id\r\nLEFT JOIN\r\n  dbo.syscomments com WITH(NOLOCK)\r\n  ON com.id = pm.id\r\nLEFT JOIN\r\n  dbo.sysusers AS ssp WITH(NOLOCK)\r\n  ON ssp.uid = sp.uid\r\nLEFT JOIN\r\n  dbo.systypes AS u WITH(NOLOCK)\r\n  ON u.xusertype = pm.xusertype\r\nINNER JOIN\r\n  dbo.sysusers AS s WITH(NOLOCK)\r\n  ON s.uid = u.uid\r\nWHERE\r\n  RTRIM(sp.xtype) IN ('P', 'RF')\r\n    AND sp.status > 0\r\n    AND com.colid = 1\r\nORDER BY\r\n  schema_name,\r\n  procedure_name,\r\n  procedure_number,\r\n  pm.colid;";

    /// <summary>
    /// UNION of two queries. The first reads the parameters of ordinary procedures from
    /// sys.parameters, with procedure_number fixed at 1; the second reads
    /// sys.numbered_procedure_parameters with each procedure's own number. Columns line up by
    /// position, so the second part's aliases (xml, xml_schema_name, isdocument) are ignored and
    /// the first part's names apply. UNION also removes duplicate rows. The shipped and
    /// tools-support test removes procedures, and pm.object_id IS NOT NULL drops procedures without
    /// parameters. ORDER BY applies to the combined result.
    /// </summary>
    public const string ProcedureParameters2005 = "SELECT\r\n  SCHEMA_NAME(p.schema_id) AS schema_name,\r\n  p.name as procedure_name,\r\n  1 as procedure_number,\r\n  pm.name AS name,\r\n  pm.is_output AS is_output,\r\n  t.name AS type_name,\r\n#if(is_2008)#\r\n  pm.is_readonly,\r\n#else#\r\n  0 AS is_readonly,\r\n#endif#\r\n  CAST(pm.default_value AS varchar) AS default_value,\r\n  t.precision AS type_precision,\r\n  pm.scale AS type_scale,\r\n  t.is_user_defined AS is_user_defined,\r\n  CASE WHEN t.name IN (N'nchar', N'nvarchar') AND pm.max_length <> -1 THEN pm.max_length / 2 ELSE pm.max_length END AS type_length,\r\n  ss.name AS type_schema_name,\r\n  CASE WHEN pm.xml_collection_id <> 0 THEN x.name ELSE null END AS xml_schema_collection,\r\n  CASE WHEN pm.xml_collection_id <> 0 THEN sss.name ELSE null END AS xml_schema_collection_schema,\r\n  pm.is_xml_document AS is_xml_document,\r\n  pm.parameter_id as param_id\r\nFROM sys.procedures AS p WITH(NOLOCK)\r\n  LEFT JOIN sys.parameters AS pm WITH(NOLOCK) ON p.object_id = pm.object_id\r\n  LEFT JOIN sys.types AS t WITH(NOLOCK) ON pm.user_type_id = t.user_type_id\r\n  LEFT JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id\r\n  LEFT JOIN sys.xml_schema_collections AS x ON x.xml_collection_id = pm.xml_collection_id\r\n  LEFT JOIN sys.schemas AS sss ON sss.schema_id = x.schema_id\r\nWHERE pm.object_id IS NOT NULL AND\r\n(CAST(CASE  WHEN p.is_ms_shipped = 1 then 1\r\n            WHEN (SELECT major_id FROM sys.extended_properties WHERE \r\n                  major_id = p.object_id AND minor_id = 0 AND class = 1 AND \r\n                  name = 'microsoft_database_tools_support') IS NOT NULL THEN 1\r\n            ELSE 0 END AS bit) = 0)\r\n\r\nUNION\r\n\r\nSELECT\r\n  SCHEMA_NAME(p.schema_id) AS schema_name,\r\n  p.name as procedure_name,\r\n  n.procedure_number,\r\n  npm.name,\r\n  npm.is_output,\r\n  t.name AS type_name,\r\n  0 AS is_readonly,\r\n  NULL AS default_value,\r\n  t.precision AS type_precision,\r\n  t.scale AS type_scale,\r\n  t.is_user_defined,\r\n  CASE WHEN t.name IN (N'nchar', N'nvarchar') THEN t.max_length / 2 ELSE t.max_length END AS type_length,\r\n  ss.name AS type_schema_name,\r\n  NULL AS xml,\r\n  NULL AS xml_schema_name,\r\n  NULL AS isdocument,\r\n  npm.parameter_id as param_id\r\nFROM sys.numbered_procedures AS n WITH(NOLOCK)\r\n  LEFT JOIN sys.numbered_procedure_parameters AS npm WITH(NOLOCK) ON n.object_id = npm.object_id\r\n  LEFT JOIN sys.types AS t WITH(NOLOCK) ON npm.user_type_id = t.user_type_id\r\n  LEFT JOIN sys.procedures AS p WITH(NOLOCK) ON n.object_id = p.object_id\r\n  INNER JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id\r\n\r\nORDER BY schema_name, procedure_name, param_id";

    /// <summary>
    /// Same UNION as ProcedureParameters2005, but the first part excludes only shipped procedures,
    /// with no tools-support property check. The numbered procedure half is unchanged.
    /// </summary>
    public const string ProcedureParameters2005Azure = "SELECT\r\n  SCHEMA_NAME(p.schema_id) AS schema_name,\r\n  p.name as procedure_name,\r\n  1 AS procedure_number,\r\n  pm.name AS name,\r\n  pm.is_output AS is_output,\r\n  t.name AS type_name,\r\n#if(is_2008)#\r\n  pm.is_readonly,\r\n#else#\r\n  0 AS is_readonly,\r\n#endif#\r\n  CAST(pm.default_value AS varchar) AS default_value,\r\n  t.precision AS type_precision,\r\n  pm.scale AS type_scale,\r\n  t.is_user_defined AS is_user_defined,\r\n  CASE WHEN t.name IN (N'nchar', N'nvarchar') AND pm.max_length <> -1 THEN pm.max_length / 2 ELSE pm.max_length END AS type_length,\r\n  ss.name AS type_schema_name,\r\n  CASE WHEN pm.xml_collection_id <> 0 THEN x.name ELSE null END AS xml_schema_collection,\r\n  CASE WHEN pm.xml_collection_id <> 0 THEN sss.name ELSE null END AS xml_schema_collection_schema,\r\n  pm.is_xml_document AS is_xml_document,\r\n  pm.parameter_id as param_id\r\nFROM sys.procedures AS p WITH(NOLOCK)\r\n  LEFT JOIN sys.parameters AS pm WITH(NOLOCK) ON p.object_id = pm.object_id\r\n  LEFT JOIN sys.types AS t WITH(NOLOCK) ON pm.user_type_id = t.user_type_id\r\n  LEFT JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id\r\n  LEFT JOIN sys.xml_schema_collections AS x ON x.xml_collection_id = pm.xml_collection_id\r\n  LEFT JOIN sys.schemas AS sss ON sss.schema_id = x.schema_id\r\nWHERE pm.object_id IS NOT NULL AND\r\n(CAST(CASE  WHEN p.is_ms_shipped = 1 then 1\r\n            ELSE 0 END AS bit) = 0)\r\n\r\nUNION\r\n\r\nSELECT\r\n  SCHEMA_NAME(p.schema_id) AS schema_name,\r\n  p.name as procedure_name,\r\n  n.procedure_number,\r\n  npm.name,\r\n  npm.is_output,\r\n  t.name AS type_name,\r\n  0 AS is_readonly,\r\n  NULL AS default_value,\r\n  t.precision AS type_precision,\r\n  t.scale AS type_scale,\r\n  t.is_user_defined,\r\n  CASE WHEN t.name IN (N'nchar', N'nvarchar') THEN t.max_length / 2 ELSE t.max_length END AS type_length,\r\n  ss.name AS type_schema_name,\r\n  NULL AS xml,\r\n  NULL AS xml_schema_name,\r\n  NULL AS isdocument,\r\n  npm.parameter_id as param_id\r\nFROM sys.numbered_procedures AS n WITH(NOLOCK)\r\n  LEFT JOIN sys.numbered_procedure_parameters AS npm WITH(NOLOCK) ON n.object_id = npm.object_id\r\n  LEFT JOIN sys.types AS t WITH(NOLOCK) ON npm.user_type_id = t.user_type_id\r\n  LEFT JOIN sys.procedures AS p WITH(NOLOCK) ON n.object_id = p.object_id\r\n  INNER JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id\r\n            \r\nORDER BY schema_name, procedure_name, param_id";

    /// <summary>
    /// Returns procedure text from syscomments as one row per stored chunk, each cast to
    /// varchar(4000), with procedure_number from com.number. Sorting by schema, name,
    /// procedure_number, then colid keeps the chunks in stored order, so concatenating them in row
    /// order rebuilds each procedure's text. The same xtype and status &gt;= 0 filter as
    /// Procedures2000 applies.
    /// </summary>
    public const string ProcedureDefinition2000 = "SELECT\r\n  ssp.name AS schema_name,\r\n  sp.name AS procedure_name,\r\n  com.text AS definition,\r\n  OBJECTPROPERTY(sp.id, 'IsEncrypted') encrypted,\r\n  com.number AS procedure_number\r\nFROM\r\n  dbo.sysobjects AS sp WITH(NOLOCK)\r\nINNER JOIN\r\n  (SELECT\r\n    id,\r\n    CAST(text AS varchar(4000)) AS text,\r\n    colid, number\r\n   FROM\r\n    dbo.syscomments WITH(NOLOCK)) AS com\r\n  ON com.id = sp.id\r\nINNER JOIN\r\n  dbo.sysusers AS ssp WITH(NOLOCK)\r\n  ON ssp.uid = sp.uid\r\nWHERE\r\n  RTRIM(sp.xtype) IN ('P', 'RF') AND sp.status >= 0\r\nORDER BY\r\n  ssp.name,\r\n  sp.name,\r\n  procedure_number,\r\n  com.colid";

    /// <summary>
    /// Returns the whole definition of each procedure through OBJECT_DEFINITION, which is NULL for
    /// encrypted modules, with the IsEncrypted flag set to 0 when NULL. It excludes shipped
    /// procedures and those with the object-level microsoft_database_tools_support property, using
    /// the same test as Procedures2005, so both results cover the same procedures.
    /// </summary>
    public const string ProcedureMainDefinition2005 = "SELECT\r\n    s.name AS schema_name\r\n  , p.name AS procedure_name\r\n  , OBJECT_DEFINITION(p.object_id) AS definition\r\n  , COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted\r\nFROM sys.procedures p WITH (NOLOCK)\r\nLEFT JOIN sys.schemas s WITH (NOLOCK) ON p.schema_id = s.schema_id\r\nWHERE\r\n  (CAST(CASE  \r\n            WHEN p.is_ms_shipped = 1 then 1\r\n            WHEN (\r\n                SELECT \r\n                    major_id \r\n                FROM sys.extended_properties \r\n                WHERE \r\n                  major_id = p.object_id \r\n                  AND minor_id = 0 \r\n                  AND class = 1 \r\n                  AND name = 'microsoft_database_tools_support') IS NOT NULL\r\n                THEN 1\r\n                ELSE 0 \r\n          END AS bit) = 0)\r\nORDER BY\r\n  schema_name,\r\n  procedure_name";

    /// <summary>
    /// Azure version of ProcedureMainDefinition2005 that excludes only shipped procedures, like
    /// Procedure2005Azure.
    /// </summary>
    public const string ProcedureMainDefinition2005Azure = "SELECT\r\n    s.name AS schema_name\r\n  , p.name AS procedure_name\r\n  , OBJECT_DEFINITION(p.object_id) AS definition\r\n  , COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted\r\nFROM sys.procedures p WITH (NOLOCK)\r\nLEFT JOIN sys.schemas s WITH (NOLOCK) ON p.schema_id = s.schema_id\r\nWHERE (CAST(CASE WHEN p.is_ms_shipped = 1 then 1 ELSE 0 END AS bit) = 0)\r\nORDER BY\r\n  schema_name,\r\n  procedure_name";

    /// <summary>
    /// Reads the text of numbered procedures from sys.numbered_procedures. The procedure and schema
    /// are LEFT JOINed, so a row whose object id has no procedure keeps NULL names. Rows are sorted
    /// by schema, procedure and number. The text is the same as ProcedureNumberedDefinition2005.
    /// </summary>
    public const string ProcedureNumberedDefinition2005Azure = "SELECT\r\n  n.object_id AS object_id,\r\n  procedure_number,\r\n  definition,\r\n  s.name AS schema_name,\r\n  p.name AS procedure_name,\r\n  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted\r\nFROM\r\n  sys.numbered_procedures AS n WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.procedures AS p WITH(NOLOCK)\r\n  ON n.object_id = p.object_id\r\nLEFT JOIN\r\n  sys.schemas AS s WITH(NOLOCK)\r\n  ON p.schema_id = s.schema_id\r\nORDER BY\r\n  schema_name,\r\n  procedure_name,\r\n  procedure_number";

    /// <summary>
    /// Same text as ProcedureNumberedDefinition2005Azure. procedure_number and definition are
    /// unqualified, and they resolve to sys.numbered_procedures because neither sys.procedures nor
    /// sys.schemas has columns with those names.
    /// </summary>
    public const string ProcedureNumberedDefinition2005 = "SELECT\r\n  n.object_id AS object_id,\r\n  procedure_number,\r\n  definition,\r\n  s.name AS schema_name,\r\n  p.name AS procedure_name,\r\n  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted\r\nFROM\r\n  sys.numbered_procedures AS n WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.procedures AS p WITH(NOLOCK)\r\n  ON n.object_id = p.object_id\r\nLEFT JOIN\r\n  sys.schemas AS s WITH(NOLOCK)\r\n  ON p.schema_id = s.schema_id\r\nORDER BY\r\n  schema_name,\r\n  procedure_name,\r\n  procedure_number";

    /// <summary>
    /// Lists sysusers rows with issqlrole or isapprole set to 1, and finds the owner by joining
    /// altuid to another sysusers row. That join is INNER, so a role whose altuid has no row is
    /// dropped. default_schema_name is constant NULL.
    /// </summary>
    public const string Role2000 = "SELECT\r\n  rl.name AS name,\r\n  NULL AS default_schema_name,\r\n  ou.name AS principal_name,\r\n  rl.isapprole AS is_application\r\nFROM dbo.sysusers AS rl WITH (NOLOCK)\r\n  INNER JOIN dbo.sysusers ou WITH (NOLOCK) ON ou.uid = rl.altuid\r\nWHERE rl.issqlrole = 1 OR rl.isapprole = 1\r\nORDER BY rl.name";

    /// <summary>
    /// Lists principals of type 'R' and 'A', with is_application 1 for 'A'. The owner is LEFT
    /// JOINed on owning_principal_id, so it can be NULL. Rows are sorted by principal name.
    /// </summary>
    public const string Role2005 = "SELECT\r\n  p.name AS name,\r\n  p.default_schema_name AS default_schema_name,\r\n  owners.name AS principal_name,\r\n  CASE WHEN RTRIM(p.type) = 'A' THEN 1 ELSE 0 END AS is_application\r\nFROM sys.database_principals p WITH(NOLOCK)\r\n  LEFT JOIN sys.database_principals AS owners WITH(NOLOCK) ON p.owning_principal_id = owners.principal_id\r\nWHERE RTRIM(p.type) in ('R', 'A')\r\nORDER BY p.name";

    /// <summary>
    /// Returns one row per database role membership, with the role's and member's names and types.
    /// Both sides are INNER JOINed to sys.database_principals, so a membership with a missing
    /// principal is dropped. is_application is 1 when the role's type is 'A'.
    /// </summary>
    public const string RoleMembersDatabase = "SELECT\r\n  p.name AS role_name,\r\n  dp.name AS member_name,\r\n  p.type AS role_type,\r\n  dp.type AS member_type,\r\n  CASE WHEN RTRIM(p.type) = 'A' THEN 1 ELSE 0 END AS is_application\r\nFROM sys.database_role_members AS srm  WITH (NOLOCK)\r\nINNER JOIN sys.database_principals AS p WITH (NOLOCK) ON srm.role_principal_id = p.principal_id\r\nINNER JOIN sys.database_principals AS dp WITH (NOLOCK) ON srm.member_principal_id = dp.principal_id\r\nORDER BY \r\n  p.name, \r\n  dp.name";

    /// <summary>
    /// Server-level counterpart of RoleMembersDatabase over sys.server_role_members and
    /// sys.server_principals, without the is_application column.
    /// </summary>
    public const string RoleMembersServer = "SELECT\r\n  p.name AS role_name,\r\n  dp.name AS member_name,\r\n  p.type AS role_type,\r\n  dp.type AS member_type\r\nFROM sys.server_role_members AS srm  WITH (NOLOCK)\r\nINNER JOIN sys.server_principals AS p WITH (NOLOCK) ON srm.role_principal_id = p.principal_id\r\nINNER JOIN sys.server_principals AS dp WITH (NOLOCK) ON srm.member_principal_id = dp.principal_id\r\nORDER BY \r\n  p.name, \r\n  dp.name";

    /// <summary>
    /// Lists rules from sysobjects, selected by the IsRule property rather than by type, with the
    /// rule text from a LEFT JOIN to syscomments. A rule stored in several chunks gives one row per
    /// chunk, and a rule with no text row gives NULL.
    /// </summary>
    public const string Rules2000 = "SELECT\r\n  schemas.name AS schema_name,\r\n  o.name AS rule_name,\r\n  dfn.text AS bound_object_expression\r\nFROM sysobjects AS o WITH (NOLOCK)\r\nINNER JOIN dbo.sysusers AS schemas WITH(NOLOCK) ON schemas.uid = o.uid\r\nLEFT JOIN dbo.syscomments AS dfn WITH(NOLOCK) ON dfn.id = o.id\r\nWHERE OBJECTPROPERTY(o.id, N'IsRule') != 0\r\nORDER BY schemas.name, o.name";

    /// <summary>
    /// Lists objects of type 'R' with their definition from sys.sql_modules through a LEFT JOIN,
    /// ordered by schema, then rule name.
    /// </summary>
    public const string Rules2005 = "SELECT\r\n  schemas.name AS schema_name,\r\n  o.name AS rule_name,\r\n  dfn.definition AS bound_object_expression\r\nFROM sys.objects AS o WITH (NOLOCK)\r\nINNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON schemas.schema_id = o.schema_id\r\nLEFT JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON dfn.object_id = o.object_id\r\nWHERE RTRIM(o.type) = 'R'\r\nORDER BY schemas.name, o.name";

    /// <summary>
    /// Returns the names of sysusers rows whose status is not 0, sorted by name, as the schema
    /// list.
    /// </summary>
    public const string Schemas2000 = "SELECT\r\n  name \r\nFROM dbo.sysusers WITH(NOLOCK)\r\nWHERE status != 0\r\nORDER BY name";

    /// <summary>
    /// Lists schemas with the owning principal's name. The comma join with its condition in WHERE
    /// acts as an inner join, so schemas owned by principals whose type is not 'S', 'U', 'R' or 'A'
    /// are left out.
    /// </summary>
    public const string Schemas2005 = "SELECT\r\n  s.name,\r\n  p.name AS principal_name\r\nFROM sys.schemas s WITH(NOLOCK), sys.database_principals p WITH(NOLOCK)\r\nWHERE s.principal_id = p.principal_id AND RTRIM(p.type) IN ('S','U','R','A')\r\nORDER BY s.name";

    /// <summary>
    /// Lists registered search property lists with their owner. The owner is LEFT JOINed, so a
    /// missing principal gives NULL. Rows are sorted by list name.
    /// </summary>
    public const string SearchPropertyList = "SELECT\r\n  pl.name,\r\n  p.name AS owner\r\nFROM \r\n  sys.registered_search_property_lists AS pl WITH (NOLOCK)\r\nLEFT JOIN \r\n  sys.database_principals p WITH(NOLOCK) ON p.principal_id = pl.principal_id\r\nORDER BY pl.name";

    /// <summary>
    /// Returns every registered search property with its list name, integer id, name, property set
    /// GUID and description. The INNER JOIN drops properties whose list is missing, and rows are
    /// sorted by list name only.
    /// </summary>
    public const string SearchProperties = "SELECT\r\n  rpl.name as list_name,\r\n  rp.property_int_id,\r\n  rp.property_name,\r\n  rp.property_set_guid,\r\n  rp.property_description\r\nFROM \r\n  sys.registered_search_properties AS rp WITH (NOLOCK)\r\nINNER JOIN \r\n  sys.registered_search_property_lists AS rpl WITH (NOLOCK) ON rp.property_list_id = rpl.property_list_id\r\nORDER BY \r\n  rpl.name";

    /// <summary>
    /// Returns each sequence with its settings and current_value, plus its type name and type
    /// schema through INNER JOINs, so a sequence whose type or type schema row is missing is
    /// dropped; the owner is LEFT JOINed. type_length is the raw max_length in bytes, with no
    /// halving, and type_precision comes from the sequence rather than the type.
    /// </summary>
    public const string Sequence = "SELECT\r\n  sq.name,\r\n  schemas.name AS schema_name,\r\n  p.name as owner,\r\n  sq.start_value,\r\n  sq.increment,\r\n  sq.minimum_value,\r\n  sq.maximum_value,\r\n  sq.is_cycling,\r\n  sq.is_cached,\r\n  sq.cache_size,\r\n  sq.current_value,\r\n  tSchemas.name as type_schema_name,\r\n  types.name as type_name,\r\n  types.scale as type_scale,\r\n  types.is_user_defined,\r\n  types.max_length as type_length,\r\n  sq.precision as type_precision\r\nFROM \r\n  sys.sequences AS sq WITH (NOLOCK)\r\nINNER JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = sq.schema_id\r\nINNER JOIN sys.types AS types WITH (NOLOCK) ON types.user_type_id = sq.user_type_id\r\nINNER JOIN sys.schemas AS tSchemas WITH (NOLOCK) ON tSchemas.schema_id = types.schema_id\r\nLEFT JOIN sys.database_principals p WITH(NOLOCK) ON p.principal_id = sq.principal_id\r\nORDER BY schemas.name, sq.name";

    /// <summary>
    /// Lists message types with an id above 65535, with their owner, validation setting and XML
    /// schema collection and its schema. These come from LEFT JOINs and are NULL when not set. Rows
    /// are sorted by message_type_id.
    /// </summary>
    public const string MessageType = "SELECT\r\n  mt.name,\r\n  p.name AS owner,\r\n  mt.validation,\r\n  x.name AS xml_schema_collection,\r\n  s.name AS xml_schema_name\r\nFROM sys.service_message_types as mt WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals as p WITH(NOLOCK)\r\n  ON p.principal_id = mt.principal_id\r\nLEFT JOIN sys.xml_schema_collections as x WITH(NOLOCK)\r\n  ON mt.xml_collection_id = x.xml_collection_id\r\nLEFT JOIN sys.schemas as s WITH(NOLOCK)\r\n  ON x.schema_id = s.schema_id\r\nWHERE\r\n  mt.message_type_id > 65535\r\nORDER BY\r\n  mt.message_type_id";

    /// <summary>
    /// Lists service contracts with an id above 65535 and their owner, ordered by
    /// service_contract_id.
    /// </summary>
    public const string Contract = "SELECT\r\n  sc.service_contract_id,\r\n  sc.name,\r\n  p.name AS owner\r\nFROM\r\n  sys.service_contracts AS sc WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals as p WITH(NOLOCK)\r\n  ON p.principal_id = sc.principal_id\r\nWHERE\r\n  sc.service_contract_id > 65535\r\nORDER BY\r\n  sc.service_contract_id";

    /// <summary>
    /// Returns one row per message type used by each contract with an id above 65535, with flags
    /// for the sending side. The message type is LEFT JOINed, so a missing type gives a NULL name.
    /// Rows are sorted by contract id, then message type name; the contract order is the same as in
    /// Contract.
    /// </summary>
    public const string ContractMessages = "SELECT\r\n  cmu.is_sent_by_initiator,\r\n  cmu.is_sent_by_target,\r\n  mt.name AS message_type_name,\r\n  sc.name\r\nFROM\r\n  sys.service_contract_message_usages AS cmu WITH(NOLOCK)\r\nLEFT JOIN sys.service_message_types as mt WITH(NOLOCK)\r\n  ON cmu.message_type_id = mt.message_type_id\r\nINNER JOIN sys.service_contracts AS sc\r\n  ON sc.service_contract_id = cmu.service_contract_id\r\nWHERE\r\n  cmu.service_contract_id > 65535\r\nORDER BY\r\n  cmu.service_contract_id, mt.name";

    /// <summary>
    /// Lists non-shipped queues with their activation settings, EXECUTE AS user and schema. The
    /// filegroup is found by going from the queue to its internal table through
    /// sys.internal_tables.parent_object_id, then to that table's index with index_id below 2, and
    /// then to the filegroup with that index's data_space_id. is_poison_message_handling_enabled is
    /// added only under is_2008R2, and its trailing comma is inside the block. Rows are sorted by
    /// object_id.
    /// </summary>
    public const string Queue = "SELECT\r\n  q.name,\r\n  q.is_enqueue_enabled,\r\n  q.is_receive_enabled,\r\n  q.is_retention_enabled,\r\n  q.max_readers,\r\n  q.is_activation_enabled,\r\n  q.activation_procedure,\r\n#if(is_2008R2)#\r\n  q.is_poison_message_handling_enabled,\r\n#endif#\r\n  p.name AS execution_user_name,\r\n  s.name AS schema_name,\r\n  fg.name AS filegroup_name,\r\n  fg.is_default\r\nFROM sys.service_queues AS q WITH(NOLOCK)\r\nINNER JOIN sys.schemas AS s WITH(NOLOCK)\r\n  ON q.schema_id = s.schema_id\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON q.execute_as_principal_id = p.principal_id\r\nLEFT JOIN sys.database_principals pr WITH(NOLOCK)\r\n  ON pr.principal_id = q.principal_id\r\nLEFT JOIN sys.data_spaces ds WITH (NOLOCK)\r\n  ON q.object_id = ds.data_space_id\r\nLEFT JOIN sys.internal_tables AS it WITH(NOLOCK)\r\n  ON q.object_id = it.parent_object_id\r\nLEFT JOIN sys.indexes AS ind WITH(NOLOCK)\r\n  ON ind.object_id = it.object_id and ind.index_id < 2\r\nLEFT JOIN sys.filegroups AS fg WITH(NOLOCK)\r\n  ON fg.data_space_id = ind.data_space_id\r\nWHERE q.is_ms_shipped = 0\r\nORDER BY q.object_id";

    /// <summary>
    /// Lists services with an id above 65535, with their owner, queue and queue schema, all through
    /// LEFT JOINs, so any missing piece is NULL. The query has no ORDER BY.
    /// </summary>
    public const string Service = "SELECT\r\n  s.service_id,\r\n  s.name,\r\n  p.name AS owner,\r\n  q.name AS queue_name,\r\n  sc.name AS queue_schema\r\nFROM\r\n  sys.services AS s WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = s.principal_id\r\nLEFT JOIN sys.service_queues AS q WITH(NOLOCK)\r\n  ON q.object_id = s.service_queue_id\r\nLEFT JOIN sys.schemas as sc WITH(NOLOCK)\r\n  ON q.schema_id = sc.schema_id\r\nWHERE\r\n  s.service_id > 65535";

    /// <summary>
    /// Returns one row per contract used by each service with an id above 65535. The contract is
    /// INNER JOINed, so unknown contracts are dropped, while the service is LEFT JOINed. Rows are
    /// sorted by service id, then contract name.
    /// </summary>
    public const string ServiceContracts = "SELECT\r\n  ss.name AS service_name,\r\n  c.name AS contract_name\r\nFROM\r\n  sys.service_contract_usages AS scu WITH(NOLOCK)\r\nINNER JOIN sys.service_contracts as c WITH(NOLOCK)\r\n  ON scu.service_contract_id = c.service_contract_id\r\nLEFT JOIN sys.services AS ss\r\n  ON ss.service_id = scu.service_id\r\nWHERE\r\n  scu.service_id > 65535\r\nORDER BY\r\n  scu.service_id, c.name";

    /// <summary>
    /// Lists routes with their addresses, broker instance and owner. lifetime is the DATEDIFF in
    /// seconds from the route's lifetime, cast to datetime, to the current UTC time. A lifetime 60
    /// seconds ahead gives -60, a past one a positive count, and a NULL lifetime gives NULL.
    /// </summary>
    public const string Route = "SELECT\r\n  r.route_id,\r\n  r.name,\r\n  r.remote_service_name,\r\n  r.broker_instance,\r\n  DATEDIFF(\"s\", CAST(r.lifetime AS DATETIME), GETUTCDATE()) as lifetime,\r\n  r.address,\r\n  r.mirror_address,\r\n  p.name AS owner\r\nFROM\r\n  sys.routes AS r WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals as p WITH(NOLOCK)\r\n  ON p.principal_id = r.principal_id\r\nORDER BY\r\n  r.route_id";

    /// <summary>
    /// Lists conversation priorities with an id above 65535, naming their contract and local
    /// service through LEFT JOINs, so a missing one gives a NULL name. Rows are sorted by contract
    /// id.
    /// </summary>
    public const string BrokerPriority = "SELECT\r\n  cp.name,\r\n  cp.remote_service_name,\r\n  cp.priority,\r\n  sc.name AS contract_name,\r\n  s.name AS local_service_name\r\nFROM sys.conversation_priorities AS cp WITH(NOLOCK)\r\nLEFT JOIN sys.service_contracts AS sc WITH(NOLOCK)\r\n  ON sc.service_contract_id = cp.service_contract_id\r\nLEFT JOIN sys.services AS s WITH(NOLOCK)\r\n  ON s.service_id = cp.local_service_id\r\nWHERE cp.priority_id > 65535\r\nORDER BY cp.service_contract_id";

    /// <summary>
    /// Lists remote service bindings with an id above 65535, with their anonymous flag, owner and
    /// remote principal; both principals are LEFT JOINed. Rows are sorted by binding id.
    /// </summary>
    public const string RemoteServiceBinding = "SELECT\r\n  rsb.name,\r\n  rsb.remote_service_name,\r\n  rsb.is_anonymous_on,\r\n  p1.name AS owner,\r\n  p2.name AS remote_principal_name\r\nFROM sys.remote_service_bindings AS rsb WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals as p1 WITH(NOLOCK)\r\n  ON p1.principal_id = rsb.principal_id\r\nLEFT JOIN sys.database_principals as p2 WITH(NOLOCK)\r\n  ON p2.principal_id = rsb.remote_principal_id\r\nWHERE rsb.remote_service_binding_id > 65535\r\nORDER BY rsb.remote_service_binding_id";

    /// <summary>
    /// Returns rows of sys.crypt_properties and treats major_id as either an object or an assembly.
    /// object_name is the object name when one is found and the assembly name otherwise, and type
    /// becomes 'ASM' when no object matches. The certificate or asymmetric key is picked through
    /// LEFT JOINs guarded by crypt_type, and crypto_name prefers the certificate.
    /// password_specified is 1 when the chosen one's private key encryption type is 'PW'.
    /// schema_name is set only for objects.
    /// </summary>
    public const string Signature = "SELECT\r\n  cp.crypt_type,\r\n  COALESCE(o.name, a.name) AS object_name,\r\n  CASE WHEN o.name IS NOT NULL THEN s.name ELSE NULL END AS schema_name,\r\n  COALESCE(o.type, 'ASM') AS type,\r\n  CASE WHEN c.name IS NOT NULL THEN c.name ELSE ask.name END AS crypto_name,\r\n  CASE WHEN (CASE WHEN c.name IS NOT NULL THEN c.pvt_key_encryption_type ELSE ask.pvt_key_encryption_type END) = 'PW' THEN 1 ELSE 0 END AS password_specified\r\nFROM\r\n  sys.crypt_properties AS cp WITH(NOLOCK)\r\nLEFT JOIN sys.objects AS o WITH(NOLOCK)\r\n  ON o.object_id = cp.major_id\r\nLEFT OUTER JOIN sys.assemblies a\r\n  ON a.assembly_id = cp.major_id\r\nLEFT JOIN sys.schemas AS s WITH(NOLOCK)\r\n  ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.asymmetric_keys AS ask WITH(NOLOCK)\r\n  ON (cp.crypt_type = 'SPVA' OR cp.crypt_type = 'CPVA') AND (ask.thumbprint = cp.thumbprint)\r\nLEFT JOIN sys.certificates AS c WITH(NOLOCK)\r\n  ON (cp.crypt_type = 'SPVC' OR cp.crypt_type = 'CPVC') AND (c.thumbprint = cp.thumbprint)\r\nORDER BY schema_name, object_name";

    /// <summary>
    /// Reads sysindexes entries with indid from 1 to 254 for objects whose RTRIM-ed type equals
    /// {0}, which must be a single quoted code. no_recompute is status bit 16777216 (0x1000000)
    /// cast to bit. is_user_created and is_auto come from INDEXPROPERTY. Rows are sorted by owner,
    /// object and entry name.
    /// </summary>
    public const string Statistics2000 = "SELECT\r\n  USER_NAME(o.uid) AS schema_name,\r\n  o.name AS parent_name,\r\n  s.name AS statistic_name,\r\n  CAST(s.status & 16777216 AS bit) AS no_recompute,\r\n  INDEXPROPERTY(s.id, s.name, 'IsStatistics') AS is_user_created,\r\n  INDEXPROPERTY(s.id, s.name, 'IsAutoStatistics') AS is_auto\r\nFROM\r\n  dbo.sysobjects AS o WITH(NOLOCK)\r\nINNER JOIN\r\n  dbo.sysindexes AS s WITH(NOLOCK)\r\n  ON (s.indid > 0 AND indid < 255) AND (s.id = o.id)\r\nWHERE RTRIM(o.type) = {0}\r\nORDER BY USER_NAME(o.uid), o.name, s.name";

    /// <summary>
    /// Reads sys.stats for non-shipped objects whose RTRIM-ed type equals the single quoted code in
    /// {0}. The derived table works out schema_name once per object before the join. last_updated
    /// comes from STATS_DATE. filter_definition is added under is_2008 and is_incremental under
    /// is_2014. Rows are sorted by schema, object and statistic name.
    /// </summary>
    public const string Statistics = "SELECT\r\n    schema_name\r\n  , o.name AS parent_name\r\n  , s.name AS statistic_name\r\n  , s.no_recompute AS no_recompute\r\n  , s.user_created AS is_user_created\r\n  , STATS_DATE(s.object_id, s.stats_id) AS last_updated\r\n#if(is_2008)#\r\n  , s.filter_definition AS filter_definition\r\n#endif#\r\n#if(is_2014)#\r\n  , s.is_incremental\r\n#endif#\r\nFROM (\r\n  SELECT\r\n      object_id\r\n    , name\r\n    , SCHEMA_NAME(schema_id) AS schema_name\r\n  FROM sys.objects WITH (NOLOCK)\r\n  WHERE is_ms_shipped = 0 AND RTRIM(type) = {0}\r\n  ) o\r\nJOIN sys.stats s WITH(NOLOCK) ON s.object_id = o.object_id\r\nORDER BY schema_name, o.name, s.name";

    /// <summary>
    /// Returns the columns of each sysindexes entry with indid from 1 to 254 for non-shipped
    /// objects whose RTRIM-ed type equals {0}, joined through sysindexkeys to syscolumns. Columns
    /// of one entry are sorted by colid.
    /// </summary>
    public const string StatisticsColumns2000 = "SELECT\r\n    USER_NAME(o.uid) AS schema_name\r\n  , o.name AS object_name\r\n  , s.name AS statistic_name\r\n  , c.name column_name\r\nFROM\r\n  dbo.sysobjects AS o WITH(NOLOCK)\r\nINNER JOIN\r\n  dbo.sysindexes AS s WITH(NOLOCK)\r\n  ON (s.indid > 0 AND indid < 255) AND (s.id = o.id)\r\nINNER JOIN\r\n  dbo.sysindexkeys AS ik WITH(NOLOCK)\r\n  ON ik.indid = CAST(s.indid AS int) AND ik.id = s.id\r\nINNER JOIN\r\n  dbo.syscolumns AS c WITH(NOLOCK)\r\n  ON c.id = ik.id and c.colid = ik.colid\r\nWHERE OBJECTPROPERTY(o.id, 'IsMSShipped') = 0 AND RTRIM(o.type) = {0}\r\nORDER BY\r\n  schema_name,\r\n  object_name,\r\n  statistic_name,\r\n  c.colid";

    /// <summary>
    /// Returns each column of every statistic on non-shipped objects of the type in {0}; is_backup
    /// chooses between RTRIM(type) = {0} and a direct comparison. Sorting by stats_column_id keeps
    /// the columns of one statistic in their defined order, after the same schema, object and
    /// statistic keys that Statistics uses.
    /// </summary>
    public const string StatisticsColumns = "SELECT\r\n    schema_name\r\n  , o.name AS object_name\r\n  , s.name AS statistic_name\r\n  , c.name AS column_name\r\nFROM (\r\n  SELECT \r\n      object_id\r\n    , name\r\n    , SCHEMA_NAME(schema_id) AS schema_name\r\n  FROM sys.objects o WITH (NOLOCK)\r\n  WHERE is_ms_shipped = 0\r\n#if(is_backup)#\r\n    AND RTRIM(type) = {0}\r\n#else#\r\n    AND type = {0}\r\n#endif#\r\n  ) o\r\nJOIN sys.stats s WITH(NOLOCK) ON s.object_id = o.object_id\r\nJOIN sys.stats_columns sc WITH(NOLOCK) ON sc.stats_id = s.stats_id AND sc.object_id = s.object_id\r\nJOIN sys.columns c WITH(NOLOCK) ON o.object_id = c.object_id AND c.column_id = sc.column_id\r\nORDER BY\r\n  schema_name,\r\n  object_name,\r\n  statistic_name,\r\n  sc.stats_column_id";

    /// <summary>
    /// Lists synonyms with their schema, the base object name as written, and the base object's
    /// type from OBJECTPROPERTYEX BaseType. Rows are sorted by schema, then synonym name.
    /// </summary>
    public const string Synonym = "SELECT\r\n  syn.name,\r\n  schemas.name AS schema_name,\r\n  syn.base_object_name,\r\n  OBJECTPROPERTYEX(syn.object_id, N'BaseType') AS base_object_type\r\nFROM sys.synonyms AS syn WITH (NOLOCK)\r\nINNER JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = syn.schema_id\r\nORDER BY schemas.name, syn.name";

    /// <summary>
    /// Joins sysobjects to sysindexes rows with indid below 2 for the data filegroup and, through a
    /// derived table, to rows with indid 255 for the text filegroup. Each default flag is bit 16 of
    /// the filegroup status and is 0 when no filegroup matches. is_system_table adds IsMSShipped
    /// and IsSystemTable, so an object that is both reports 2.
    /// </summary>
    public const string Tables2000 = "SELECT \r\n  result_objects.name AS table_name, \r\n  USER_NAME(result_objects.uid) AS schema_name,\r\n  result_objects.crdate AS create_date,\r\n  result_objects.refdate AS modify_date,\r\n  f.groupname AS filegroup,\r\n  COALESCE(CAST(f.status & 16 AS bit), 0) filegroup_default,\r\n  tf.groupname AS text_filegroup,\r\n  COALESCE(CAST(tf.status & 16 AS bit), 0) AS text_filegroup_default,\r\n  (OBJECTPROPERTY(result_objects.id, 'IsMSShipped') + OBJECTPROPERTY(result_objects.id, 'IsSystemTable')) AS is_system_table\r\nFROM\r\n  dbo.sysobjects AS result_objects WITH(NOLOCK)\r\n  LEFT JOIN dbo.sysindexes AS i WITH(NOLOCK) ON i.id = result_objects.id AND i.indid < 2\r\n  LEFT JOIN dbo.sysfilegroups AS f WITH(NOLOCK) ON i.groupid = f.groupid\r\nLEFT JOIN (\r\n  SELECT\r\n    i.id,\r\n    f.groupname,\r\n    f.status\r\n  FROM\r\n    dbo.sysfilegroups AS f WITH(NOLOCK)\r\n    INNER JOIN dbo.sysindexes AS i WITH(NOLOCK) ON i.groupid = f.groupid\r\n  WHERE i.indid = 255\r\n) AS tf\r\n  ON result_objects.id = tf.id\r\nORDER BY\r\n  schema_name,\r\n  table_name";

    /// <summary>
    /// Returns user tables with the data space of their index 0 or 1. The filegroup columns are
    /// filled when that space is a filegroup ('FG'), and partition_scheme when it is a partition
    /// scheme ('PS'); each is blank otherwise. partition_column comes from index_columns with
    /// partition_ordinal above 0. The LOB filegroup and the FILESTREAM filegroup or scheme are
    /// looked up by their data space ids, with empty names and a default flag of 1 when absent.
    /// </summary>
    public const string Tables2005 = "SELECT\r\n  o.name AS table_name\r\n  , s.name AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , isnull(ti.name, '') AS text_filegroup\r\n  , isnull(ti.is_default, 1) AS text_filegroup_default\r\n  , CASE WHEN dsix.type = 'FG' THEN dsix.name ELSE '' END AS filegroup\r\n  , CASE WHEN dsix.type = 'FG' THEN dsix.is_default ELSE 0 END AS filegroup_default\r\n  , CASE WHEN dsix.type = 'PS' THEN dsix.name ELSE '' END AS partition_scheme\r\n  , isnull(c.name, '') AS partition_column\r\n  , isnull(fg.name, '') AS filestream_filegroup\r\n  , isnull(fps.name, '') AS filestream_partition_scheme\r\n  , isnull(fg.is_default, 1) AS filestream_filegroup_default\r\n  , isnull(dp.name, '') AS principal_name \r\n  , o.is_ms_shipped AS is_system_table\r\nFROM sys.tables o WITH(NOLOCK)\r\nJOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id\r\nLEFT JOIN sys.filegroups fg WITH (NOLOCK) ON o.filestream_data_space_id = fg.data_space_id\r\nLEFT JOIN sys.filegroups ti WITH (NOLOCK) ON o.lob_data_space_id = ti.data_space_id\r\nLEFT JOIN sys.partition_schemes fps WITH (NOLOCK) ON o.filestream_data_space_id = fps.data_space_id\r\nLEFT JOIN sys.indexes i WITH (NOLOCK) ON i.object_id = o.object_id AND i.index_id IN (0, 1)\r\nLEFT JOIN sys.data_spaces dsix WITH (NOLOCK) ON dsix.data_space_id = i.data_space_id\r\nLEFT JOIN sys.index_columns ic WITH (NOLOCK) ON ic.partition_ordinal > 0\r\n  AND ic.index_id = i.index_id\r\n  AND ic.object_id = o.object_id\r\nLEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = ic.object_id AND c.column_id = ic.column_id\r\nORDER BY\r\n  schema_name,\r\n  table_name";

    /// <summary>
    /// Azure version that returns only names, dates, owner and is_system_table, with no storage
    /// columns. principal_name is an empty string when the owner is unknown.
    /// </summary>
    public const string Tables2005Azure = "SELECT\r\n  o.name AS table_name\r\n  , s.name AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , isnull(dp.name, '') AS principal_name\r\n  , o.is_ms_shipped AS is_system_table\r\nFROM sys.tables o WITH(NOLOCK)\r\nJOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id\r\nORDER BY\r\n  schema_name,\r\n  table_name";

    /// <summary>
    /// Tables2005 plus lock_escalation as description text, and change tracking flags from a LEFT
    /// JOIN to sys.change_tracking_tables. change_tracking is 1 for a table with a row there,
    /// because its non-zero object_id cast to bit gives 1, and 0 otherwise. track_columns_updated
    /// defaults to 0.
    /// </summary>
    public const string Tables2008 = "SELECT\r\n  o.name AS table_name\r\n  , s.name AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , isnull(ti.name, '') AS text_filegroup\r\n  , isnull(ti.is_default, 1) AS text_filegroup_default\r\n  , CASE WHEN dsix.type = 'FG' THEN dsix.name ELSE '' END AS filegroup\r\n  , CASE WHEN dsix.type = 'FG' THEN dsix.is_default ELSE 0 END AS filegroup_default\r\n  , CASE WHEN dsix.type = 'PS' THEN dsix.name ELSE '' END AS partition_scheme\r\n  , isnull(c.name, '') AS partition_column\r\n  , isnull(fg.name, '') AS filestream_filegroup\r\n  , isnull(fps.name, '') AS filestream_partition_scheme\r\n  , isnull(fg.is_default, 1) AS filestream_filegroup_default\r\n  , isnull(dp.name, '') AS principal_name \r\n  , o.lock_escalation_desc AS lock_escalation\r\n  , CAST(isnull(ctt.object_id, 0) AS BIT) AS change_tracking\r\n  , CAST(isnull(ctt.is_track_columns_updated_on,0) AS BIT) AS track_columns_updated \r\n  , o.is_ms_shipped AS is_system_table\r\nFROM sys.tables o WITH(NOLOCK)\r\nJOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id\r\nLEFT JOIN sys.filegroups fg WITH (NOLOCK) ON o.filestream_data_space_id = fg.data_space_id\r\nLEFT JOIN sys.filegroups ti WITH (NOLOCK) ON o.lob_data_space_id = ti.data_space_id\r\nLEFT JOIN sys.partition_schemes fps WITH (NOLOCK) ON o.filestream_data_space_id = fps.data_space_id\r\nLEFT JOIN sys.indexes i WITH (NOLOCK) ON i.object_id = o.object_id AND i.index_id IN (0, 1)\r\nLEFT JOIN sys.data_spaces dsix WITH (NOLOCK) ON dsix.data_space_id = i.data_space_id\r\nLEFT JOIN sys.index_columns ic WITH (NOLOCK) ON ic.partition_ordinal > 0\r\n  AND ic.index_id = i.index_id\r\n  AND ic.object_id = o.object_id\r\nLEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = ic.object_id AND c.column_id = ic.column_id\r\nLEFT JOIN sys.change_tracking_tables ctt WITH (NOLOCK) ON ctt.object_id = o.object_id\r\nORDER BY\r\n  schema_name,\r\n  table_name";

    /// <summary>
    /// Azure version of Tables2008: Tables2005Azure plus lock_escalation.
    /// </summary>
    public const string Tables2008Azure = "SELECT\r\n  o.name AS table_name\r\n  , s.name AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , isnull(dp.name, '') AS principal_name\r\n  , o.lock_escalation_desc AS lock_escalation\r\n  , o.is_ms_shipped AS is_system_table\r\nFROM sys.tables o WITH(NOLOCK)\r\nJOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id\r\nORDER BY\r\n  schema_name,\r\n  table_name";

    /// <summary>
    /// A single text for both platforms. The FileTable columns (directory name, filename collation,
    /// is_enabled), the storage columns and the change tracking flags, together with the joins they
    /// need, sit inside #if(!is_azure)# blocks. The index and partition column joins are outside
    /// those blocks, so they run on Azure too, although their columns are not selected there.
    /// FileTable columns are NULL for ordinary tables because sys.filetables is LEFT JOINed.
    /// </summary>
    public const string Tables2012 = "SELECT\r\n  o.name AS table_name\r\n  , s.name AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , isnull(dp.name, '') AS principal_name\r\n  , o.lock_escalation_desc AS lock_escalation\r\n#if(!is_azure)#\r\n  , f.directory_name \r\n  , f.filename_collation_name AS filename_collation\r\n  , f.is_enabled \r\n  , isnull(ti.name, '') AS text_filegroup \r\n  , isnull(ti.is_default, 1) AS text_filegroup_default \r\n  , CASE WHEN dsix.type = 'FG' THEN dsix.name ELSE '' END AS filegroup\r\n  , CASE WHEN dsix.type = 'FG' THEN dsix.is_default ELSE 0 END AS filegroup_default\r\n  , CASE WHEN dsix.type = 'PS' THEN dsix.name ELSE '' END AS partition_scheme\r\n  , isnull(c.name, '') AS partition_column\r\n  , isnull(fg.name, '') AS filestream_filegroup\r\n  , isnull(fps.name, '') AS filestream_partition_scheme\r\n  , isnull(fg.is_default, 1) AS filestream_filegroup_default\r\n  , CAST(ISNULL(ctt.object_id, 0) AS BIT) AS change_tracking\r\n  , CAST(ISNULL(ctt.is_track_columns_updated_on,0) AS BIT) AS track_columns_updated\r\n#endif#\r\n  , o.is_ms_shipped AS is_system_table\r\nFROM sys.tables o WITH(NOLOCK)\r\nJOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.indexes i WITH (NOLOCK) ON i.object_id = o.object_id AND i.index_id IN (0, 1)\r\nLEFT JOIN sys.index_columns ic WITH (NOLOCK) ON ic.partition_ordinal > 0\r\n  AND ic.index_id = i.index_id\r\n  AND ic.object_id = o.object_id\r\nLEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = ic.object_id AND c.column_id = ic.column_id\r\nLEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id\r\n#if(!is_azure)#\r\nLEFT JOIN sys.filegroups fg WITH (NOLOCK) ON o.filestream_data_space_id = fg.data_space_id\r\nLEFT JOIN sys.filegroups ti WITH (NOLOCK) ON o.lob_data_space_id = ti.data_space_id\r\nLEFT JOIN sys.partition_schemes fps WITH (NOLOCK) ON o.filestream_data_space_id = fps.data_space_id\r\nLEFT JOIN sys.data_spaces dsix WITH (NOLOCK) ON dsix.data_space_id = i.data_space_id\r\nLEFT JOIN sys.change_tracking_tables ctt WITH (NOLOCK) ON ctt.object_id = o.object_id\r\nLEFT JOIN sys.filetables f WITH (NOLOCK) ON f.object_id = o.object_id\r\n#endif#\r\nORDER BY\r\n  schema_name,\r\n  table_name";

    /// <summary>
    /// LEFT JOINs a derived table that holds the storage rows of index 0 or 1 of each table
    /// (for_memory_optimized 0), plus one extra row flagged 1 with an empty name and type. A disk
    /// table matches its own storage rows; a memory-optimized table matches only the extra row, so
    /// its filegroup, partition scheme and partition column come back blank. durability and
    /// is_memory_optimized are returned as stored.
    /// </summary>
    public const string Tables2014WithMemoryOptimized = "SELECT\r\n  o.name AS table_name\r\n  , s.name AS schema_name\r\n  , f.directory_name \r\n  , f.filename_collation_name AS filename_collation\r\n  , f.is_enabled \r\n  , o.create_date\r\n  , o.modify_date\r\n  , o.is_memory_optimized AS is_memory_optimized\r\n  , o.durability AS [durability]\r\n  , isnull(ti.name, '') AS text_filegroup \r\n  , isnull(ti.is_default, 1) AS text_filegroup_default \r\n  , CASE WHEN dsix.dsix_type = 'FG' THEN dsix.dsix_name ELSE '' END AS filegroup \r\n  , CASE WHEN dsix.dsix_type = 'FG' THEN dsix.dsix_is_default ELSE '' END AS filegroup_default\r\n  , CASE WHEN dsix.dsix_type = 'PS' THEN dsix.dsix_name ELSE '' END AS partition_scheme\r\n  , isnull(dsix.c_name, '') AS partition_column\r\n  , isnull(fg.name, '') AS filestream_filegroup \r\n  , isnull(fps.name, '') AS filestream_partition_scheme \r\n  , isnull(fg.is_default, 1) AS filestream_filegroup_default\r\n  , isnull(dp.name, '') AS principal_name\r\n  , o.lock_escalation_desc AS lock_escalation\r\n  , CAST(ISNULL(ctt.object_id, 0) AS BIT) AS change_tracking\r\n  , CAST(ISNULL(ctt.is_track_columns_updated_on,0) AS BIT) AS track_columns_updated\r\n  , o.is_ms_shipped AS is_system_table\r\nFROM sys.tables o WITH(NOLOCK)\r\nJOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id\r\nLEFT JOIN sys.filegroups fg WITH (NOLOCK) ON o.filestream_data_space_id = fg.data_space_id\r\nLEFT JOIN sys.filegroups ti WITH (NOLOCK) ON o.lob_data_space_id = ti.data_space_id\r\nLEFT JOIN sys.partition_schemes fps WITH (NOLOCK) ON o.filestream_data_space_id = fps.data_space_id\r\nLEFT JOIN\r\n  (SELECT\r\n    0 for_memory_optimized,\r\n    i.object_id,\r\n    i.index_id index_id,\r\n    dsix.type dsix_type,\r\n    dsix.name dsix_name,\r\n    dsix.is_default dsix_is_default,\r\n    c.name AS c_name\r\n  FROM (SELECT * FROM sys.indexes WITH (NOLOCK) WHERE index_id IN (0,1)) i\r\n  LEFT JOIN sys.data_spaces dsix WITH (NOLOCK) ON dsix.data_space_id = i.data_space_id\r\n  LEFT JOIN sys.index_columns ic WITH (NOLOCK) ON ic.partition_ordinal > 0\r\n    AND ic.index_id = i.index_id\r\n    AND ic.object_id = i.object_id\r\n  LEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = ic.object_id AND c.column_id = ic.column_id\r\n  UNION SELECT TOP 1 1,0,0,'','',0,''\r\n  ) dsix\r\n  ON (dsix.object_id = o.object_id AND o.is_memory_optimized = 0 AND dsix.for_memory_optimized = 0) OR\r\n    (o.is_memory_optimized = 1 AND dsix.for_memory_optimized = 1)\r\nLEFT JOIN sys.change_tracking_tables ctt WITH (NOLOCK) ON ctt.object_id = o.object_id\r\nLEFT JOIN sys.filetables f WITH (NOLOCK) ON f.object_id = o.object_id\r\nORDER BY\r\n  schema_name,\r\n  table_name";

    /// <summary>
    /// Lists user table types with their schema, sorted by schema, then type name. Their columns,
    /// constraints and indexes are read by the TableType queries that follow.
    /// </summary>
    public const string UserTableType = "SELECT\r\n  t.name AS name,\r\n  s.name AS schema_name\r\nFROM\r\n  sys.table_types AS t WITH(NOLOCK)\r\nINNER JOIN\r\n  sys.schemas AS s WITH(NOLOCK)\r\n  ON t.schema_id = s.schema_id\r\nORDER BY\r\n  s.name,\r\n  t.name";

    /// <summary>
    /// Has the column set of Columns with is_sparse and is_xml_column_set always included, but the
    /// rows come from sys.table_types: each type's columns sit under its type_table_object_id,
    /// which the INNER JOIN matches to c.object_id, and o.name is the type name. There is no {0}
    /// type filter. type_length halves nchar and nvarchar lengths except -1, so nchar(5) with
    /// max_length 10 reports 5.
    /// </summary>
    public const string TableTypeColumns = "SELECT\r\n    schemas.name AS schema_name\r\n  , o.name AS object_name\r\n  , c.name AS column_name\r\n  , c.precision AS type_precision\r\n  , c.scale AS type_scale\r\n  , CAST(CASE WHEN TYPE_NAME(c.system_type_id) IN ('nchar', 'nvarchar') AND c.max_length != -1 THEN c.max_length / 2 ELSE c.max_length END AS int) AS type_length\r\n  , x.name AS xml_schema_collection\r\n  , SCHEMA_NAME(x.schema_id) AS xml_schema_collection_schema\r\n  , c.is_xml_document\r\n  , c.is_filestream\r\n  , c.is_nullable\r\n  , c.is_rowguidcol\r\n  , ISNULL(i.is_not_for_replication, 0) AS is_not_for_replication\r\n  , c.is_identity\r\n  , c.collation_name AS collation\r\n  , ISNULL(TYPE_NAME(c.system_type_id), t.name) AS type_name\r\n  , t.name AS user_type\r\n  , s.name AS type_schema_name\r\n  , CASE WHEN t.name = 'sysname' THEN 1 ELSE t.is_user_defined END AS is_user_defined\r\n  , r.name AS rule_name\r\n  , SCHEMA_NAME(r.schema_id) AS rule_schema_name\r\n  , CASE WHEN dc.name IS NULL AND defaults.name IS NOT NULL THEN 1 ELSE 0 END AS is_bound_default\r\n  , COALESCE(dc.name, defaults.name) AS default_name\r\n  , SCHEMA_NAME(defaults.schema_id) AS default_schema_name\r\n  , i.seed_value AS identity_seed\r\n  , i.increment_value AS identity_increment\r\n  , i.last_value AS current_identity_seed\r\n  , c.is_computed\r\n  , com.is_persisted\r\n  , com.definition AS computed_text\r\n  , ISNULL(ix.is_unique, 0) AS is_unique\r\n  , ISNULL(ix.is_primary_key, 0) AS is_primary_key\r\n  , c.is_sparse\r\n  , c.is_column_set AS is_xml_column_set\r\nFROM sys.columns c WITH (NOLOCK)\r\n  INNER JOIN sys.table_types o WITH (NOLOCK) ON o.type_table_object_id = c.object_id\r\n  INNER JOIN sys.schemas schemas WITH (NOLOCK) ON o.schema_id = schemas.schema_id\r\n  LEFT JOIN sys.types t WITH (NOLOCK) ON c.user_type_id = t.user_type_id\r\n  LEFT JOIN sys.xml_schema_collections x WITH (NOLOCK) ON c.xml_collection_id = x.xml_collection_id\r\n  LEFT JOIN sys.objects r WITH (NOLOCK) ON r.object_id = c.rule_object_id\r\n  LEFT JOIN sys.default_constraints dc WITH (NOLOCK) ON c.default_object_id = dc.object_id AND c.column_id = dc.parent_column_id\r\n  LEFT JOIN sys.objects AS defaults WITH (NOLOCK) ON c.default_object_id = defaults.object_id AND defaults.parent_object_id = 0\r\n  LEFT JOIN sys.computed_columns com WITH (NOLOCK) ON com.column_id = c.column_id AND com.object_id = c.object_id\r\n  LEFT JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id\r\n  LEFT JOIN sys.identity_columns i WITH (NOLOCK) ON i.object_id = c.object_id AND i.column_id = c.column_id\r\n  LEFT JOIN (\r\n    SELECT\r\n        ic.object_id\r\n      , ic.column_id\r\n      , COUNT(i.is_unique) AS is_unique\r\n      , COUNT(i.is_primary_key) AS is_primary_key\r\n    FROM (SELECT * FROM sys.indexes WITH (NOLOCK) WHERE is_unique = 1 AND index_id > 0 AND is_hypothetical = 0) i\r\n      INNER JOIN sys.index_columns ic WITH (NOLOCK) ON i.object_id = ic.object_id AND i.index_id = ic.index_id\r\n    GROUP BY ic.object_id, ic.column_id\r\n  ) ix ON ix.object_id = c.object_id AND ix.column_id = c.column_id\r\nORDER BY schemas.name, o.name, c.column_id";

    /// <summary>
    /// Returns check constraints declared on table types, matched through type_table_object_id. The
    /// column join is INNER, so only constraints whose parent_column_id names a column of the type
    /// are returned; unlike CheckConstraints, a constraint with no matching column is dropped.
    /// is_system follows the is_2012 and not is_azure rule.
    /// </summary>
    public const string TableTypeCheckConstraints = "SELECT\r\n  schemas.name AS schema_name,\r\n  cols.name AS column_name,\r\n  o.name AS parent_name,\r\n  c.name AS name,\r\n  is_system_named,\r\n  is_not_for_replication,\r\n  is_disabled,\r\n  is_not_trusted,\r\n  definition AS check_definition\r\n#if(is_2012&&!is_azure)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.check_constraints AS c WITH(NOLOCK)\r\n  INNER JOIN sys.table_types AS o WITH(NOLOCK) ON c.parent_object_id = o.type_table_object_id\r\n  INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON o.schema_id = schemas.schema_id\r\n  INNER JOIN sys.columns AS cols ON cols.column_id = c.parent_column_id AND cols.object_id = c.parent_object_id\r\n#if(is_2012&&!is_azure)#\r\n  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id\r\n#endif#\r\nORDER BY\r\n  schema_name, parent_name";

    /// <summary>
    /// Returns default constraints on table types, matched through type_table_object_id, with the
    /// column from an INNER JOIN. The constraint, schema and parent object ids are returned as
    /// well. is_system follows the same flag rule, and rows sort by schema and type name only.
    /// </summary>
    public const string TableTypeDefaultConstraints = "SELECT\r\n  schemas.name AS schema_name,\r\n  o.name AS parent_name,\r\n  c.name AS name,\r\n  c.object_id AS object_id,\r\n  c.schema_id,\r\n  c.parent_object_id,\r\n  is_system_named,\r\n  col.name AS column_name,\r\n  definition AS default_definition\r\n#if(is_2012&&!is_azure)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.default_constraints AS c WITH(NOLOCK)\r\n  INNER JOIN sys.table_types AS o WITH(NOLOCK) ON c.parent_object_id = o.type_table_object_id\r\n  INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON o.schema_id = schemas.schema_id\r\n  INNER JOIN sys.columns col WITH (NOLOCK) ON col.object_id = c.parent_object_id AND col.column_id = c.parent_column_id\r\n#if(is_2012&&!is_azure)#\r\n  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id\r\n#endif#\r\nORDER BY\r\n  schema_name, parent_name";

    /// <summary>
    /// Returns the indexes of table types with the constraint type from sys.key_constraints, or
    /// 'IX' when the index has no key constraint, in which case is_system_named is 0. no_recompute
    /// from the matching stats row defaults to 0, and filter_definition is always selected. The
    /// INNER JOIN to sys.objects requires the type's table object to exist there.
    /// </summary>
    public const string TableTypeIndexConstraints = "SELECT\r\n    s.name AS schema_name\r\n  , t.name AS parent_name\r\n  , i.name\r\n  , RTRIM(COALESCE(k.type, 'IX')) AS type\r\n  , CAST(COALESCE(k.is_system_named, 0) AS bit) AS is_system_named\r\n  , i.is_disabled\r\n  , i.is_unique\r\n  , i.is_unique_constraint\r\n  , i.type AS index_type\r\n  , i.is_padded\r\n  , i.fill_factor\r\n  , i.ignore_dup_key\r\n  , isnull(st.no_recompute, 0) AS is_statistic_no_recompute\r\n  , i.filter_definition\r\n  , i.allow_row_locks\r\n  , i.allow_page_locks\r\n#if(is_2012&&!is_azure)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.indexes i WITH (NOLOCK)\r\n  INNER JOIN sys.table_types AS t WITH(NOLOCK) ON i.object_id = t.type_table_object_id\r\n  INNER JOIN sys.objects o WITH (NOLOCK) ON o.object_id = t.type_table_object_id\r\n  INNER JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id\r\n  LEFT JOIN sys.key_constraints k WITH (NOLOCK) ON k.parent_object_id = i.object_id AND k.unique_index_id = i.index_id\r\n  LEFT JOIN sys.stats st WITH (NOLOCK) ON st.stats_id = i.index_id AND st.object_id = i.object_id\r\n#if(is_2012&&!is_azure)#\r\n  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = k.parent_object_id AND fsd.object_id = k.object_id\r\n#endif#\r\nWHERE\r\n  i.index_id > 0 AND i.is_hypothetical = 0\r\nORDER BY\r\n  schema_name, parent_name, name";

    /// <summary>
    /// Returns the key and included columns of indexes on table types, filtered and ordered like
    /// IndexColumns2005 but with no {0} filter and with the type name as object_name.
    /// </summary>
    public const string TableTypeIndexColumns = "SELECT\r\n    s.name AS schema_name\r\n  , t.name AS object_name\r\n  , i.name AS index_name\r\n  , clmns.name AS column_name\r\n  , ic.is_descending_key AS is_descending\r\n  , CASE WHEN ic.partition_ordinal = 0 THEN 0 ELSE 1 END AS is_partitioning_column\r\n  , ic.is_included_column AS is_included_column\r\nFROM sys.table_types t WITH (NOLOCK)\r\n  INNER JOIN (SELECT * FROM sys.indexes WITH (NOLOCK) WHERE index_id > 0 AND is_hypothetical = 0) i ON i.object_id = t.type_table_object_id\r\n  INNER JOIN (SELECT * FROM sys.index_columns WITH (NOLOCK) WHERE column_id > 0) ic ON ic.index_id = CAST(i.index_id AS int) AND ic.object_id = i.object_id\r\n  INNER JOIN sys.columns clmns WITH (NOLOCK) ON clmns.object_id = ic.object_id AND clmns.column_id = ic.column_id\r\n  INNER JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id\r\nORDER BY\r\n  s.name, t.name, i.name, i.index_id, ic.key_ordinal, ic.index_column_id";

    /// <summary>
    /// Reads triggers from sysobjects whose parent object has a type in {0} and status above 0. The
    /// flags come from OBJECTPROPERTY; each Exec* property gives 1 or 0 for disabled, instead-of,
    /// after, and the delete, insert and update events. Dates, definition and execute_as are NULL,
    /// and parent_class is the constant 1. The syscomments join keeps only colid 1 rows, and its
    /// text column is not selected.
    /// </summary>
    public const string TableTriggers2000 = "SELECT\r\n  st.name AS schema_name,\r\n  t.name AS trigger_name,\r\n  po.name AS parent_object_name,\r\n  po.type AS parent_object_type,\r\n  t.parent_obj AS parent_id,\r\n  NULL AS create_date,\r\n  NULL AS modify_date,\r\n  CAST(1 AS tinyint) AS parent_class,\r\n  t.type,\r\n  NULL AS trigger_definition,\r\n  NULL AS execute_as,\r\n  OBJECTPROPERTY(t.id, 'ExecIsTriggerDisabled') AS is_disabled,\r\n  OBJECTPROPERTY(t.id, 'ExecIsTriggerNotForRepl') AS is_not_for_replication,\r\n  OBJECTPROPERTY(t.id, 'ExecIsInsteadOfTrigger') AS is_instead_of_trigger,\r\n  OBJECTPROPERTY(t.id, 'ExecIsDeleteTrigger') AS del_event,\r\n  OBJECTPROPERTY(t.id, 'ExecIsInsertTrigger') AS ins_event,\r\n  OBJECTPROPERTY(t.id, 'ExecIsUpdateTrigger') AS upd_event,\r\n  OBJECTPROPERTY(t.id, 'ExecIsAfterTrigger') AS after_tr,\r\n  OBJECTPROPERTY(t.id, 'IsEncrypted') AS encrypted,\r\n  CAST(COALESCE(OBJECTPROPERTYEX(t.id, 'IsQuotedIdentOn'),1) AS bit) AS uses_quoted_identifier,\r\n  CAST(OBJECTPROPERTY(t.id, 'ExecIsAnsiNullsOn') AS bit) AS uses_ansi_nulls,\r\n  t.uid AS principal_id\r\nFROM dbo.sysobjects AS t WITH(NOLOCK)\r\n  INNER JOIN dbo.sysusers AS st WITH(NOLOCK) ON t.uid = st.uid\r\n  INNER JOIN (SELECT * FROM dbo.sysobjects WITH(NOLOCK) \r\n              WHERE RTRIM(type) IN ({0}) AND status > 0\r\n    ) AS po\r\n    ON po.id = t.parent_obj\r\n  LEFT JOIN (SELECT id, CAST(text AS varchar(4000)) AS text, colid FROM dbo.syscomments WHERE colid = 1) AS c ON t.id = c.id\r\nWHERE t.type = 'TR'\r\nORDER BY st.name, t.name, c.colid";

    /// <summary>
    /// Reads table-level triggers (parent_class 1) on objects whose RTRIM-ed type is in {0}. The
    /// module joins depend on the trigger type: 'TR' triggers get their definition from
    /// sys.sql_modules, and 'TA' triggers get their assembly, class and method from
    /// sys.assembly_modules. encrypted is 1 when no definition was found. execute_as_principal_id
    /// takes the assembly module's value first. The text is the same as TableTriggers2005 except
    /// for indentation.
    /// </summary>
    public const string TableTriggersBackup = "SELECT\r\n    SCHEMA_NAME(o.schema_id) AS schema_name\r\n    , t.name AS trigger_name\r\n    , o.name AS parent_object_name\r\n    , RTRIM(o.type) AS parent_object_type\r\n    , t.parent_id\r\n    , t.create_date\r\n    , t.modify_date\r\n    , t.parent_class\r\n    , t.type\r\n    , sm.definition AS trigger_definition\r\n    , CAST(CASE WHEN sm.definition IS NULL THEN 1 ELSE 0 END AS BIT) AS encrypted\r\n    , am.assembly_class\r\n    , am.assembly_method\r\n    , a.name AS assembly_name\r\n    , isnull(am.execute_as_principal_id, sm.execute_as_principal_id) AS execute_as_principal_id\r\n    , sm.uses_quoted_identifier\r\n    , sm.uses_ansi_nulls\r\n    , t.is_disabled\r\n    , t.is_instead_of_trigger\r\n    , t.is_not_for_replication\r\n    , p.name AS execute_as\r\n    , OBJECTPROPERTY(t.object_id, 'ExecIsDeleteTrigger') AS del_event\r\n    , OBJECTPROPERTY(t.object_id, 'ExecIsInsertTrigger') AS ins_event\r\n    , OBJECTPROPERTY(t.object_id, 'ExecIsUpdateTrigger') AS upd_event\r\n    , OBJECTPROPERTY(t.object_id, 'ExecIsAfterTrigger') AS after_tr\r\n    , o.principal_id\r\nFROM sys.triggers t WITH(NOLOCK)\r\nJOIN sys.objects o WITH(NOLOCK) ON o.object_id = t.parent_id\r\nLEFT JOIN sys.sql_modules sm WITH(NOLOCK) ON sm.object_id = t.object_id AND t.type = 'TR' \r\nLEFT JOIN sys.assembly_modules am WITH(NOLOCK) ON am.object_id = t.object_id AND t.type = 'TA'\r\nLEFT JOIN sys.assemblies a WITH(NOLOCK) ON a.assembly_id = am.assembly_id\r\nLEFT JOIN sys.database_principals p WITH(NOLOCK) ON p.principal_id = am.execute_as_principal_id OR p.principal_id = sm.execute_as_principal_id\r\nWHERE RTRIM(o.type) IN ({0}) AND parent_class = 1\r\nORDER BY schema_name, trigger_name";

    /// <summary>
    /// Same query as TableTriggersBackup. The event flags come from OBJECTPROPERTY for each
    /// trigger, and the principal join matches either module's EXECUTE AS principal id.
    /// </summary>
    public const string TableTriggers2005 = "SELECT\r\n      SCHEMA_NAME(o.schema_id) AS schema_name\r\n    , t.name AS trigger_name\r\n    , o.name AS parent_object_name\r\n    , RTRIM(o.type) AS parent_object_type\r\n    , t.parent_id\r\n    , t.create_date\r\n    , t.modify_date\r\n    , t.parent_class\r\n    , t.type\r\n    , sm.definition AS trigger_definition\r\n    , CAST(CASE WHEN sm.definition IS NULL THEN 1 ELSE 0 END AS BIT) AS encrypted\r\n    , am.assembly_class\r\n    , am.assembly_method\r\n    , a.name AS assembly_name\r\n    , isnull(am.execute_as_principal_id, sm.execute_as_principal_id) AS execute_as_principal_id\r\n    , sm.uses_quoted_identifier\r\n    , sm.uses_ansi_nulls\r\n    , t.is_disabled\r\n    , t.is_instead_of_trigger\r\n    , t.is_not_for_replication\r\n    , p.name AS execute_as\r\n    , OBJECTPROPERTY(t.object_id, 'ExecIsDeleteTrigger') AS del_event\r\n    , OBJECTPROPERTY(t.object_id, 'ExecIsInsertTrigger') AS ins_event\r\n    , OBJECTPROPERTY(t.object_id, 'ExecIsUpdateTrigger') AS upd_event\r\n    , OBJECTPROPERTY(t.object_id, 'ExecIsAfterTrigger') AS after_tr\r\n    , o.principal_id\r\nFROM sys.triggers t WITH(NOLOCK)\r\nJOIN sys.objects o WITH(NOLOCK) ON o.object_id = t.parent_id\r\nLEFT JOIN sys.sql_modules sm WITH(NOLOCK) ON sm.object_id = t.object_id AND t.type = 'TR' \r\nLEFT JOIN sys.assembly_modules am WITH(NOLOCK) ON am.object_id = t.object_id AND t.type = 'TA'\r\nLEFT JOIN sys.assemblies a WITH(NOLOCK) ON a.assembly_id = am.assembly_id\r\nLEFT JOIN sys.database_principals p WITH(NOLOCK) ON p.principal_id = am.execute_as_principal_id OR p.principal_id = sm.execute_as_principal_id\r\nWHERE RTRIM(o.type) IN ({0}) AND parent_class = 1\r\nORDER BY schema_name, trigger_name";

    /// <summary>
    /// Azure version without assembly joins: assembly_name is NULL, execute_as comes from
    /// sql_modules only, and both the trigger type and the parent type are RTRIM-ed. encrypted is 1
    /// only for 'TR' triggers with no definition. The line starting with -- inside the string is a
    /// T-SQL comment that ends at its line break, so the server ignores it.
    /// </summary>
    public const string TableTriggersAzure = "SELECT\r\n  schemas.name AS schema_name,\r\n  triggers.name AS trigger_name,\r\n  objects.name AS parent_object_name,\r\n  RTRIM(objects.type) AS parent_object_type,\r\n  triggers.parent_id AS parent_id,\r\n  triggers.create_date AS create_date,\r\n  triggers.modify_date AS modify_date,\r\n  triggers.parent_class AS parent_class,\r\n  RTRIM(triggers.type) AS type,\r\n  CASE WHEN triggers.type = 'TR' THEN sql_modules.definition ELSE NULL END AS trigger_definition,\r\n--  COALESCE(OBJECTPROPERTY(triggers.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,\r\n  CASE WHEN triggers.type = 'TR' AND sql_modules.definition IS NULL THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END AS encrypted, \r\n  NULL AS assembly_name,\r\n  sql_modules.execute_as_principal_id,\r\n  sql_modules.uses_quoted_identifier AS uses_quoted_identifier,\r\n  sql_modules.uses_ansi_nulls AS uses_ansi_nulls,\r\n  triggers.is_disabled AS is_disabled,\r\n  triggers.is_instead_of_trigger AS is_instead_of_trigger,\r\n  triggers.is_not_for_replication AS is_not_for_replication,\r\n  principals.name AS execute_as,\r\n  OBJECTPROPERTY(triggers.object_id, 'ExecIsDeleteTrigger') AS del_event,\r\n  OBJECTPROPERTY(triggers.object_id, 'ExecIsInsertTrigger') AS ins_event,\r\n  OBJECTPROPERTY(triggers.object_id, 'ExecIsUpdateTrigger') AS upd_event,\r\n  OBJECTPROPERTY(triggers.object_id, 'ExecIsAfterTrigger') AS after_tr,\r\n  objects.principal_id AS principal_id\r\nFROM sys.triggers AS triggers WITH(NOLOCK)\r\n  INNER JOIN sys.objects AS objects WITH(NOLOCK) ON objects.object_id = triggers.parent_id\r\n  INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON schemas.schema_id = objects.schema_id\r\n  LEFT JOIN sys.sql_modules AS sql_modules WITH(NOLOCK) ON sql_modules.object_id = triggers.object_id\r\n  LEFT JOIN sys.database_principals AS principals WITH(NOLOCK) ON principals.principal_id = sql_modules.execute_as_principal_id\r\nWHERE RTRIM(objects.type) IN ({0}) AND parent_class = 1\r\nORDER BY schema_name, trigger_name";

    /// <summary>
    /// Returns, for each trigger on an object whose type is in {0}, which events it fires on and
    /// whether it is set to fire first or last for each, all as OBJECTPROPERTY results. The INNER
    /// JOIN to the parent sysobjects row drops triggers whose parent is missing.
    /// </summary>
    public const string TriggerOrder2000 = "SELECT\r\n  users.name AS schema_name,\r\n  objects.name AS trigger_name,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsInsertTrigger')      as is_insert,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsUpdateTrigger')      as is_update,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsDeleteTrigger')      as is_delete,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsFirstInsertTrigger') as is_first_insert,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsLastInsertTrigger')  as is_last_insert,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsFirstUpdateTrigger') as is_first_update,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsLastUpdateTrigger')  as is_last_update,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsFirstDeleteTrigger') as is_first_delete,\r\n  OBJECTPROPERTY(objects.id, 'ExecIsLastDeleteTrigger')  as is_last_delete\r\nFROM dbo.sysobjects as objects WITH(NOLOCK)\r\n  INNER JOIN dbo.sysusers AS users WITH(NOLOCK) ON objects.uid = users.uid\r\n  INNER JOIN dbo.sysobjects AS owners WITH(NOLOCK) ON owners.id = objects.parent_obj\r\nWHERE\r\n  objects.type = 'TR' AND RTRIM(owners.type) IN ({0})\r\nORDER BY users.name, objects.name";

    /// <summary>
    /// Returns one row per event of each table-level trigger (parent_class 1) on objects of the {0}
    /// types, with the event as description text and its first and last flags. This differs from
    /// TriggerOrder2000, which returns nine property columns per trigger.
    /// </summary>
    public const string TriggerOrder2005 = "SELECT\r\n  schemas.name AS schema_name,\r\n  triggers.name AS trigger_name,\r\n  trigger_events.type_desc AS event_type,\r\n  trigger_events.is_first AS is_first,\r\n  trigger_events.is_last AS is_last\r\nFROM sys.triggers as triggers\r\n  INNER JOIN sys.trigger_events as trigger_events WITH(NOLOCK)\r\n    ON triggers.object_id = trigger_events.object_id\r\n  INNER JOIN sys.objects AS objects WITH(NOLOCK)\r\n    ON objects.object_id = triggers.parent_id\r\n  INNER JOIN sys.schemas AS schemas WITH(NOLOCK)\r\n    ON schemas.schema_id = objects.schema_id\r\nWHERE\r\n  RTRIM(objects.type) IN ({0}) AND parent_class = 1\r\nORDER BY schemas.name, triggers.name";

    /// <summary>
    /// Reads database-level triggers (parent_class 0), with sql_modules and assembly_modules both
    /// LEFT JOINed; a CASE on type takes the definition for 'TR' and the assembly details for 'TA'.
    /// encrypted is 1 only for a 'TR' trigger with no definition. The principal join accepts either
    /// EXECUTE AS id. after_tr is the only event flag returned; DdlTriggerEvents2005 and
    /// DdlTriggerEvents2008 read the event lists.
    /// </summary>
    public const string DatabaseTriggers2005 = "SELECT\r\n  t.name AS trigger_name,\r\n  t.create_date AS create_date,\r\n  t.modify_date AS modify_date,\r\n  t.parent_class AS parent_class,\r\n  RTRIM(t.type) AS type,\r\n  CASE WHEN t.type = 'TR' THEN sm.definition ELSE NULL END AS trigger_definition,\r\n  CASE WHEN t.type = 'TR' AND sm.definition IS NULL THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END AS encrypted,\r\n  CASE WHEN t.type = 'TA' THEN am.assembly_class ELSE NULL END AS assembly_class,\r\n  CASE WHEN t.type = 'TA' THEN am.assembly_method ELSE NULL END AS assembly_method,\r\n  CASE WHEN t.type = 'TA' THEN assemblies.name ELSE NULL END AS assembly_name,\r\n  CASE WHEN t.type = 'TA' THEN am.execute_as_principal_id ELSE sm.execute_as_principal_id END AS execute_as_principal_id,\r\n  sm.uses_quoted_identifier AS uses_quoted_identifier,\r\n  sm.uses_ansi_nulls AS uses_ansi_nulls,\r\n  t.is_disabled as is_disabled,\r\n  t.is_instead_of_trigger AS is_instead_of_trigger,\r\n  t.is_not_for_replication AS is_not_for_replication,\r\n  principals.name AS execute_as,\r\n  OBJECTPROPERTY(t.object_id, 'ExecIsAfterTrigger') AS after_tr\r\nFROM sys.triggers AS t WITH(NOLOCK)\r\n  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON t.object_id = sm.object_id\r\n  LEFT JOIN sys.assembly_modules AS am WITH(NOLOCK) ON t.object_id = am.object_id\r\n  LEFT JOIN sys.assemblies AS assemblies WITH(NOLOCK) ON assemblies.assembly_id = am.assembly_id\r\n  LEFT JOIN sys.database_principals AS principals WITH(NOLOCK) ON principals.principal_id = sm.execute_as_principal_id OR principals.principal_id = am.execute_as_principal_id\r\nWHERE parent_class = 0\r\nORDER BY trigger_name";

    /// <summary>
    /// Azure version of DatabaseTriggers2005 with no assembly joins. assembly_name is NULL, and the
    /// assembly class and method columns are absent.
    /// </summary>
    public const string DatabaseTriggersAzure = "SELECT\r\n  t.name AS trigger_name,\r\n  t.create_date AS create_date,\r\n  t.modify_date AS modify_date,\r\n  t.parent_class AS parent_class,\r\n  RTRIM(t.type) AS type,\r\n  CASE WHEN t.type = 'TR' THEN sm.definition ELSE NULL END AS trigger_definition,\r\n  CASE WHEN t.type = 'TR' AND sm.definition IS NULL THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END AS encrypted,\r\n  NULL AS assembly_name,\r\n  sm.execute_as_principal_id,\r\n  sm.uses_quoted_identifier AS uses_quoted_identifier,\r\n  sm.uses_ansi_nulls AS uses_ansi_nulls,\r\n  t.is_disabled as is_disabled,\r\n  t.is_instead_of_trigger AS is_instead_of_trigger,\r\n  t.is_not_for_replication AS is_not_for_replication,\r\n  principals.name AS execute_as,\r\n  OBJECTPROPERTY(t.object_id, 'ExecIsAfterTrigger') AS after_tr\r\nFROM sys.triggers AS t WITH(NOLOCK)\r\n  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON t.object_id = sm.object_id\r\n  LEFT JOIN sys.database_principals AS principals WITH(NOLOCK) ON principals.principal_id = sm.execute_as_principal_id\r\nWHERE parent_class = 0\r\nORDER BY trigger_name";

    /// <summary>
    /// Returns each event of database-level triggers with its first and last flags. The WHERE test
    /// on parent_class, a column of the LEFT JOINed triggers, discards event rows whose trigger is
    /// not found. Rows are sorted by trigger name only.
    /// </summary>
    public const string DdlTriggerEvents2005 = "SELECT\r\n  e.type_desc,\r\n  t.name AS trigger_name,\r\n  e.is_first,\r\n  e.is_last\r\nFROM sys.trigger_events AS e WITH(NOLOCK)\r\n  LEFT JOIN sys.triggers AS t WITH(NOLOCK) ON t.object_id = e.object_id\r\nWHERE parent_class = 0\r\nORDER BY trigger_name";

    /// <summary>
    /// Like DdlTriggerEvents2005, but with DISTINCT, so identical (event, trigger, first, last)
    /// rows collapse into one. Events are sorted by type_desc within each trigger.
    /// </summary>
    public const string DdlTriggerEvents2008 = "SELECT DISTINCT\r\n  e.type_desc as type_desc,\r\n  t.name AS trigger_name,\r\n  e.is_first,\r\n  e.is_last\r\nFROM sys.trigger_events AS e WITH(NOLOCK)\r\n  LEFT JOIN sys.triggers AS t WITH(NOLOCK) ON t.object_id = e.object_id\r\nWHERE parent_class = 0\r\nORDER BY trigger_name, type_desc";

    /// <summary>
    /// Lists sysusers rows that are neither SQL roles nor application roles. is_windows_user is 1
    /// when the row is a Windows user or group. login_name comes from SUSER_SNAME on the sid, and
    /// certificate, key and default schema are NULL.
    /// </summary>
    public const string User2000 = "SELECT\r\n    name,\r\n    CASE WHEN isntuser = 1 OR isntgroup = 1 THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(sid) AS login_name,\r\n    NULL AS certificate_name,\r\n    NULL AS asym_key_name,\r\n    NULL AS default_schema\r\nFROM dbo.sysusers WITH (NOLOCK)\r\nWHERE issqlrole = 0 AND isapprole = 0";

    /// <summary>
    /// Lists database principals of types 'U', 'S', 'G', 'C' and 'K', with is_windows_user 1 for
    /// 'U' and 'G'. The certificate and asymmetric key are LEFT JOINed on sid, so certificate_name
    /// or asym_key_name is filled only when the principal's sid matches one.
    /// </summary>
    public const string User2005 = "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(dp.sid) AS login_name,\r\n    cert.name AS certificate_name,\r\n    ak.name AS asym_key_name,\r\n    dp.default_schema_name AS default_schema\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nLEFT JOIN sys.certificates AS cert  WITH (NOLOCK) ON cert.sid = dp.sid\r\nLEFT JOIN sys.asymmetric_keys AS ak  WITH (NOLOCK) ON ak.sid = dp.sid\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";

    /// <summary>
    /// User2005 plus authentication_type and default_language from sys.database_principals, with
    /// the same filters and joins.
    /// </summary>
    public const string User2012 = "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    suser_sname(dp.sid) AS login_name,\r\n    cert.name AS certificate_name,\r\n    ak.name AS asym_key_name,\r\n    dp.authentication_type AS authentication_type,\r\n    dp.default_schema_name AS default_schema,\r\n    dp.default_language_name AS default_language\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nLEFT JOIN sys.certificates AS cert  WITH (NOLOCK) ON cert.sid = dp.sid\r\nLEFT JOIN sys.asymmetric_keys AS ak  WITH (NOLOCK) ON ak.sid = dp.sid\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";

    /// <summary>
    /// Azure version with no login_name column and no certificate or key joins; certificate_name
    /// and asym_key_name are constant NULL.
    /// </summary>
    public const string UserAzure = "SELECT\r\n    dp.name AS name,\r\n    CASE WHEN dp.type IN ('U', 'G') THEN 1 ELSE 0 END AS is_windows_user,\r\n    null AS certificate_name,\r\n    null AS asym_key_name,\r\n    dp.default_schema_name AS default_schema\r\nFROM sys.database_principals AS dp WITH (NOLOCK)\r\nWHERE dp.type IN ('U', 'S', 'G', 'C', 'K')";

    /// <summary>
    /// Lists views from sysobjects that are neither shipped nor system tables. Quoted identifier
    /// and ANSI nulls come from status bits 1073741824 and 536870912 cast to bit, as in
    /// Procedures2000. No definition column is returned.
    /// </summary>
    public const string Views2000 = "SELECT\r\n    o.name AS view_name\r\n  , USER_NAME(o.uid) AS schema_name\r\n  , o.crdate AS create_date\r\n  , o.refdate AS modify_date\r\n  , CAST(o.status & 1073741824 AS bit) AS uses_quoted_identifier\r\n  , CAST(o.status & 536870912 AS bit) AS uses_ansi_nulls\r\n  , OBJECTPROPERTY(o.id, 'IsEncrypted') encrypted\r\nFROM\r\n  dbo.sysobjects AS o WITH(NOLOCK)\r\nWHERE\r\n  RTRIM(o.xtype) = 'V' AND OBJECTPROPERTY(o.id, 'IsMSShipped') = 0 AND OBJECTPROPERTY(o.id, 'IsSystemTable') = 0\r\nORDER BY\r\n  schema_name,\r\n  view_name";

    /// <summary>
    /// Lists views with their definition from OBJECT_DEFINITION, which is NULL for encrypted views,
    /// and their settings from OBJECTPROPERTY. principal_name is an empty string when no owner
    /// principal row exists. Encryption is returned as is_encrypted, while ViewsBackup uses the
    /// alias encrypted.
    /// </summary>
    public const string Views2005 = "SELECT\r\n    o.name AS view_name\r\n  , SCHEMA_NAME(o.schema_id) AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , OBJECT_DEFINITION(o.object_id) AS view_definition\r\n  , o.with_check_option\r\n  , o.has_opaque_metadata\r\n  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsQuotedIdentOn') AS bit) AS uses_quoted_identifier\r\n  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsAnsiNullsOn') AS bit) AS uses_ansi_nulls\r\n  , OBJECTPROPERTY(o.object_id, 'IsSchemaBound') AS is_schema_bound\r\n  , OBJECTPROPERTY(o.object_id, 'IsEncrypted') AS is_encrypted\r\n  , isnull(p.name, N'') AS principal_name\r\nFROM sys.views o WITH (NOLOCK)\r\nLEFT JOIN sys.database_principals p WITH (NOLOCK) ON p.principal_id = o.principal_id\r\nORDER BY\r\n  schema_name,\r\n  view_name";

    /// <summary>
    /// Returns the same view list as Views2005, but the definition and is_schema_bound come from
    /// sys.sql_modules through a LEFT JOIN, so a view without a module row keeps NULL for both.
    /// </summary>
    public const string ViewsBackup = "SELECT\r\n    o.name AS view_name\r\n  , SCHEMA_NAME(o.schema_id) AS schema_name\r\n  , o.create_date\r\n  , o.modify_date\r\n  , s.definition AS view_definition\r\n  , o.with_check_option\r\n  , o.has_opaque_metadata\r\n  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsQuotedIdentOn') AS bit) AS uses_quoted_identifier\r\n  , CAST (OBJECTPROPERTY(o.object_id, 'ExecIsAnsiNullsOn') AS bit)AS uses_ansi_nulls\r\n  , s.is_schema_bound\r\n  , OBJECTPROPERTY(o.object_id, 'IsEncrypted') encrypted\r\n  , isnull(p.name, N'') AS principal_name\r\nFROM\r\n  sys.views AS o WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.sql_modules AS s WITH(NOLOCK)\r\n  ON o.object_id = s.object_id\r\nLEFT JOIN\r\n  sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = o.principal_id\r\nORDER BY\r\n  schema_name,\r\n  view_name";

    /// <summary>
    /// Reads indexes on views (type 'V', status above 0) from sysindexes with indid from 1 to 254,
    /// excluding statistics and hypothetical entries through INDEXPROPERTY. is_unique_constraint is
    /// 1 when a 'PK' or 'UQ' object with the same name exists on the view. The boolean options are
    /// status bits cast to bit, so status 256 | 1 gives is_padded 1 and is_ignore_dup_key 1.
    /// is_clustered is 1 only for indid 1.
    /// </summary>
    public const string ViewsIndexes2000 = "SELECT\r\n  stbl.name AS schema_name,\r\n  i.name AS name,\r\n  views.id AS object_id,\r\n  i.indid AS index_id,\r\n  i.id AS parent_object_id,\r\n  views.name AS parent_name,\r\n  views.xtype AS type,\r\n  CASE WHEN COALESCE(s_obj.id, 0) = 0 THEN 0 ELSE 1 END AS is_unique_constraint,\r\n  CAST(COALESCE(i.status & 2, 0) AS bit) AS is_unique,\r\n  CAST((CASE WHEN i.indid = 1 THEN 1 ELSE 0 END) AS bit) AS is_clustered,\r\n  i.OrigFillFactor AS fill_factor,\r\n  fgi.groupname AS file_group,\r\n  CAST(fgi.status & 16 AS bit) AS is_default_filegroup,\r\n  null AS is_not_for_replication,\r\n  CAST(COALESCE(s_obj.status & 4, 0) AS bit) AS is_system_named,\r\n  CAST(CASE WHEN (i.status & 16777216) <> 0 THEN 1 ELSE 0 END AS bit) AS is_statistic_no_recompute,\r\n  CAST(CASE WHEN (i.status & 256) <> 0 THEN 1 ELSE 0 END AS bit) AS is_padded,\r\n  CAST(CASE WHEN 0 != (i.status & 1) THEN 1 ELSE 0 END AS bit) AS is_ignore_dup_key,\r\n  CAST(CASE WHEN (i.status & 32768) <> 0 THEN 1 ELSE 0 END AS bit) AS is_drop_existing\r\nFROM\r\n  dbo.sysobjects AS views WITH(NOLOCK)\r\nINNER JOIN\r\n  dbo.sysusers AS stbl WITH(NOLOCK)\r\n  ON stbl.uid = views.uid\r\nINNER JOIN\r\n  dbo.sysindexes AS i WITH(NOLOCK) ON (i.indid > 0 AND i.indid < 255)\r\n  AND i.id = views.id\r\n  AND INDEXPROPERTY(i.id,i.name,N'IsStatistics') != 1\r\n  AND INDEXPROPERTY(i.id,i.name,N'IsHypothetical') != 1\r\nLEFT OUTER JOIN\r\n  dbo.sysfilegroups AS fgi WITH(NOLOCK)\r\n  ON fgi.groupid = i.groupid\r\nLEFT OUTER JOIN\r\n  dbo.sysobjects AS s_obj WITH(NOLOCK)\r\n  ON s_obj.parent_obj = i.id\r\n  AND s_obj.name = i.name\r\n  AND s_obj.xtype IN ('PK', 'UQ')\r\nWHERE RTRIM(views.type) IN ('V') AND views.status > 0\r\nORDER BY\r\n  schema_name,\r\n  parent_name,\r\n  name";

    /// <summary>
    /// Returns indexes on non-shipped views. is_statistic_no_recompute takes the index's own stats
    /// flag and, when that is 0 or NULL, falls back to the no_recompute of a stats row on an 'IT'
    /// object whose parent_object_id equals t.object_id and whose index has the same name. t comes
    /// from sys.tables under is_2008, and otherwise from sys.objects restricted to type 'U'.
    /// Storage columns are left out on Azure, and the FILESTREAM columns need is_2008.
    /// </summary>
    public const string ViewsIndexes = "SELECT\r\n    SCHEMA_NAME(v.schema_id) AS schema_name\r\n  , v.name AS parent_name\r\n  , i.name AS name\r\n  , RTRIM(k.type) AS type\r\n  , CAST(COALESCE(k.is_system_named, 0) AS bit) AS is_system_named\r\n  , i.is_disabled\r\n  , i.is_unique\r\n  , i.is_unique_constraint\r\n  , i.is_padded\r\n  , i.fill_factor\r\n  , i.ignore_dup_key\r\n  , CASE WHEN isnull(s.no_recompute, 0) = 0 THEN ito.no_recompute ELSE s.no_recompute END AS is_statistic_no_recompute\r\n  , i.allow_row_locks\r\n  , i.allow_page_locks\r\n  , i.type AS index_type\r\n#if(is_2008||is_azure)#\r\n  , i.filter_definition\r\n#endif#\r\n#if(!is_azure)#\r\n  , CASE WHEN 'PS' = dps.type THEN dps.name ELSE '' END AS partition_scheme\r\n  , CASE WHEN 'FG' = dps.type THEN dps.name ELSE '' END AS file_group\r\n  , dps.is_default AS is_default_filegroup\r\n#if(is_2008)#\r\n  , CASE WHEN 'FD' = dfs.type THEN dfs.name ELSE '' END AS filestream_filegroup\r\n  , CASE WHEN 'PS' = dfs.type THEN dfs.name ELSE '' END AS filestream_partitionscheme\r\n#endif#\r\n#endif#\r\nFROM (SELECT * FROM sys.objects WITH (NOLOCK) WHERE is_ms_shipped = 0 AND RTRIM(type) = 'V') v\r\nJOIN sys.indexes i WITH (NOLOCK) ON i.index_id > 0 AND i.is_hypothetical = 0 AND i.object_id = v.object_id\r\n#if(is_2008)#\r\nLEFT JOIN sys.tables t WITH (NOLOCK) ON t.object_id = i.object_id\r\n#else#\r\nLEFT JOIN sys.objects t WITH (NOLOCK) ON t.object_id = i.object_id AND RTRIM(t.type) = 'U'\r\n#endif#\r\nLEFT JOIN sys.stats s WITH (NOLOCK) ON s.stats_id = i.index_id AND s.object_id = i.object_id\r\nLEFT JOIN sys.key_constraints k WITH (NOLOCK) ON k.parent_object_id = i.object_id AND k.unique_index_id = i.index_id\r\n#if(!is_azure)#\r\n#if(is_2008)#\r\nLEFT JOIN sys.data_spaces dfs WITH (NOLOCK) ON dfs.data_space_id = t.filestream_data_space_id\r\n#endif#\r\nLEFT JOIN sys.data_spaces dps WITH (NOLOCK) ON dps.data_space_id = i.data_space_id\r\n#endif#\r\nLEFT JOIN (\r\n  SELECT\r\n      o.parent_object_id\r\n    , s.no_recompute\r\n    , i.name\r\n  FROM sys.indexes i WITH (NOLOCK)\r\n  JOIN sys.objects o WITH (NOLOCK) ON i.object_id = o.object_id\r\n  JOIN sys.stats s WITH (NOLOCK) ON s.object_id = o.object_id AND s.stats_id = i.index_id\r\n  WHERE o.type = 'IT'\r\n) ito ON ito.parent_object_id = t.object_id AND ito.name = i.name\r\nWHERE i.index_id > 0 AND i.is_hypothetical = 0\r\nORDER BY\r\n  schema_name,\r\n  parent_name,\r\n  i.name";

    /// <summary>
    /// Lists XML schema collections whose schema_id is not 4, with their schema name. Each
    /// collection's content is read with XML_SCHEMA_NAMESPACE(schema, name) and returned as text.
    /// Rows are sorted by schema, then collection name.
    /// </summary>
    public const string XmlSchemaCollection = "SELECT\r\n  c.name AS name,\r\n  s.name AS schema_name,\r\n  XML_SCHEMA_NAMESPACE(s.name, c.name) AS text\r\nFROM sys.xml_schema_collections c WITH(NOLOCK)\r\nINNER JOIN sys.schemas s WITH(NOLOCK)\r\n  ON c.schema_id = s.schema_id\r\nWHERE\r\n  s.schema_id <> 4\r\nORDER BY\r\n  schema_name, name";
  }
}
