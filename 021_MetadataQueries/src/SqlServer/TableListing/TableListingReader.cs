namespace SqlServer.TableListing
{
    internal class TableListingReader
        : ObjectReaderBase
    {
        public TableListingReader()
            : base("Tables")
        {
        }

        public override string GetQuery(string d)
        {
            if (((Devart.Shell.IPropertyProvider)GetServerProperties()).IsPropertySupported("SupportsMemoryOptimizedData"))
            {
                return
@"SELECT
  o.name AS table_name
  , s.name AS schema_name
  , f.directory_name 
  , f.filename_collation_name AS filename_collation
  , f.is_enabled 
  , o.create_date
  , o.modify_date
  , o.is_memory_optimized AS is_memory_optimized
  , o.durability AS [durability]
  , isnull(ti.name, '') AS text_filegroup 
  , isnull(ti.is_default, 1) AS text_filegroup_default 
  , CASE WHEN dsix.dsix_type = 'FG' THEN dsix.dsix_name ELSE '' END AS filegroup 
  , CASE WHEN dsix.dsix_type = 'FG' THEN dsix.dsix_is_default ELSE '' END AS filegroup_default
  , CASE WHEN dsix.dsix_type = 'PS' THEN dsix.dsix_name ELSE '' END AS partition_scheme
  , isnull(dsix.c_name, '') AS partition_column
  , isnull(fg.name, '') AS filestream_filegroup 
  , isnull(fps.name, '') AS filestream_partition_scheme 
  , isnull(fg.is_default, 1) AS filestream_filegroup_default
  , isnull(dp.name, '') AS principal_name
  , o.lock_escalation_desc AS lock_escalation
  , CAST(ISNULL(ctt.object_id, 0) AS BIT) AS change_tracking
  , CAST(ISNULL(ctt.is_track_columns_updated_on,0) AS BIT) AS track_columns_updated
  , o.is_ms_shipped AS is_system_table
FROM sys.tables o WITH(NOLOCK)
JOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id
LEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id
LEFT JOIN sys.filegroups fg WITH (NOLOCK) ON o.filestream_data_space_id = fg.data_space_id
LEFT JOIN sys.filegroups ti WITH (NOLOCK) ON o.lob_data_space_id = ti.data_space_id
LEFT JOIN sys.partition_schemes fps WITH (NOLOCK) ON o.filestream_data_space_id = fps.data_space_id
LEFT JOIN
  (SELECT
    0 for_memory_optimized,
    i.object_id,
    i.index_id index_id,
    dsix.type dsix_type,
    dsix.name dsix_name,
    dsix.is_default dsix_is_default,
    c.name AS c_name
  FROM (SELECT * FROM sys.indexes WITH (NOLOCK) WHERE index_id IN (0,1)) i
  LEFT JOIN sys.data_spaces dsix WITH (NOLOCK) ON dsix.data_space_id = i.data_space_id
  LEFT JOIN sys.index_columns ic WITH (NOLOCK) ON ic.partition_ordinal > 0
    AND ic.index_id = i.index_id
    AND ic.object_id = i.object_id
  LEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = ic.object_id AND c.column_id = ic.column_id
  UNION SELECT TOP 1 1,0,0,'','',0,''
  ) dsix
  ON (dsix.object_id = o.object_id AND o.is_memory_optimized = 0 AND dsix.for_memory_optimized = 0) OR
    (o.is_memory_optimized = 1 AND dsix.for_memory_optimized = 1)
LEFT JOIN sys.change_tracking_tables ctt WITH (NOLOCK) ON ctt.object_id = o.object_id
LEFT JOIN sys.filetables f WITH (NOLOCK) ON f.object_id = o.object_id
ORDER BY
  schema_name,
  table_name";
            }

            if (IsSql2012OrLater())
            {
                return PreprocessQuery(
@"SELECT
  o.name AS table_name
  , s.name AS schema_name
  , o.create_date
  , o.modify_date
  , isnull(dp.name, '') AS principal_name
  , o.lock_escalation_desc AS lock_escalation
#if(!is_azure)#
  , f.directory_name 
  , f.filename_collation_name AS filename_collation
  , f.is_enabled 
  , isnull(ti.name, '') AS text_filegroup 
  , isnull(ti.is_default, 1) AS text_filegroup_default 
  , CASE WHEN dsix.type = 'FG' THEN dsix.name ELSE '' END AS filegroup
  , CASE WHEN dsix.type = 'FG' THEN dsix.is_default ELSE 0 END AS filegroup_default
  , CASE WHEN dsix.type = 'PS' THEN dsix.name ELSE '' END AS partition_scheme
  , isnull(c.name, '') AS partition_column
  , isnull(fg.name, '') AS filestream_filegroup
  , isnull(fps.name, '') AS filestream_partition_scheme
  , isnull(fg.is_default, 1) AS filestream_filegroup_default
  , CAST(ISNULL(ctt.object_id, 0) AS BIT) AS change_tracking
  , CAST(ISNULL(ctt.is_track_columns_updated_on,0) AS BIT) AS track_columns_updated
#endif#
  , o.is_ms_shipped AS is_system_table
FROM sys.tables o WITH(NOLOCK)
JOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id
LEFT JOIN sys.indexes i WITH (NOLOCK) ON i.object_id = o.object_id AND i.index_id IN (0, 1)
LEFT JOIN sys.index_columns ic WITH (NOLOCK) ON ic.partition_ordinal > 0
  AND ic.index_id = i.index_id
  AND ic.object_id = o.object_id
LEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = ic.object_id AND c.column_id = ic.column_id
LEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id
#if(!is_azure)#
LEFT JOIN sys.filegroups fg WITH (NOLOCK) ON o.filestream_data_space_id = fg.data_space_id
LEFT JOIN sys.filegroups ti WITH (NOLOCK) ON o.lob_data_space_id = ti.data_space_id
LEFT JOIN sys.partition_schemes fps WITH (NOLOCK) ON o.filestream_data_space_id = fps.data_space_id
LEFT JOIN sys.data_spaces dsix WITH (NOLOCK) ON dsix.data_space_id = i.data_space_id
LEFT JOIN sys.change_tracking_tables ctt WITH (NOLOCK) ON ctt.object_id = o.object_id
LEFT JOIN sys.filetables f WITH (NOLOCK) ON f.object_id = o.object_id
#endif#
ORDER BY
  schema_name,
  table_name"
                    , new System.Collections.Generic.KeyValuePair<string, object>[] { GetAzureQueryParameter() });
            }

            if (IsSql2008OrLater())
            {
                if (IsAzureServer())
                {
                    return
@"SELECT
  o.name AS table_name
  , s.name AS schema_name
  , o.create_date
  , o.modify_date
  , isnull(dp.name, '') AS principal_name
  , o.lock_escalation_desc AS lock_escalation
  , o.is_ms_shipped AS is_system_table
FROM sys.tables o WITH(NOLOCK)
JOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id
LEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id
ORDER BY
  schema_name,
  table_name";
                }

                return
@"SELECT
  o.name AS table_name
  , s.name AS schema_name
  , o.create_date
  , o.modify_date
  , isnull(ti.name, '') AS text_filegroup
  , isnull(ti.is_default, 1) AS text_filegroup_default
  , CASE WHEN dsix.type = 'FG' THEN dsix.name ELSE '' END AS filegroup
  , CASE WHEN dsix.type = 'FG' THEN dsix.is_default ELSE 0 END AS filegroup_default
  , CASE WHEN dsix.type = 'PS' THEN dsix.name ELSE '' END AS partition_scheme
  , isnull(c.name, '') AS partition_column
  , isnull(fg.name, '') AS filestream_filegroup
  , isnull(fps.name, '') AS filestream_partition_scheme
  , isnull(fg.is_default, 1) AS filestream_filegroup_default
  , isnull(dp.name, '') AS principal_name 
  , o.lock_escalation_desc AS lock_escalation
  , CAST(isnull(ctt.object_id, 0) AS BIT) AS change_tracking
  , CAST(isnull(ctt.is_track_columns_updated_on,0) AS BIT) AS track_columns_updated 
  , o.is_ms_shipped AS is_system_table
FROM sys.tables o WITH(NOLOCK)
JOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id
LEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id
LEFT JOIN sys.filegroups fg WITH (NOLOCK) ON o.filestream_data_space_id = fg.data_space_id
LEFT JOIN sys.filegroups ti WITH (NOLOCK) ON o.lob_data_space_id = ti.data_space_id
LEFT JOIN sys.partition_schemes fps WITH (NOLOCK) ON o.filestream_data_space_id = fps.data_space_id
LEFT JOIN sys.indexes i WITH (NOLOCK) ON i.object_id = o.object_id AND i.index_id IN (0, 1)
LEFT JOIN sys.data_spaces dsix WITH (NOLOCK) ON dsix.data_space_id = i.data_space_id
LEFT JOIN sys.index_columns ic WITH (NOLOCK) ON ic.partition_ordinal > 0
  AND ic.index_id = i.index_id
  AND ic.object_id = o.object_id
LEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = ic.object_id AND c.column_id = ic.column_id
LEFT JOIN sys.change_tracking_tables ctt WITH (NOLOCK) ON ctt.object_id = o.object_id
ORDER BY
  schema_name,
  table_name";
            }

            if (IsSql2005OrLater())
            {
                if (IsAzureServer())
                {
                    return
@"SELECT
  o.name AS table_name
  , s.name AS schema_name
  , o.create_date
  , o.modify_date
  , isnull(dp.name, '') AS principal_name
  , o.is_ms_shipped AS is_system_table
FROM sys.tables o WITH(NOLOCK)
JOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id
LEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id
ORDER BY
  schema_name,
  table_name";
                }

                return
@"SELECT
  o.name AS table_name
  , s.name AS schema_name
  , o.create_date
  , o.modify_date
  , isnull(ti.name, '') AS text_filegroup
  , isnull(ti.is_default, 1) AS text_filegroup_default
  , CASE WHEN dsix.type = 'FG' THEN dsix.name ELSE '' END AS filegroup
  , CASE WHEN dsix.type = 'FG' THEN dsix.is_default ELSE 0 END AS filegroup_default
  , CASE WHEN dsix.type = 'PS' THEN dsix.name ELSE '' END AS partition_scheme
  , isnull(c.name, '') AS partition_column
  , isnull(fg.name, '') AS filestream_filegroup
  , isnull(fps.name, '') AS filestream_partition_scheme
  , isnull(fg.is_default, 1) AS filestream_filegroup_default
  , isnull(dp.name, '') AS principal_name 
  , o.is_ms_shipped AS is_system_table
FROM sys.tables o WITH(NOLOCK)
JOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id
LEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id
LEFT JOIN sys.filegroups fg WITH (NOLOCK) ON o.filestream_data_space_id = fg.data_space_id
LEFT JOIN sys.filegroups ti WITH (NOLOCK) ON o.lob_data_space_id = ti.data_space_id
LEFT JOIN sys.partition_schemes fps WITH (NOLOCK) ON o.filestream_data_space_id = fps.data_space_id
LEFT JOIN sys.indexes i WITH (NOLOCK) ON i.object_id = o.object_id AND i.index_id IN (0, 1)
LEFT JOIN sys.data_spaces dsix WITH (NOLOCK) ON dsix.data_space_id = i.data_space_id
LEFT JOIN sys.index_columns ic WITH (NOLOCK) ON ic.partition_ordinal > 0
  AND ic.index_id = i.index_id
  AND ic.object_id = o.object_id
LEFT JOIN sys.columns c WITH (NOLOCK) ON c.object_id = ic.object_id AND c.column_id = ic.column_id
ORDER BY
  schema_name,
  table_name";
            }

            return
@"SELECT 
  result_objects.name AS table_name, 
  USER_NAME(result_objects.uid) AS schema_name,
  result_objects.crdate AS create_date,
  result_objects.refdate AS modify_date,
  f.groupname AS filegroup,
  COALESCE(CAST(f.status & 16 AS bit), 0) filegroup_default,
  tf.groupname AS text_filegroup,
  COALESCE(CAST(tf.status & 16 AS bit), 0) AS text_filegroup_default,
  CAST(CASE WHEN (OBJECTPROPERTY(result_objects.id, 'IsMSShipped') + OBJECTPROPERTY(result_objects.id, 'IsSystemTable')) > 0 THEN 1 ELSE 0 END AS bit) AS is_system_table
FROM
  dbo.sysobjects AS result_objects WITH(NOLOCK)
  LEFT JOIN dbo.sysindexes AS i WITH(NOLOCK) ON i.id = result_objects.id AND i.indid < 2
  LEFT JOIN dbo.sysfilegroups AS f WITH(NOLOCK) ON i.groupid = f.groupid
LEFT JOIN (
  SELECT
    i.id,
    f.groupname,
    f.status
  FROM
    dbo.sysfilegroups AS f WITH(NOLOCK)
    INNER JOIN dbo.sysindexes AS i WITH(NOLOCK) ON i.groupid = f.groupid
  WHERE i.indid = 255
) AS tf
  ON result_objects.id = tf.id
WHERE result_objects.type IN ('U', 'S')
ORDER BY
  schema_name,
  table_name";
        }

        public override void Read(System.Data.IDataReader d)
        {
            var item = new Devart.SytaTor.DbObjectModels.SqlServer.SqlTableModel(
                new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter), GetModelOwner());

            var schemaName = d.GetString(d.GetOrdinal("schema_name"));
            ((Devart.SytaTor.DbObjectModels.DbObjectModel)item).Name = d.GetString(d.GetOrdinal("table_name"));
            ((Devart.SytaTor.DbObjectModels.DbObjectModel)item).IsSystem = d.GetBoolean(d.GetOrdinal("is_system_table"));
            item.CreateDate = DataReaderHelper.GetValueOrDefault<System.DateTime>(d, "create_date", System.DateTime.MinValue);
            item.ModifyDate = DataReaderHelper.GetValueOrDefault<System.DateTime>(d, "modify_date", System.DateTime.MinValue);

            var isAzureSqlDb = (bool)GetServerProperties().GetProperty("IsSqlAzure");

            if (!isAzureSqlDb)
            {
                ReadDataStorage(d, item);

                item.TextImageFileGroup = ReadObjectReference(Devart.SytaTor.DbObjectType.FileGroup, "TextImageTable", d, "text_filegroup");
                if (item.TextImageFileGroup != null)
                    item.IsDefaultTextFileGroup = d.GetBoolean(d.GetOrdinal("text_filegroup_default"));
            }
            else
                item.IsDefaultFileGroup = false;

            if (IsSql2005OrLater())
            {
                if (!isAzureSqlDb)
                {
                    item.FileStreamGroup = ReadObjectReference(
                        Devart.SytaTor.DbObjectType.FileGroup, "FileStream", d, "filestream_filegroup");

                    if (item.FileStreamGroup == null)
                        item.FileStreamGroup = ReadObjectReference(
                            Devart.SytaTor.DbObjectType.PartitionScheme, null, d, "filestream_partition_scheme");

                    item.IsDefaultFileStreamGroup = d.GetBoolean(d.GetOrdinal("filestream_filegroup_default"));
                }

                item.Owner = ReadObjectReference(Devart.SytaTor.DbObjectType.User, "ObjectOwner", d, "principal_name");
            }

            if (IsSql2008OrLater())
            {
                item.LockEscalation = d.GetString(d.GetOrdinal("lock_escalation"));
                if (!isAzureSqlDb)
                {
                    item.ChangeTracking = d.GetBoolean(d.GetOrdinal("change_tracking"));
                    item.TrackColumnsUpdated = d.GetBoolean(d.GetOrdinal("track_columns_updated"));
                }
            }

            if (IsSql2012OrLater() && !isAzureSqlDb)
            {
                item.DirectoryName = DataReaderHelper.GetValueOrDefault<string>(d, "directory_name", null);
                item.FileCollation = DataReaderHelper.GetValueOrDefault<string>(d, "filename_collation", null);
                item.IsEnabled = DataReaderHelper.GetValueOrDefault<bool>(d, "is_enabled", false);
            }

            if (((Devart.Shell.IPropertyProvider)GetServerProperties()).IsPropertySupported("SupportsMemoryOptimizedData"))
            {
                item.MemoryOptimization = d.GetBoolean(d.GetOrdinal("is_memory_optimized"));
                item.Durability = d.GetByte(d.GetOrdinal("durability")) != 0;
            }

            AddModel(item, schemaName, null);
        }

        private void ReadDataStorage(System.Data.IDataReader d,
            Devart.SytaTor.DbObjectModels.SqlServer.IDataStorageModel item)
        {
            var sPartitionScheme = IsSql2005OrLater()
                ? DataReaderHelper.GetValueOrDefault<string>(d, "partition_scheme", null)
                : null;

            var sFileGroup = DataReaderHelper.GetValueOrDefault<string>(d, "filegroup", null);

            var hasPartitionScheme = !string.IsNullOrEmpty(sPartitionScheme);
            var hasFileGroup = !string.IsNullOrEmpty(sFileGroup);

            if (!(hasFileGroup || hasPartitionScheme))
                return;

            var name = hasFileGroup ? sFileGroup : sPartitionScheme;
            var type = hasFileGroup
                ? Devart.SytaTor.DbObjectType.FileGroup
                : Devart.SytaTor.DbObjectType.PartitionScheme;

            item.Storage = CreateObjectReference(name, type, null, null);

            if (hasPartitionScheme)
                item.PartitionColumn = ReadObjectReference(
                    Devart.SytaTor.DbObjectType.Column, null, d, "partition_column");

            item.IsDefaultFileGroup = DataReaderHelper.GetValueOrDefault<bool>(d, "filegroup_default", false);
        }
    }
}
