using Devart.SytaTor;

namespace MetadataQueries.TableIndexes
{
  /// <summary>
  /// Fetches table indexes and constraints
  /// </summary>
  internal class TableIndexConstraintQuery : DefaultConstraintReaderBase
  {
    public TableIndexConstraintQuery()
      : base(DbObjectType.Table, "TableIndexesConstraints", true, true)
    {
    }

    public override string GetQuery(string text)
    {
      if (!Is2005())
      {
        throw new System.NotSupportedException();
      }

      return FormatQuery(
@"SELECT
    s.name AS schema_name
  , o.name AS parent_name
  , i.name
  , RTRIM(COALESCE(k.type, 'IX')) AS type
  , CAST(COALESCE(k.is_system_named, 0) AS bit) AS is_system_named
  , i.is_disabled
  , i.is_unique
  , i.is_unique_constraint
  , i.type AS index_type
  , i.is_padded
  , i.fill_factor
  , i.ignore_dup_key
#if(is_2008||is_azure)#
  , isnull(st.no_recompute, 0) AS is_statistic_no_recompute
  , i.filter_definition
#else#
  , COALESCE(st.no_recompute, 0) AS is_statistic_no_recompute
#endif#
  , i.allow_row_locks
  , i.allow_page_locks
#if(!is_azure)#
  , CASE WHEN 'PS' = dps.type THEN dps.name ELSE '' END AS partition_scheme
  , CASE WHEN 'FG' = dps.type THEN dps.name ELSE '' END AS file_group
  , dps.is_default AS is_default_filegroup
  , COALESCE(xi2.name, '') AS parent_index
  , xi.secondary_type_desc
#if(is_2008)#
  , CASE WHEN 'FD' = dfs.type THEN dfs.name ELSE '' END AS filestream_filegroup
  , CASE WHEN 'PS' = dfs.type THEN dfs.name ELSE '' END AS filestream_partitionscheme
#endif#
#endif#
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#else#
  , null AS is_system
#endif#
FROM sys.indexes i WITH (NOLOCK)
  JOIN sys.tables o WITH (NOLOCK) ON i.object_id = o.object_id
  JOIN sys.schemas s WITH (NOLOCK) ON o.schema_id = s.schema_id
  LEFT JOIN sys.key_constraints k WITH (NOLOCK) ON k.parent_object_id = i.object_id AND k.unique_index_id = i.index_id
#if(is_2008||is_azure)#
  LEFT JOIN sys.stats st WITH (NOLOCK) ON st.stats_id = i.index_id AND st.object_id = i.object_id
#else#
  LEFT JOIN (SELECT * FROM sys.stats WITH(NOLOCK) WHERE no_recompute = 1) st ON st.name = i.name AND st.object_id = i.object_id
#endif#
#if(!is_azure)#
  LEFT JOIN sys.xml_indexes xi WITH (NOLOCK) ON xi.object_id = i.object_id AND xi.index_id = i.index_id
  LEFT JOIN sys.xml_indexes xi2 WITH (NOLOCK) ON xi2.object_id = xi.object_id AND xi2.index_id = xi.using_xml_index_id
#if(is_2008)#
  LEFT JOIN sys.data_spaces dfs WITH (NOLOCK) ON dfs.data_space_id = o.filestream_data_space_id
#endif#
  LEFT JOIN sys.data_spaces dps WITH (NOLOCK) ON dps.data_space_id = i.data_space_id
#if(is_2012)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = k.parent_object_id AND fsd.object_id = k.object_id
#endif#
#endif#
WHERE
  i.index_id > 0
  AND i.is_hypothetical = 0
#if(is_backup)#
  AND RTRIM(o.type) IN ('U', 'IT')
#else#
  AND o.type IN ('U', 'IT')
#endif#
ORDER BY s.name, parent_name, i.name", GetAzureQueryParameter(), GetIsBackupParameter(), GetIs2012Parameter(), GetIs2008Parameter(), wPJZiQ2SqJ(), GetIs2014Directive());
    }
  }
} 
