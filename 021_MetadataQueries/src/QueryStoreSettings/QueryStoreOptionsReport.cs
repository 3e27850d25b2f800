/*
 * Loads the current SQL Server database's Query Store settings into its model. BeforeFetch takes
 * the database model from the context, GetQuery supplies the SQL, and Read copies each result row
 * onto that model's QueryStore object, so BeforeFetch must run before Read.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.DbObjectModels;
using System;
using System.Data;

namespace QueryStoreSettings
{
    class QueryStoreOptionsReport : CollectionQueryBase
    {
        /// <summary>
        /// Set in BeforeFetch and used in Read, which would fail while it is still null.
        /// </summary>
        SqlDatabaseModel _Database;

        public QueryStoreOptionsReport()
            : base("DatabasesQueryStore")
        { }

        public override void BeforeFetch()
        {
            base.BeforeFetch();
            // The cast throws InvalidCastException if the root model is not a SqlDatabaseModel.
            _Database = (SqlDatabaseModel)Context.GetRootModel(DbObjectType.Database);
        }

        public override string GetQuery(string d)
        {
            // The query is built only for a non-Azure server at the 2016 version or later; any
            // other server gets a NotSupportedException.
            if (!IsAzureSqlDb() && IsServerVersionEqualOrMoreThanSqlServer2016())
            {
                return "SELECT" +
                    "\r\n  desired_state_desc," +
                    "\r\n  flush_interval_seconds," +
                    "\r\n  interval_length_minutes," +
                    "\r\n  max_storage_size_mb," +
                    "\r\n  stale_query_threshold_days," +
                    "\r\n  max_plans_per_query," +
                    "\r\n  query_capture_mode_desc," +
                    "\r\n  size_based_cleanup_mode_desc" +
                    "\r\nFROM sys.database_query_store_options";
            }
            throw new NotSupportedException();
        }

        public override void Read(IDataReader d)
        {
            // Integer columns pass 0 as the helper's default. Each row overwrites the same fields,
            // so with several rows the last one wins.
            _Database.QueryStore.DataFlushInterval = DataReaderHelper.GetColumnValue<int>(d, "flush_interval_seconds", 0);
            _Database.QueryStore.IntervalLength = DataReaderHelper.GetColumnValue<int>(d, "interval_length_minutes", 0);
            _Database.QueryStore.MaxPlans = DataReaderHelper.GetColumnValue<int>(d, "max_plans_per_query", 0);
            _Database.QueryStore.MaxStorageSize = DataReaderHelper.GetColumnValue<int>(d, "max_storage_size_mb", 0);
            _Database.QueryStore.StaleQueryThreshold = DataReaderHelper.GetColumnValue<int>(d, "stale_query_threshold_days", 0);
            // Text columns pass null as the default, and ParseUtils turns each description into
            // the model's value.
            _Database.QueryStore.Operation = ParseUtils.ParseOperationMode(DataReaderHelper.GetColumnValue<string>(d, "desired_state_desc", null));
            _Database.QueryStore.QueryCapture = ParseUtils.ParseQueryCaptureMode(DataReaderHelper.GetColumnValue<string>(d, "query_capture_mode_desc", null));
            _Database.QueryStore.SizeBasedCleanupMode = ParseUtils.ParseSizeBasedCleanup(DataReaderHelper.GetColumnValue<string>(d, "size_based_cleanup_mode_desc", null));
        }
    }
}
