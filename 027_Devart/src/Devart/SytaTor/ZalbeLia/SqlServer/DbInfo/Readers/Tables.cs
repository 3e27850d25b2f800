using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.DbObjectModels.CodeGeneration;
using Devart.SytaTor.DbObjectModels;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace Devart.SytaTor.ZalbeLia.SqlServer.DbInfo.Readers
{
  internal class Tables : SchemaObjectReader
  {
    public Tables(string tableName, string schemaName)
      : base("Tables", tableName, schemaName)
    {
    }

    public override string GetQuery(string filter)
    {
      string query;

      if (((IPropertyProvider)GetDbObject()).IsPropertySupported("SupportsMemoryOptimizedData"))
      {
        query = @"SELECT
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
WHERE o.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name,
  table_name";
      }
      else if (IsSqlServer2012Family())
      {
        query = PreprocessQuery(@"SELECT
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
WHERE o.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name,
  table_name", new KeyValuePair<string, object>[] { AzureDefine() });
      }
      else if (IsSqlServer2008Family())
      {
        query = IsSqlAzure() ? @"SELECT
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
WHERE o.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name,
  table_name" : @"SELECT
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
WHERE o.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name,
  table_name";
      }
      else if (IsSqlServer2005Family())
      {
        query = IsSqlAzure() ? @"SELECT
  o.name AS table_name
  , s.name AS schema_name
  , o.create_date
  , o.modify_date
  , isnull(dp.name, '') AS principal_name
  , o.is_ms_shipped AS is_system_table
FROM sys.tables o WITH(NOLOCK)
JOIN sys.schemas s WITH(NOLOCK) ON o.schema_id = s.schema_id
LEFT JOIN sys.database_principals dp WITH (NOLOCK) ON dp.principal_id = o.principal_id
WHERE o.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name,
  table_name" : @"SELECT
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
WHERE o.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name,
  table_name";
      }
      else
      {
        query = @"SELECT 
  result_objects.name AS table_name, 
  USER_NAME(result_objects.uid) AS schema_name,
  result_objects.crdate AS create_date,
  result_objects.refdate AS modify_date,
  f.groupname AS filegroup,
  COALESCE(CAST(f.status & 16 AS bit), 0) filegroup_default,
  tf.groupname AS text_filegroup,
  COALESCE(CAST(tf.status & 16 AS bit), 0) AS text_filegroup_default,
  (OBJECTPROPERTY(result_objects.id, 'IsMSShipped') + OBJECTPROPERTY(result_objects.id, 'IsSystemTable')) AS is_system_table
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
WHERE result_objects.name = N{0} AND USER_NAME(result_objects.uid) = N{1}
ORDER BY
  schema_name,
  table_name";
      }

      return string.Format(query, Unicoder(GetObjectName()), Unicoder(GetObjectSchemaName()));
    }

    public override void Read(IDataReader reader)
    {
      SqlTableModel tableModel = new SqlTableModel(new ObjectModelName(Context.NameConverter), GetParentStub());
      string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
      tableModel.Name = reader.GetString(reader.GetOrdinal("table_name"));
      tableModel.IsSystem = reader.GetBoolean(reader.GetOrdinal("is_system_table"));
      tableModel.CreateDate = GetValue<DateTime>(reader, "create_date", DateTime.MinValue);
      tableModel.ModifyDate = GetValue<DateTime>(reader, "modify_date", DateTime.MinValue);

      bool isAzure = (bool)GetDbObject().GetProperty("IsSqlAzure", new object[] { });

      if (!isAzure)
      {
        CheckStorageS2K8(reader, tableModel);
        tableModel.TextImageFileGroup = this.ReadStub(DbObjectType.FileGroup, "TextImageTable", reader, "text_filegroup");
        if (tableModel.TextImageFileGroup != null)
          tableModel.IsDefaultTextFileGroup = reader.GetBoolean(reader.GetOrdinal("text_filegroup_default"));
      }
      else
      {
        tableModel.IsDefaultFileGroup = false;
      }

      if (IsSqlServer2005Family())
      {
        if (!isAzure)
        {
          tableModel.FileStreamGroup = this.ReadStub(DbObjectType.FileGroup, "FileStream", reader, "filestream_filegroup");
          if (tableModel.FileStreamGroup == null)
            tableModel.FileStreamGroup = this.ReadStub(DbObjectType.PartitionScheme, null, reader, "filestream_partition_scheme");
          tableModel.IsDefaultFileStreamGroup = reader.GetBoolean(reader.GetOrdinal("filestream_filegroup_default"));
        }
        tableModel.Owner = this.ReadStub(DbObjectType.User, "ObjectOwner", reader, "principal_name");
      }

      if (IsSqlServer2008Family())
      {
        tableModel.LockEscalation = reader.GetString(reader.GetOrdinal("lock_escalation"));
        if (!isAzure)
        {
          tableModel.ChangeTracking = reader.GetBoolean(reader.GetOrdinal("change_tracking"));
          tableModel.TrackColumnsUpdated = reader.GetBoolean(reader.GetOrdinal("track_columns_updated"));
        }
      }

      if (IsSqlServer2012Family() && !isAzure)
      {
        tableModel.DirectoryName = GetValue<string>(reader, "directory_name", null);
        tableModel.FileCollation = GetValue<string>(reader, "filename_collation", null);
        tableModel.IsEnabled = GetValue<bool>(reader, "is_enabled", false);
      }

      if (((IPropertyProvider)GetDbObject()).IsPropertySupported("SupportsMemoryOptimizedData"))
      {
        tableModel.MemoryOptimization = reader.GetBoolean(reader.GetOrdinal("is_memory_optimized"));
        tableModel.Durability = reader.GetByte(reader.GetOrdinal("durability")) != 0;
      }

      AddModel(tableModel, schemaName, null);
    }

    private void CheckStorageS2K8(IDataReader reader, IDataStorageModel tableModel)
    {
      string partitionScheme = IsSqlServer2005Family() ? GetValue<string>(reader, "partition_scheme", null) : null;
      string filegroup = GetValue<string>(reader, "filegroup", null);

      bool storageDefinedByPartitionScheme = !String.IsNullOrEmpty(partitionScheme);
      bool storageDefinedByFilegroup = !String.IsNullOrEmpty(filegroup);

      //if partScheme is None and filegroup is empty, no need to set this fields (they are default)
      if (!storageDefinedByPartitionScheme && !storageDefinedByFilegroup)
        return;

      string storageName = storageDefinedByFilegroup ? filegroup : partitionScheme;
      DbObjectType storageType = storageDefinedByFilegroup
        ? DbObjectType.FileGroup
        : DbObjectType.PartitionScheme;

      tableModel.Storage = GetStub(storageName, storageType, null, null);

      if (storageDefinedByPartitionScheme)
        tableModel.PartitionColumn = this.ReadStub(DbObjectType.Column, null, reader, "partition_column");

      tableModel.IsDefaultFileGroup = GetValue<bool>(reader, "filegroup_default", false);
    }

  }
}
