/*
 * Loads the current database's scoped configuration settings into the root database model.
 * BeforeFetch must run before Read, because it caches the database model that Read writes to; Read
 * builds no object of its own. GetQuery turns the catalog's one-row-per-setting layout into a
 * single row with a primary and a secondary column for each setting. Read copies those columns
 * into the paired PrimaryValue and SecondaryValue properties.
 */
namespace DatabaseScopedConfigs
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.DbObjectModels;

    internal class DatabaseScopedConfigReader : CollectionQueryBase
    {
        /// <summary>
        /// Root database model cached by BeforeFetch; Read stores every value on it and adds no
        /// model to the result.
        /// </summary>
        private Devart.SytaTor.DbObjectModels.SqlServer.SqlDatabaseModel database;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseScopedConfigReader()
            : base("DatabasesScoped")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schema)
        {
            // Only non-Azure servers at 2016 or later get a query; any other server gets
            // NotSupportedException.
            if (!this.IsAzure() && this.Is2016OrLater())
            {
                // Each MAX(CASE ...) pivots one setting. For MAXDOP, only the row named 'MAXDOP'
                // yields a non-NULL value, so if that row holds 4, maxpod is 4 and the single
                // result row carries every setting side by side.
                return @"
SELECT
  MAX(CASE WHEN name = 'MAXDOP' THEN value END) AS maxpod,
  MAX(CASE WHEN name = 'MAXDOP' THEN value_for_secondary END) AS maxpod_secondary,
  MAX(CASE WHEN name = 'LEGACY_CARDINALITY_ESTIMATION' THEN value END) AS legacy_cardinality_estimation,
  MAX(CASE WHEN name = 'LEGACY_CARDINALITY_ESTIMATION' THEN value_for_secondary END) AS legacy_cardinality_estimation_secondary,
  MAX(CASE WHEN name = 'PARAMETER_SNIFFING' THEN value END) AS parameter_sniffing,
  MAX(CASE WHEN name = 'PARAMETER_SNIFFING' THEN value_for_secondary END) AS parameter_sniffing_secondary,
  MAX(CASE WHEN name = 'QUERY_OPTIMIZER_HOTFIXES' THEN value END) AS query_optimizer_hotfixes,
  MAX(CASE WHEN name = 'QUERY_OPTIMIZER_HOTFIXES' THEN value_for_secondary END) AS query_optimizer_hotfixes_secondary
FROM sys.database_scoped_configurations";
            }

            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            this.database = (Devart.SytaTor.DbObjectModels.SqlServer.SqlDatabaseModel)this.Context.GetRootModel(Devart.SytaTor.DbObjectType.Database);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            // Primary values are read with no NULL check, but each secondary value is set only
            // when it is non-NULL, so a NULL secondary leaves that property unchanged.
            this.database.MaxDop.PrimaryValue = reader.GetInt32(reader.GetOrdinal("maxpod"));
            int ordinal = reader.GetOrdinal("maxpod_secondary");
            if (!reader.IsDBNull(ordinal))
            {
                this.database.MaxDop.SecondaryValue = reader.GetInt32(ordinal);
            }

            // Switch settings become booleans by comparing with zero: 1 gives true and 0 gives
            // false.
            this.database.LegacyCardinalityEstimation.PrimaryValue = reader.GetInt32(reader.GetOrdinal("legacy_cardinality_estimation")) != 0;
            ordinal = reader.GetOrdinal("legacy_cardinality_estimation_secondary");
            if (!reader.IsDBNull(ordinal))
            {
                this.database.LegacyCardinalityEstimation.SecondaryValue = reader.GetInt32(ordinal) != 0;
            }

            this.database.ParameterSniffing.PrimaryValue = reader.GetInt32(reader.GetOrdinal("parameter_sniffing")) != 0;
            ordinal = reader.GetOrdinal("parameter_sniffing_secondary");
            if (!reader.IsDBNull(ordinal))
            {
                this.database.ParameterSniffing.SecondaryValue = reader.GetInt32(ordinal) != 0;
            }

            this.database.QueryOptimizerHotfixes.PrimaryValue = reader.GetInt32(reader.GetOrdinal("query_optimizer_hotfixes")) != 0;
            ordinal = reader.GetOrdinal("query_optimizer_hotfixes_secondary");
            if (!reader.IsDBNull(ordinal))
            {
                this.database.QueryOptimizerHotfixes.SecondaryValue = reader.GetInt32(ordinal) != 0;
            }
        }
    }
}
