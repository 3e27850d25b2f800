/*
 * Loads database-scoped configuration settings into the root database model. BeforeFetch caches
 * that model, GetQuery supplies a query that returns one row, and Read copies four settings onto
 * the model, each with a primary value and an optional secondary value. BeforeFetch has to run
 * before Read, because Read dereferences the cached model.
 */
using System;
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace DatabaseScopedConfigs
{
	
	internal class DatabaseScopedConfigLoader : ObjectLoaderBase
	{
		/// <summary>
		/// Root database model that Read writes into; it stays null until BeforeFetch runs.
		/// </summary>
		private SqlDatabaseModel databaseModel;
		
		public DatabaseScopedConfigLoader()
			: base("DatabasesScoped")
		{
		}

		public override string GetQuery(string connectionString)
		{
			// Every other outcome of these two checks ends in the NotSupportedException below.
			if (!IsZeroCompat() && Is160Compat())
			{
				// Each MAX(CASE ...) takes the value from one named catalog row and yields NULL
				// for all other rows, which MAX skips, so the rows fold into one result row; a
				// MAXDOP row with value 4 gives maxpod = 4.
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

		
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			databaseModel = (SqlDatabaseModel) Context.GetRootModel(DbObjectType.Database);
		}

		
		public override void Read(IDataReader dataReader)
		{
			// Primary columns are read without a null check. A secondary value is assigned only
			// when its column is not NULL; otherwise the model keeps whatever it held before.
			databaseModel.MaxDop.PrimaryValue = dataReader.GetInt32(dataReader.GetOrdinal("maxpod"));
			var ordinal = dataReader.GetOrdinal("maxpod_secondary");
			if (!dataReader.IsDBNull(ordinal))
			{
				databaseModel.MaxDop.SecondaryValue = dataReader.GetInt32(ordinal);
			}

			// Integer settings become booleans by comparing them with zero, so 1 gives true and 0
			// gives false.
			databaseModel.LegacyCardinalityEstimation.PrimaryValue = dataReader.GetInt32(dataReader.GetOrdinal("legacy_cardinality_estimation")) != 0;
			ordinal = dataReader.GetOrdinal("legacy_cardinality_estimation_secondary");
			if (!dataReader.IsDBNull(ordinal))
			{
				databaseModel.LegacyCardinalityEstimation.SecondaryValue = dataReader.GetInt32(ordinal) != 0;
			}

			databaseModel.ParameterSniffing.PrimaryValue = dataReader.GetInt32(dataReader.GetOrdinal("parameter_sniffing")) != 0;
			ordinal = dataReader.GetOrdinal("parameter_sniffing_secondary");
			if (!dataReader.IsDBNull(ordinal))
			{
				databaseModel.ParameterSniffing.SecondaryValue = dataReader.GetInt32(ordinal) != 0;
			}

			databaseModel.QueryOptimizerHotfixes.PrimaryValue = dataReader.GetInt32(dataReader.GetOrdinal("query_optimizer_hotfixes")) !=  0;
			ordinal = dataReader.GetOrdinal("query_optimizer_hotfixes_secondary");
			if (!dataReader.IsDBNull(ordinal))
			{
				databaseModel.QueryOptimizerHotfixes.SecondaryValue = dataReader.GetInt32(ordinal) != 0;
			}
		}
	}
}
