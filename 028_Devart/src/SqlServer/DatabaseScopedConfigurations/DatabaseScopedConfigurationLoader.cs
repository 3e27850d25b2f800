/*
 * Loads SQL Server database-scoped configuration settings into the root database model. GetQuery
 * returns one query that turns the name/value rows of sys.database_scoped_configurations into a
 * single row. BeforeFetch must run before Read, because it looks up the database model that Read
 * writes into. Read copies each setting's primary value and copies its secondary value only when
 * that value is non-null.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace SqlServer.DatabaseScopedConfigurations
{
	internal class DatabaseScopedConfigurationLoader : SqlLoaderBase
	{
		/// <summary>
		/// Set by BeforeFetch and used by Read, so a Read without an earlier BeforeFetch would find
		/// it null.
		/// </summary>
		private SqlDatabaseModel database;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DatabaseScopedConfigurationLoader() : base("DatabasesScoped")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string name)
		{
			// The query is returned only when PodmuCGQc() is false and KohdIrdsX() is true; any
			// other combination throws NotSupportedException.
			if (!PodmuCGQc() && KohdIrdsX())
			{
				// Each MAX(CASE ...) keeps the value from the row whose name matches, so the
				// result has one column per setting and replica role; a missing setting yields
				// NULL.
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
			else
			{
				throw new NotSupportedException();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			database = (SqlDatabaseModel)base.Context.GetRootModel(DbObjectType.Database);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader)
		{
			// Primary values are read with no null check, while a NULL secondary is skipped and
			// leaves the model's existing SecondaryValue unchanged.
			database.MaxDop.PrimaryValue = reader.GetInt32(reader.GetOrdinal("maxpod"));
			int ordinal = reader.GetOrdinal("maxpod_secondary");
			if (!reader.IsDBNull(ordinal)) {
				database.MaxDop.SecondaryValue = reader.GetInt32(ordinal);
			}
			// Any non-zero integer becomes true, so 1 maps to true and 0 to false.
			database.LegacyCardinalityEstimation.PrimaryValue = reader.GetInt32(reader.GetOrdinal("legacy_cardinality_estimation")) != 0;
			ordinal = reader.GetOrdinal("legacy_cardinality_estimation_secondary");
			if (!reader.IsDBNull(ordinal)) {
				database.LegacyCardinalityEstimation.SecondaryValue = reader.GetInt32(ordinal) != 0;
			}
			database.ParameterSniffing.PrimaryValue = reader.GetInt32(reader.GetOrdinal("parameter_sniffing")) != 0;
			ordinal = reader.GetOrdinal("parameter_sniffing_secondary");
			if (!reader.IsDBNull(ordinal)) {
				database.ParameterSniffing.SecondaryValue = reader.GetInt32(ordinal) != 0;
			}
			database.QueryOptimizerHotfixes.PrimaryValue = reader.GetInt32(reader.GetOrdinal("query_optimizer_hotfixes")) != 0;
			ordinal = reader.GetOrdinal("query_optimizer_hotfixes_secondary");
			if (!reader.IsDBNull(ordinal)) {
				database.QueryOptimizerHotfixes.SecondaryValue = reader.GetInt32(ordinal) != 0;
			}
		}
	}
}
