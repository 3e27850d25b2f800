using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace MetadataQueries.StatisticsColumns 
{
  /// <summary>
  /// Fetches statistics columns
  /// </summary>
  internal class StatisticsColumnsQuery : CollectionQueryBase
  {
    private readonly DbObjectType objectType;
    private IDescribeModelCollection statistics;
    private int statisticIndex;

    public StatisticsColumnsQuery(DbObjectType dbObjectType)
      : base("StatisticsColumns_" + dbObjectType)
    {
      objectType = dbObjectType;
    }

    public override void BeforeFetch()
    {
      base.BeforeFetch();
      statistics = Context.GetCollection(this, objectType | DbObjectType.Statistic);
    }

    public override string GetQuery(string text)
    {
      string query = @"SELECT
    USER_NAME(o.uid) AS schema_name
  , o.name AS object_name
  , s.name AS statistic_name
  , c.name column_name
FROM
  dbo.sysobjects AS o WITH(NOLOCK)
INNER JOIN
  dbo.sysindexes AS s WITH(NOLOCK)
  ON (s.indid > 0 AND indid < 255) AND (s.id = o.id)
INNER JOIN
  dbo.sysindexkeys AS ik WITH(NOLOCK)
  ON ik.indid = CAST(s.indid AS int) AND ik.id = s.id
INNER JOIN
  dbo.syscolumns AS c WITH(NOLOCK)
  ON c.id = ik.id and c.colid = ik.colid
WHERE OBJECTPROPERTY(o.id, 'IsMSShipped') = 0 AND RTRIM(o.type) = {0}
ORDER BY
  schema_name,
  object_name,
  statistic_name,
  c.colid";

      if (Is2005())
      {
        query = FormatQuery(
          @"SELECT
    schema_name
  , o.name AS object_name
  , s.name AS statistic_name
  , c.name AS column_name
FROM (
  SELECT 
      object_id
    , name
    , SCHEMA_NAME(schema_id) AS schema_name
  FROM sys.objects o WITH (NOLOCK)
  WHERE is_ms_shipped = 0
#if(is_backup)#
    AND RTRIM(type) = {0}
#else#
    AND type = {0}
#endif#
  ) o
JOIN sys.stats s WITH(NOLOCK) ON s.object_id = o.object_id
JOIN sys.stats_columns sc WITH(NOLOCK) ON sc.stats_id = s.stats_id AND sc.object_id = s.object_id
JOIN sys.columns c WITH(NOLOCK) ON o.object_id = c.object_id AND c.column_id = sc.column_id
ORDER BY
  schema_name,
  object_name,
  statistic_name,
  sc.stats_column_id",
          GetIsBackupParameter());
      }

      return string.Format(query, GetTypeCodes(objectType));
    }

    public override void Read(IDataReader idr)
    {
      var schemaName = idr.GetString(idr.GetOrdinal("schema_name"));
      var objectName = idr.GetString(idr.GetOrdinal("object_name"));
      var statisticName = idr.GetString(idr.GetOrdinal("statistic_name"));
      var columnName = idr.GetString(idr.GetOrdinal("column_name"));

      var statistic = DataReaderHelper.FindModel(statistics, schemaName, objectName, statisticName, ref statisticIndex);
      if (statistic != null)
      {
        AddReference(statistic, columnName, DbObjectType.Column, "TargetColumns");
      }
    }
  }
} 
