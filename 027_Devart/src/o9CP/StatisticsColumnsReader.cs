namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.Repository;
    using System.Data;

    /// <summary>
    /// A reader for IndexColumns information
    /// </summary>
    internal class StatisticsColumnsReader : M9Ni
    {
        private readonly DbObjectType parentType;

        private IDescribeModelCollection statistics;
        private int lastIndex;
        private string parentName;
        private string parentSchema;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="type">parent object type on which statistics will be read</param>
        /// <param name="parentName">parent object name</param>
        /// <param name="schema">parent object schema name</param>
        public StatisticsColumnsReader(DbObjectType type, string parentName, string schema)
            : base("StatisticsColumns_" + type)
        {
            this.parentType = type;
            this.parentName = parentName;
            this.parentSchema = schema;
        }

        /// <summary>
        /// Fetch the statistics collection before reading
        /// </summary>
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            this.statistics = this.Context.GetCollection(this, this.parentType | DbObjectType.Statistic);
        }

        /// <summary>
        /// Request Index columns
        /// </summary>
        /// <param name="connType">Connection type</param>
        public override string GetQuery(string connType)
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
WHERE OBJECTPROPERTY(o.id, 'IsMSShipped') = 0 AND RTRIM(o.type) = {0} AND o.name = N{1} AND USER_NAME(o.uid) = N{2}
ORDER BY
  schema_name,
  object_name,
  statistic_name,
  c.colid";

            if (this.R9NO())
            {
                query = this.l9NY(@"SELECT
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
    AND name = N{1}
    AND SCHEMA_NAME(schema_id) = N{2}
  ) o
JOIN sys.stats s WITH(NOLOCK) ON s.object_id = o.object_id
JOIN sys.stats_columns sc WITH(NOLOCK) ON sc.stats_id = s.stats_id AND sc.object_id = s.object_id
JOIN sys.columns c WITH(NOLOCK) ON o.object_id = c.object_id AND c.column_id = sc.column_id
ORDER BY
  schema_name,
  object_name,
  statistic_name,
  sc.stats_column_id", this.Y95p());
            }

            return string.Format(query, F9NP(this.parentType), K9N2(this.parentName), K9N2(this.parentSchema));
        }

        public override void Read(IDataReader reader)
        {
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            string parentName = reader.GetString(reader.GetOrdinal("object_name"));
            string name = reader.GetString(reader.GetOrdinal("statistic_name"));
            string columnName = reader.GetString(reader.GetOrdinal("column_name"));

            var model = y9SL.v9S0(this.statistics, schemaName, parentName, name, ref this.lastIndex);
            if(model != null)
                this.L9SB(model, columnName, DbObjectType.Column, "TargetColumns");
        }
    }

}
