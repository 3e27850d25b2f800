using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.LanguageService;
using fMsmhI4PTfmeseTXny;
using TECZqG3eHKhjTk0era;
using System.Runtime.CompilerServices;

namespace SqlServerDatabases
{
  internal class DatabaseListQuery : SqlLoaderBase
  {
    private IDbObjectModel serverModel;
    private string requestedName;

    public DatabaseListQuery() : base("Databases")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string name)
    {
      requestedName = name;
      name = Context.NameConverter.ValidateString(name);
      if (IsAzure())
      {
        return string.Format(@"SELECT
  db.name,
  db.database_id,
  db.create_date,
  compatibility_level,
  null as principal_id,
  null AS principal_name,
  is_auto_create_stats_on,
  is_auto_update_stats_on,
  is_auto_update_stats_async_on,
  is_ansi_null_default_on,
  is_ansi_nulls_on,
  is_ansi_padding_on,
  is_ansi_warnings_on,
  is_date_correlation_on,
  is_parameterization_forced,
  is_recursive_triggers_on,
  page_verify_option_desc AS page_verify,
  user_access_desc,
  CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END AS collation_name,
  0 as is_encrypted,
  0 AS is_change_tracking_on,
  0 as is_auto_cleanup_on,
  null as retention_period,
  null as retention_period_units_desc,
  is_trustworthy_on,
  is_db_chaining_on,
  snapshot_isolation_state,
  is_read_committed_snapshot_on,
  is_fulltext_enabled,
  is_broker_enabled,
  0 as is_honor_broker_priority_on,
  recovery_model_desc AS recovery,
  is_auto_shrink_on,
  is_cursor_close_on_commit_on,
  is_local_cursor_default AS is_cursor_default_local,
  is_arithabort_on,
  is_concat_null_yields_null_on,
  is_numeric_roundabort_on,
  is_quoted_identifier_on,
  is_auto_close_on,
  service_broker_guid,
  isnull(source_database_id, 0) as source_database_id,
  DATABASEPROPERTYEX ( db.name , 'MaxSizeInBytes' ) as MaxSize,
  DATABASEPROPERTYEX ( db.name , 'Edition' ) as Edition,
  db.containment,
  db.default_fulltext_language_name,
  db.default_language_name,
  db.is_nested_triggers_on,
  db.is_transform_noise_words_on,
  db.two_digit_year_cutoff,
  CAST(0 AS bit) AS is_offline,
  CAST(0 AS bit) AS is_restoring,
  CAST(0 AS bit) AS is_recovering,
  CAST(0 AS bit) AS is_recovery_pending,
  CAST(0 AS bit) AS is_suspect,
  CAST(0 AS bit) AS is_emergency,
  db.is_in_standby,
  db.is_read_only
FROM sys.databases AS db WITH(NOLOCK)
WHERE db.name = N{0}
ORDER BY db.name", name);
      }

      if (IsSql2012OrLater())
      {
        return string.Format(PreprocessQuery(@"SELECT
  db.name,
  db.database_id,
  db.create_date,
  compatibility_level,
  sp.principal_id,
  sp.name AS principal_name,
  is_auto_create_stats_on,
  is_auto_update_stats_on,
  is_auto_update_stats_async_on,
  is_ansi_null_default_on,
  is_ansi_nulls_on,
  is_ansi_padding_on,
  is_ansi_warnings_on,
  is_date_correlation_on,
  is_parameterization_forced,
  is_recursive_triggers_on,
  page_verify_option_desc AS page_verify,
  user_access_desc,
  CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END AS collation_name,
  is_encrypted,
  CASE WHEN ct_db.database_id IS NOT NULL THEN 1 ELSE 0 END AS is_change_tracking_on,
  ct_db.is_auto_cleanup_on,
  ct_db.retention_period,
  ct_db.retention_period_units_desc,
  is_trustworthy_on,
  is_db_chaining_on,
  snapshot_isolation_state,
  is_read_committed_snapshot_on,
  is_fulltext_enabled,
  is_broker_enabled,
  is_honor_broker_priority_on,
  recovery_model_desc AS recovery,
  is_auto_shrink_on,
  is_cursor_close_on_commit_on,
  is_local_cursor_default AS is_cursor_default_local,
  is_arithabort_on,
  is_concat_null_yields_null_on,
  is_numeric_roundabort_on,
  is_quoted_identifier_on,
  is_auto_close_on,
  service_broker_guid,
  isnull(source_database_id, 0) as source_database_id,
  is_auto_cleanup_on,
#if(has_QueryStore)#
  is_query_store_on,
#endif#
  db.containment,
  db.default_fulltext_language_name,
  db.default_language_name,
  db.is_nested_triggers_on,
  db.is_transform_noise_words_on,
  db.two_digit_year_cutoff,
  db_fs.directory_name,
  db_fs.non_transacted_access_desc,
  CAST(CASE WHEN db.state = 6 THEN 1 ELSE 0 END AS bit) AS is_offline,
  CAST(CASE WHEN db.state = 1 THEN 1 ELSE 0 END AS bit) AS is_restoring,
  CAST(CASE WHEN db.state = 2 THEN 1 ELSE 0 END AS bit) AS is_recovering,
  CAST(CASE WHEN db.state = 3 THEN 1 ELSE 0 END AS bit) AS is_recovery_pending,
  CAST(CASE WHEN db.state = 4 THEN 1 ELSE 0 END AS bit) AS is_suspect,
  CAST(CASE WHEN db.state = 5 THEN 1 ELSE 0 END AS bit) AS is_emergency,
  db.is_in_standby,
  db.is_read_only
FROM sys.databases AS db WITH(NOLOCK)
  LEFT JOIN sys.change_tracking_databases AS ct_db WITH(NOLOCK) ON ct_db.database_id = db.database_id
  LEFT JOIN sys.database_filestream_options AS db_fs WITH(NOLOCK) ON db_fs.database_id = db.database_id
  LEFT OUTER JOIN sys.server_principals sp ON db.owner_sid = sp.sid
WHERE db.name = N{0}
ORDER BY db.name", new KeyValuePair<string, object>("has_QueryStore", HasQueryStore())), name);
      }

      if (IsSql2008OrLater())
      {
        return string.Format(@"SELECT
  db.name,
  db.database_id,
  db.create_date,
  compatibility_level,
  sp.principal_id,
  sp.name AS principal_name,
  is_auto_create_stats_on,
  is_auto_update_stats_on,
  is_auto_update_stats_async_on,
  is_ansi_null_default_on,
  is_ansi_nulls_on,
  is_ansi_padding_on,
  is_ansi_warnings_on,
  is_date_correlation_on,
  is_parameterization_forced,
  is_recursive_triggers_on,
  page_verify_option_desc AS page_verify,
  user_access_desc,
  CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END AS collation_name,
  is_encrypted,
  CASE WHEN ct_db.database_id IS NOT NULL THEN 1 ELSE 0 END AS is_change_tracking_on,
  ct_db.is_auto_cleanup_on,
  ct_db.retention_period,
  ct_db.retention_period_units_desc,
  is_trustworthy_on,
  is_db_chaining_on,
  snapshot_isolation_state,
  is_read_committed_snapshot_on,
  is_fulltext_enabled,
  is_broker_enabled,
  is_honor_broker_priority_on,
  recovery_model_desc AS recovery,
  is_auto_shrink_on,
  is_cursor_close_on_commit_on,
  is_local_cursor_default AS is_cursor_default_local,
  is_arithabort_on,
  is_concat_null_yields_null_on,
  is_numeric_roundabort_on,
  is_quoted_identifier_on,
  is_auto_close_on,
  service_broker_guid,
  isnull(source_database_id, 0) as source_database_id,
  CAST(CASE WHEN db.state = 6 THEN 1 ELSE 0 END AS bit) AS is_offline,
  CAST(CASE WHEN db.state = 1 THEN 1 ELSE 0 END AS bit) AS is_restoring,
  CAST(CASE WHEN db.state = 2 THEN 1 ELSE 0 END AS bit) AS is_recovering,
  CAST(CASE WHEN db.state = 3 THEN 1 ELSE 0 END AS bit) AS is_recovery_pending,
  CAST(CASE WHEN db.state = 4 THEN 1 ELSE 0 END AS bit) AS is_suspect,
  CAST(CASE WHEN db.state = 5 THEN 1 ELSE 0 END AS bit) AS is_emergency,
  db.is_in_standby,
  db.is_read_only
FROM sys.databases AS db WITH(NOLOCK)
  LEFT JOIN sys.change_tracking_databases AS ct_db WITH(NOLOCK) ON ct_db.database_id = db.database_id
  LEFT OUTER JOIN sys.server_principals sp ON db.owner_sid = sp.sid
WHERE db.name = N{0}
ORDER BY db.name", name);
      }

      if (IsSql2005OrLater())
      {
        return string.Format(@"SELECT
  db.name,
  db.database_id,
  db.create_date,
  compatibility_level,
  sp.principal_id,
  sp.name AS principal_name,
  is_auto_create_stats_on,
  is_auto_update_stats_on,
  is_auto_update_stats_async_on,
  is_ansi_null_default_on,
  is_ansi_nulls_on,
  is_ansi_padding_on,
  is_ansi_warnings_on,
  is_date_correlation_on,
  is_parameterization_forced,
  is_recursive_triggers_on,
  page_verify_option_desc AS page_verify,
  user_access_desc,
  CASE WHEN collation_name IS NULL THEN SERVERPROPERTY('Collation') ELSE collation_name END AS collation_name,
  is_trustworthy_on,
  is_db_chaining_on,
  snapshot_isolation_state,
  is_read_committed_snapshot_on,
  is_fulltext_enabled,
  is_broker_enabled,
  recovery_model_desc AS recovery,
  is_auto_shrink_on,
  is_cursor_close_on_commit_on,
  is_local_cursor_default AS is_cursor_default_local,
  is_arithabort_on,
  is_concat_null_yields_null_on,
  is_numeric_roundabort_on,
  is_quoted_identifier_on,
  is_auto_close_on,
  service_broker_guid,
  isnull(source_database_id, 0) as source_database_id,
  CAST(CASE WHEN db.state = 6 THEN 1 ELSE 0 END AS bit) AS is_offline,
  CAST(CASE WHEN db.state = 1 THEN 1 ELSE 0 END AS bit) AS is_restoring,
  CAST(CASE WHEN db.state = 2 THEN 1 ELSE 0 END AS bit) AS is_recovering,
  CAST(CASE WHEN db.state = 3 THEN 1 ELSE 0 END AS bit) AS is_recovery_pending,
  CAST(CASE WHEN db.state = 4 THEN 1 ELSE 0 END AS bit) AS is_suspect,
  CAST(CASE WHEN db.state = 5 THEN 1 ELSE 0 END AS bit) AS is_emergency,
  db.is_in_standby,
  db.is_read_only
FROM sys.databases AS db WITH(NOLOCK)
  LEFT OUTER JOIN sys.server_principals sp ON db.owner_sid = sp.sid
WHERE db.name = N{0}
ORDER BY db.name", name);
      }

      return string.Format(@"SELECT
  name,
  dbid AS database_id,
  cmptlevel AS compatibility_level,
  SUSER_ID(SUSER_SNAME(sid)) AS principal_id,
  SUSER_SNAME(sid) AS principal_name,
  crdate AS create_date,
  CAST(CASE WHEN (status2 & 0x1000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_auto_create_stats_on,
  CAST(CASE WHEN (status2 & 0x40000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_auto_update_stats_on,
  CAST(CASE WHEN (status2 & 0x4000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_ansi_null_default_on,
  CAST(CASE WHEN (status2 & 0x4000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_ansi_nulls_on,
  CAST(CASE WHEN (status2 & 0x2000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_ansi_padding_on,
  CAST(CASE WHEN (status2 & 0x10000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_ansi_warnings_on,
  CAST(CASE WHEN (status2 & 0x20000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_recursive_triggers_on,
  CASE WHEN (status & 0x10) <> 0 THEN 'TORN_PAGE_DETECTION' ELSE 'NONE' END AS page_verify,
  CASE WHEN (status & 0x1000) <> 0 THEN 'SINGLE_USER' WHEN (status & 0x800) <> 0 THEN 'RESTRICTED_USER' ELSE 'MULTI_USER' END AS user_access_desc,
  CASE WHEN DATABASEPROPERTYEX(name, 'Collation') IS NULL THEN SERVERPROPERTY('Collation') ELSE DATABASEPROPERTYEX(name, 'Collation') END AS collation_name,
  CAST(CASE WHEN (status2 & 0x400) <> 0 THEN 1 ELSE 0 END AS bit) AS is_db_chaining_on,
  CAST(CASE WHEN (status2 & 0x20000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_fulltext_enabled,
  CASE WHEN (status & 0x4) <> 0 THEN 'BULK_LOGGED' WHEN (status & 0x8) <> 0 THEN 'SIMPLE' ELSE 'FULL' END AS recovery,
  CAST(CASE WHEN (status2 & 0x400000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_auto_shrink_on,
  CAST(CASE WHEN (status2 & 0x2000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_cursor_close_on_commit_on,
  CAST(CASE WHEN (status2 & 0x100000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_cursor_default_local,
  CAST(CASE WHEN (status2 & 0x1000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_arithabort_on,
  CAST(CASE WHEN (status2 & 0x10000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_concat_null_yields_null_on,
  CAST(CASE WHEN (status2 & 0x800) <> 0 THEN 1 ELSE 0 END AS bit) AS is_numeric_roundabort_on,
  CAST(CASE WHEN (status2 & 0x800000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_quoted_identifier_on,
  CAST(CASE WHEN (status & 0x1) <> 0 THEN 1 ELSE 0 END AS bit) AS is_auto_close_on,
  CAST(CASE WHEN DATABASEPROPERTYEX(name, 'Status') = 'OFFLINE' THEN 1 ELSE 0 END AS bit) AS is_offline,
  CAST(CASE WHEN (status & 0x1000000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_recovering,
  CAST(0 AS bit) AS is_restoring,
  CAST(0 AS bit) AS is_in_standby,
  CAST(0 AS bit) AS is_recovery_pending,
  CAST(0 AS bit) AS is_suspect,
  CAST(CASE WHEN (status & 0x400) <> 0 THEN 1 ELSE 0 END AS bit) AS is_read_only,
  CAST(CASE WHEN (status & 0x8000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_emergency
FROM
  master.dbo.sysdatabases db WITH(NOLOCK)
WHERE name = N{0}
ORDER BY name", name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void BeforeFetch()
    {
      base.BeforeFetch();
      serverModel = Context.GetRootModel(DbObjectType.Server);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      SqlDatabaseModel database = new SqlDatabaseModel(new ObjectModelName(Context.NameConverter), GetLocation());

      database.Name = reader.GetString(reader.GetOrdinal("name"));
      database.CompatibilityLevel = reader.GetInt32(reader.GetOrdinal("compatibility_level"));
      database.CollationName = reader.GetString(reader.GetOrdinal("collation_name"));
      database.CreateDate = ModelHelpers.GetValueOrDefault(reader, "create_date", DateTime.MinValue);
      database.IsAutoCreateStats = reader.GetBoolean(reader.GetOrdinal("is_auto_create_stats_on"));
      database.IsAutoUpdateStats = reader.GetBoolean(reader.GetOrdinal("is_auto_update_stats_on"));
      database.IsAnsiNullDefault = reader.GetBoolean(reader.GetOrdinal("is_ansi_null_default_on"));
      database.IsAnsiNulls = reader.GetBoolean(reader.GetOrdinal("is_ansi_nulls_on"));
      database.IsAnsiPadding = reader.GetBoolean(reader.GetOrdinal("is_ansi_padding_on"));
      database.IsAnsiWarnings = reader.GetBoolean(reader.GetOrdinal("is_ansi_warnings_on"));
      database.IsRecursiveTriggers = reader.GetBoolean(reader.GetOrdinal("is_recursive_triggers_on"));
      database.PageVerify = ParseUtils.ParsePageVerify(reader.GetString(reader.GetOrdinal("page_verify")));
      database.IsDbChaining = reader.GetBoolean(reader.GetOrdinal("is_db_chaining_on"));
      database.IsFulltextEnabled = reader.GetBoolean(reader.GetOrdinal("is_fulltext_enabled"));
      database.Recovery = reader.GetString(reader.GetOrdinal("recovery"));
      database.IsAutoShrink = reader.GetBoolean(reader.GetOrdinal("is_auto_shrink_on"));
      database.IsCursorCloseOnCommit = reader.GetBoolean(reader.GetOrdinal("is_cursor_close_on_commit_on"));
      database.IsCursorDefaultLocal = reader.GetBoolean(reader.GetOrdinal("is_cursor_default_local"));
      database.IsArithabort = reader.GetBoolean(reader.GetOrdinal("is_arithabort_on"));
      database.IsConcatNullYieldsNull = reader.GetBoolean(reader.GetOrdinal("is_concat_null_yields_null_on"));
      database.IsNumericRoundabort = reader.GetBoolean(reader.GetOrdinal("is_numeric_roundabort_on"));
      database.IsQuotedIdentifier = reader.GetBoolean(reader.GetOrdinal("is_quoted_identifier_on"));
      database.IsAutoClose = reader.GetBoolean(reader.GetOrdinal("is_auto_close_on"));
      database.IsOffline = reader.GetBoolean(reader.GetOrdinal("is_offline"));
      database.IsRestoring = reader.GetBoolean(reader.GetOrdinal("is_restoring"));
      database.IsRecovering = reader.GetBoolean(reader.GetOrdinal("is_recovering"));
      database.IsRecoveryPending = reader.GetBoolean(reader.GetOrdinal("is_recovery_pending"));
      database.IsSuspect = reader.GetBoolean(reader.GetOrdinal("is_suspect"));
      database.IsEmergency = reader.GetBoolean(reader.GetOrdinal("is_emergency"));
      database.IsInStandby = reader.GetBoolean(reader.GetOrdinal("is_in_standby"));
      database.IsReadOnly = reader.GetBoolean(reader.GetOrdinal("is_read_only"));
      database.UserAccess = ParseUtils.ParseUserAccess(reader.GetString(reader.GetOrdinal("user_access_desc")));

      database.AddReference(new DbObjectReference
      {
        Description = "ObjectOwner",
        Name = ModelHelpers.GetValueOrDefault<string>(reader, "principal_name", string.Empty),
        Location = GetLocation(),
        Type = DbObjectType.ServerPrincipals
      });

      if (IsSql2005OrLater()) {
        database.IsAutoUpdateStatsAsync = reader.GetBoolean(reader.GetOrdinal("is_auto_update_stats_async_on"));
        database.IsDateCorrelation = reader.GetBoolean(reader.GetOrdinal("is_date_correlation_on"));
        database.IsParameterizationForced = reader.GetBoolean(reader.GetOrdinal("is_parameterization_forced"));
        database.IsTrustworthy = reader.GetBoolean(reader.GetOrdinal("is_trustworthy_on"));
        database.IsBrokerEnabled = reader.GetBoolean(reader.GetOrdinal("is_broker_enabled"));
        database.ServiceBrokerInstance = reader.GetGuid(reader.GetOrdinal("service_broker_guid"));
        database.IsReadCommitedSnapshot = reader.GetBoolean(reader.GetOrdinal("is_read_committed_snapshot_on"));
        database.IsSnapshotIsolation = ModelHelpers.GetValueOrDefault<bool>(reader, "snapshot_isolation_state", false);
        database.IsSnapshot = reader.GetInt32(reader.GetOrdinal("source_database_id")) > 0;
      }

      if (IsSql2008OrLater()) {
        database.IsHonorBrokerPriority = reader.GetBoolean(reader.GetOrdinal("is_honor_broker_priority_on"));
        database.IsEncrypted = reader.GetBoolean(reader.GetOrdinal("is_encrypted"));

        bool is_change_tracking_on = reader.GetBoolean(reader.GetOrdinal("is_change_tracking_on"));
        database.IsChangeTracking = is_change_tracking_on;

        if (is_change_tracking_on) {
          int ord = reader.GetOrdinal("is_auto_cleanup_on");
          database.IsAutoCleanup = !reader.IsDBNull(ord) && reader.GetBoolean(ord);

          ord = reader.GetOrdinal("retention_period");
          database.RetentionPeriod = reader.IsDBNull(ord) ? 0 : reader.GetInt32(ord);

          ord = reader.GetOrdinal("retention_period_units_desc");
          database.RetentionPeriodUnits = ParseUtils.ParseRetentionPeriodUnits(reader.GetString(ord));
        }
      }

      if (IsSql2012OrLater())
      {
        database.Containment = reader.GetBoolean(reader.GetOrdinal("containment"));
        if (!IsAzure())
        {
          database.NonTransactedAccess = ParseUtils.ParseNonTransactedAccess(reader.GetString(reader.GetOrdinal("non_transacted_access_desc")));
          database.DirectoryName = ModelHelpers.GetValueOrDefault<string>(reader, "directory_name", null);
        }

        string languageName = ModelHelpers.GetValueOrDefault<string>(reader, "default_fulltext_language_name", null);
        if (!string.IsNullOrEmpty(languageName))
        {
          database.DefaultFulltextLanguage = languageName;
        }

        languageName = ModelHelpers.GetValueOrDefault<string>(reader, "default_language_name", null);
        if (!string.IsNullOrEmpty(languageName))
        {
          database.DefaultLanguage = languageName;
        }

        database.NestedTriggers = ModelHelpers.GetValueOrDefault(reader, "is_nested_triggers_on", true);
        database.TransformNoiseWords = ModelHelpers.GetValueOrDefault(reader, "is_transform_noise_words_on", false);
        database.TwoDigitYearCutoff = ModelHelpers.GetValueOrDefault(reader, "two_digit_year_cutoff", 0);
      }

      if (IsAzure())
      {
        database.MaxSize = new UnitByte(ModelHelpers.GetValueOrDefault(reader, "MaxSize", (long)0));
        database.Edition = reader.GetString(reader.GetOrdinal("Edition"));
      }

      if (HasQueryStore())
      {
        database.QueryStore.Enabled = reader.GetBoolean(reader.GetOrdinal("is_query_store_on"));
      }

      AttachModel(database);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AttachModel(IDbObjectModel database) {
      if (database.Name == requestedName) {
        Context.SetRootModel(database);
      }
      database.RootUID = database.ParentUID = serverModel.UID;
      database.Parent = new DbObjectReference {Type = DbObjectType.Server};
      RegisterModel(database, null);
    }
  }
}
