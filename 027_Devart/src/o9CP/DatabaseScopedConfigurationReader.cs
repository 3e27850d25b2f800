/*
 * Reads SQL Server's database-scoped configuration into the root database model. GetQuery turns
 * the name/value rows of sys.database_scoped_configurations into one row of eight columns, a
 * primary and a secondary value for each of four settings. It throws NotSupportedException when
 * y9NC() is true or w9Nj() is false. BeforeFetch must run before Read, because it stores the model
 * that Read writes into.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
    class DatabaseScopedConfigurationReader : M9Ni
    {
        /// <summary>
        /// Root database model set by BeforeFetch; it stays null until then, so Read depends on
        /// that call order.
        /// </summary>
        private SqlDatabaseModel databaseModel;

        public DatabaseScopedConfigurationReader()
            : base("DatabasesScoped")
        {
        }

        public override string GetQuery(string name)
        {
            if (y9NC() || !w9Nj())
                throw new NotSupportedException();

            // Each MAX(CASE ...) keeps the row whose name matches its setting, and every other row
            // contributes NULL. A setting with no row therefore leaves its column NULL.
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
FROM sys.database_scoped_configurations WITH (NOLOCK)";
        }

        public override void BeforeFetch()
        {
            base.BeforeFetch();
            // The cast expects the Database root model to be a SqlDatabaseModel; any other type
            // throws InvalidCastException here.
            databaseModel = (SqlDatabaseModel)Context.GetRootModel(global::Devart.SytaTor.DbObjectType.Database);
        }

        public override void Read(IDataReader reader)
        {
            databaseModel.MaxDop.PrimaryValue = reader.GetInt32(reader.GetOrdinal("maxpod"));
            var ordinal = reader.GetOrdinal("maxpod_secondary");
            // A NULL secondary value leaves the model's existing SecondaryValue untouched. For
            // example, MAXDOP with value 4 and value_for_secondary NULL sets only PrimaryValue, to
            // 4.
            if (!reader.IsDBNull(ordinal))
                databaseModel.MaxDop.SecondaryValue = reader.GetInt32(ordinal);

            // The three on/off settings map any nonzero value to true, so 1 gives true and 0 gives
            // false.
            databaseModel.LegacyCardinalityEstimation.PrimaryValue = reader.GetInt32(reader.GetOrdinal("legacy_cardinality_estimation")) != 0;
            ordinal = reader.GetOrdinal("legacy_cardinality_estimation_secondary");
            if (!reader.IsDBNull(ordinal))
                databaseModel.LegacyCardinalityEstimation.SecondaryValue = reader.GetInt32(ordinal) != 0;

            databaseModel.ParameterSniffing.PrimaryValue = reader.GetInt32(reader.GetOrdinal("parameter_sniffing")) != 0;
            ordinal = reader.GetOrdinal("parameter_sniffing_secondary");
            if (!reader.IsDBNull(ordinal))
                databaseModel.ParameterSniffing.SecondaryValue = reader.GetInt32(ordinal) != 0;

            databaseModel.QueryOptimizerHotfixes.PrimaryValue = reader.GetInt32(reader.GetOrdinal("query_optimizer_hotfixes")) != 0;
            ordinal = reader.GetOrdinal("query_optimizer_hotfixes_secondary");
            if (!reader.IsDBNull(ordinal))
                databaseModel.QueryOptimizerHotfixes.SecondaryValue = reader.GetInt32(ordinal) != 0;
        }
    }
}
