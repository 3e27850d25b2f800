namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using System;
    using System.Data;

    /// <summary>
    /// A reader for statistics of an object
    /// </summary>
    internal class StatisticsReader : j9HL
    { 
        /// <summary>
        /// Get a list of statistics
        /// </summary>
        /// <remarks>
        /// {0} [in] - type of parent object
        /// {1} [in] - parent name
        /// {2} [in] - schema name
        /// </remarks>
        private const string s_sql =
@"SELECT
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
WHERE RTRIM(o.type) = {0} AND o.name = N{1} AND USER_NAME(o.uid) = N{2}
ORDER BY USER_NAME(o.uid), o.name, s.name";

        /// <summary>
        /// Read some basic info on Statistics
        /// </summary>
        /// <param name="type">parent object type</param>
        /// <param name="parentName">parent object name</param>
        /// <param name="schema">parent object schema name</param>
        public StatisticsReader(DbObjectType type, string parentName, string schema)
            : base(type, "Statistics_" + type, parentName, schema)
        { 
        }

        public override string GetQuery(string connType)
        {
            string query = s_sql;
            if(this.R9NO())
                 query = this.l9NY(@"SELECT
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
  WHERE is_ms_shipped = 0 AND RTRIM(type) = {0} AND name = N{1} AND SCHEMA_NAME(schema_id) = N{2}
  ) o
JOIN sys.stats s WITH(NOLOCK) ON s.object_id = o.object_id
ORDER BY schema_name, o.name, s.name", this.h9Ns(), N953());
            return string.Format(query, F9NP(this.x9HO), K9N2(this.H9H2()), K9N2(this.u9HV()));
        }

        public override void Read(IDataReader reader)
        {
            var model = new SqlStatisticsModel(new ObjectModelName(this.Context.NameConverter), this.w9Ss());
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            string parentName = reader.GetString(reader.GetOrdinal("parent_name"));
            model.Name = reader.GetString(reader.GetOrdinal("statistic_name"));
            model.IsNorecompute = reader.GetBoolean(reader.GetOrdinal("no_recompute"));
            model.IsSystem = !reader.GetBoolean(reader.GetOrdinal("is_user_created"));
            if (this.R9NO())
            {
                model.LastUpdated = y9SL.j9Sj<DateTime?>(reader, "last_updated", null);
            }
            else
            {
                model.IsSystem = model.IsSystem || reader.GetBoolean(reader.GetOrdinal("is_auto"));
            }
            if(this.X9N4())
               model.FilterPredicate = reader.IsDBNull(reader.GetOrdinal("filter_definition")) ? null : reader.GetString(reader.GetOrdinal("filter_definition"));      
            if(this.t9NX())
               model.IsIncremental = reader.GetBoolean(reader.GetOrdinal("is_incremental"));
            this.t9Hc(model, schemaName, parentName);
        }
    }
}
