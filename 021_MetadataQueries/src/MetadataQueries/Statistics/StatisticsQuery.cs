using System;
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace MetadataQueries.Statistics
{
  /// <summary>
  /// Fetches statistics
  /// </summary>
  internal class StatisticsQuery : ExtendedPropertyReaderBase
  {
    public StatisticsQuery(DbObjectType dbObjectType)
    : base(dbObjectType, "Statistics_" + dbObjectType)
    {
    }

    public override string GetQuery(string text)
    {
       string query =  @"SELECT
  USER_NAME(o.uid) AS schema_name,
  o.name AS parent_name,
  s.name AS statistic_name,
  CAST(s.status & 16777216 AS bit) AS no_recompute,
  INDEXPROPERTY(s.id, s.name, 'IsStatistics') AS is_user_created,
  INDEXPROPERTY(s.id, s.name, 'IsAutoStatistics') AS is_auto
FROM
  dbo.sysobjects AS o WITH(NOLOCK)
INNER JOIN
  dbo.sysindexes AS s WITH(NOLOCK)
  ON (s.indid > 0 AND indid < 255) AND (s.id = o.id)
WHERE RTRIM(o.type) = {0}
ORDER BY USER_NAME(o.uid), o.name, s.name";

      if (Is2005())
      {
        query = FormatQuery(
@"SELECT
    schema_name
  , o.name AS parent_name
  , s.name AS statistic_name
  , s.no_recompute AS no_recompute
  , s.user_created AS is_user_created
  , STATS_DATE(s.object_id, s.stats_id) AS last_updated
#if(is_2008)#
  , s.filter_definition AS filter_definition
#endif#
#if(is_2014)#
  , s.is_incremental
#endif#
FROM (
  SELECT
      object_id
    , name
    , SCHEMA_NAME(schema_id) AS schema_name
  FROM sys.objects WITH (NOLOCK)
  WHERE is_ms_shipped = 0 AND RTRIM(type) = {0}
  ) o
JOIN sys.stats s WITH(NOLOCK) ON s.object_id = o.object_id
ORDER BY schema_name, o.name, s.name", GetIs2008Parameter(), GetIs2014Directive());
      }
      
      return string.Format(query, GetTypeCodes(ParentType));
    }
    
    public override void Read(IDataReader idr)
    {
      var iDbObjectModel = new SqlStatisticsModel(new ObjectModelName(Context.NameConverter), GetLocation());
      var schemaName = idr.GetString(idr.GetOrdinal("schema_name"));
      var parentName = idr.GetString(idr.GetOrdinal("parent_name"));
      iDbObjectModel.Name = idr.GetString(idr.GetOrdinal("statistic_name"));
      iDbObjectModel.IsNorecompute = idr.GetBoolean(idr.GetOrdinal("no_recompute"));
      iDbObjectModel.IsSystem = !idr.GetBoolean(idr.GetOrdinal("is_user_created"));
      if (Is2005())
      {
        iDbObjectModel.LastUpdated = DataReaderHelper.GetValueOrDefault<DateTime?>(idr, "last_updated", default(DateTime?));
      }
      else
      {
        iDbObjectModel.IsSystem = iDbObjectModel.IsSystem || idr.GetBoolean(idr.GetOrdinal("is_auto"));
      }

      if (IsSqlServer2008OrNewer())
      {
        iDbObjectModel.FilterPredicate = idr.IsDBNull(idr.GetOrdinal("filter_definition")) ? null : idr.GetString(idr.GetOrdinal("filter_definition"));
      }
      
      if (Is2014OrLater())
      {
        iDbObjectModel.IsIncremental = idr.GetBoolean(idr.GetOrdinal("is_incremental"));
      }

      AddChildModel(iDbObjectModel, schemaName, parentName);
    }
  }
} 
