using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Text;
using Devart.Common.Dml;
using Devart.Data;
using Devart.SytaTor;
using Devart.SytaTor.Common.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.Resources.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Context;
using Devart.SytaTor.ZalbeLia.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using SysDbType = System.Data.DbType;
using SqlDbType = System.Data.SqlDbType;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  partial class QuickInfoContextDetectors
  {
    #region Classes (1)

    /// <summary>
    /// Index properties query
    /// </summary>
    private class ViewIndexesQuickInfoDetector : IndexQuickInfoDetectorBase
    {
      #region Constructors (1)

      /// <summary>
      /// Initializes a new instance of the <see cref="ViewIndexesQuickInfoDetector"/> class.
      /// </summary>
      public ViewIndexesQuickInfoDetector(string name, string referee)
        : base(DbObjectType.View, "ViewsIndexes", name, referee, true, true) 
      {
      }

      #endregion Constructors

      #region Methods (2)

      // Public methods (2) 

      /// <summary>
      /// Gets the query.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns></returns>
      public override string GetQuery(string name)
      {
        return string.Format(IsSql2008 || IsSql2008Azure ? AddSqlParameters(@"SELECT
    SCHEMA_NAME(v.schema_id) AS schema_name
  , v.name AS parent_name
  , i.name AS name
  , RTRIM(k.type) AS type
  , CAST(COALESCE(k.is_system_named, 0) AS bit) AS is_system_named
  , i.is_disabled
  , i.is_unique
  , i.is_unique_constraint
  , i.is_padded
  , i.fill_factor
  , i.ignore_dup_key
  , CASE WHEN isnull(s.no_recompute, 0) = 0 THEN ito.no_recompute ELSE s.no_recompute END AS is_statistic_no_recompute
  , i.allow_row_locks
  , i.allow_page_locks
  , i.type AS index_type
#if(is_2008||is_azure)#
  , i.filter_definition
#endif#
#if(!is_azure)#
  , CASE WHEN 'PS' = dps.type THEN dps.name ELSE '' END AS partition_scheme
  , CASE WHEN 'FG' = dps.type THEN dps.name ELSE '' END AS file_group
  , dps.is_default AS is_default_filegroup
#if(is_2008)#
  , CASE WHEN 'FD' = dfs.type THEN dfs.name ELSE '' END AS filestream_filegroup
  , CASE WHEN 'PS' = dfs.type THEN dfs.name ELSE '' END AS filestream_partitionscheme
#endif#
#endif#
FROM (SELECT * FROM sys.objects WITH (NOLOCK) WHERE is_ms_shipped = 0 AND RTRIM(type) = 'V' AND name = N{0} AND SCHEMA_NAME(schema_id) = N{1}) v
JOIN sys.indexes i WITH (NOLOCK) ON i.index_id > 0 AND i.is_hypothetical = 0 AND i.object_id = v.object_id
#if(is_2008)#
LEFT JOIN sys.tables t WITH (NOLOCK) ON t.object_id = i.object_id
#else#
LEFT JOIN sys.objects t WITH (NOLOCK) ON t.object_id = i.object_id AND RTRIM(t.type) = 'U'
#endif#
LEFT JOIN sys.stats s WITH (NOLOCK) ON s.stats_id = i.index_id AND s.object_id = i.object_id
LEFT JOIN sys.key_constraints k WITH (NOLOCK) ON k.parent_object_id = i.object_id AND k.unique_index_id = i.index_id
#if(!is_azure)#
#if(is_2008)#
LEFT JOIN sys.data_spaces dfs WITH (NOLOCK) ON dfs.data_space_id = t.filestream_data_space_id
#endif#
LEFT JOIN sys.data_spaces dps WITH (NOLOCK) ON dps.data_space_id = i.data_space_id
#endif#
LEFT JOIN (
  SELECT
      o.parent_object_id
    , s.no_recompute
    , i.name
  FROM sys.indexes i WITH (NOLOCK)
  JOIN sys.objects o WITH (NOLOCK) ON i.object_id = o.object_id
  JOIN sys.stats s WITH (NOLOCK) ON s.object_id = o.object_id AND s.stats_id = i.index_id
  WHERE o.type = 'IT'
) ito ON ito.parent_object_id = t.object_id AND ito.name = i.name
WHERE i.index_id > 0 AND i.is_hypothetical = 0
ORDER BY
  schema_name,
  parent_name,
  i.name", AzureParameter, Sql2008Parameter) : @"SELECT
  stbl.name AS schema_name,
  i.name AS name,
  views.id AS object_id,
  i.indid AS index_id,
  i.id AS parent_object_id,
  views.name AS parent_name,
  views.xtype AS type,
  CASE WHEN COALESCE(s_obj.id, 0) = 0 THEN 0 ELSE 1 END AS is_unique_constraint,
  CAST(COALESCE(i.status & 2, 0) AS bit) AS is_unique,
  CAST((CASE WHEN i.indid = 1 THEN 1 ELSE 0 END) AS bit) AS is_clustered,
  i.OrigFillFactor AS fill_factor,
  fgi.groupname AS file_group,
  CAST(fgi.status & 16 AS bit) AS is_default_filegroup,
  null AS is_not_for_replication,
  CAST(COALESCE(s_obj.status & 4, 0) AS bit) AS is_system_named,
  CAST(CASE WHEN (i.status & 16777216) <> 0 THEN 1 ELSE 0 END AS bit) AS is_statistic_no_recompute,
  CAST(CASE WHEN (i.status & 256) <> 0 THEN 1 ELSE 0 END AS bit) AS is_padded,
  CAST(CASE WHEN 0 != (i.status & 1) THEN 1 ELSE 0 END AS bit) AS is_ignore_dup_key,
  CAST(CASE WHEN (i.status & 32768) <> 0 THEN 1 ELSE 0 END AS bit) AS is_drop_existing
FROM
  dbo.sysobjects AS views WITH(NOLOCK)
INNER JOIN
  dbo.sysusers AS stbl WITH(NOLOCK)
  ON stbl.uid = views.uid
INNER JOIN
  dbo.sysindexes AS i WITH(NOLOCK) ON (i.indid > 0 AND i.indid < 255)
  AND i.id = views.id
  AND INDEXPROPERTY(i.id,i.name,N'IsStatistics') != 1
  AND INDEXPROPERTY(i.id,i.name,N'IsHypothetical') != 1
LEFT OUTER JOIN
  dbo.sysfilegroups AS fgi WITH(NOLOCK)
  ON fgi.groupid = i.groupid
LEFT OUTER JOIN
  dbo.sysobjects AS s_obj WITH(NOLOCK)
  ON s_obj.parent_obj = i.id
  AND s_obj.name = i.name
  AND s_obj.xtype IN ('PK', 'UQ')
WHERE RTRIM(views.type) IN ('V') AND views.status > 0 AND views.name = N{0} AND stbl.name = N{1}
ORDER BY
  schema_name,
  parent_name,
  name",
            NameStr(Referee),
            SchemaStr(Referee));
      }

      /// <summary>
      /// Reads the current row.
      /// </summary>
      /// <param name="reader">The reader.</param>
      public override void Read(System.Data.IDataReader reader)
      {
        string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
        string parentName = reader.GetString(reader.GetOrdinal("parent_name"));

        var index = GetIndex(reader);
        AddIndex(index, schemaName, parentName);
      }

      #endregion Methods
    }

    #endregion Classes
  }
}
