/*
 * Loads the user tables and views of one database as a background operation and delivers them as
 * destination view models, sorted by schema-qualified key. DoWork picks a catalog query by server
 * version, quotes each name and tags each row as a table or a view using the type ids passed in;
 * OnDone hands the set to listeners as the result. A finished load that was not cancelled is kept
 * in a per-instance cache and reused when the operation runs again without refresh. DoCancel stops
 * the running query through the shared command field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.SqlServer.ViewModels
{
    internal class TablesAndViewsLoadOperation : Devart.Shell.Common.AsyncOperation.AsyncOperation, IDisposable
    {
        private const ValidateOptions QuoteOptions = (ValidateOptions)40;
        private const SchemaType DatabaseSchemaType = (SchemaType)2;

        /// <summary>
        /// Used for version numbers below 9000000 and reads the older catalog tables. Row counts
        /// come from the heap or clustered index entry, and objects shipped by Microsoft and system
        /// tables are excluded. The placeholder takes an optional USE statement.
        /// </summary>
        private const string LegacyTablesAndViewsSql = @"{0}
SELECT o.id AS object_id
     , o.name AS table_name
     , USER_NAME(o.uid) AS schema_name
     , o.type as object_type
     , i.rowcnt AS rows
FROM dbo.sysobjects o WITH (NOLOCK)
LEFT JOIN dbo.sysindexes i WITH (NOLOCK) ON i.id = o.id
    AND i.indid < 2
WHERE o.xtype IN ('U', 'S', 'V')
AND(OBJECTPROPERTY(o.id, N'IsMSShipped') + OBJECTPROPERTY(o.id, 'IsSystemTable') = 0)
ORDER BY schema_name
       , table_name
";

        /// <summary>
        /// Row counts add up the partitions of the heap or clustered index, and objects shipped by
        /// Microsoft or flagged with the database-tools extended property are left out.
        /// </summary>
        private const string TablesAndViewsSql = @"{0}
SELECT 
o.object_id,
o.name as object_name,
s.name AS schema_name,
o.type as object_type,
t.rows as rows
FROM sys.all_objects o WITH (NOLOCK)
JOIN sys.schemas s WITH (NOLOCK) ON o.[schema_id] = s.[schema_id]
LEFT JOIN (SELECT p.[object_id], rows = SUM(p.[rows])
FROM sys.partitions p WITH (NOLOCK)
WHERE p.index_id IN (0, 1)
GROUP BY p.[object_id]
) t ON t.[object_id] = o.[object_id]
WHERE (o.[type] = 'V' OR o.[type] = 'U') AND
(CAST(CASE WHEN o.is_ms_shipped = 1 THEN 1
 WHEN (SELECT major_id FROM sys.extended_properties WITH (NOLOCK)
 WHERE major_id = o.object_id AND minor_id = 0 AND class = 1 AND name = 'microsoft_database_tools_support') IS NOT NULL THEN 1
ELSE 0 END AS bit) = 0)";

        private bool _disposed;
        /// <summary>
        /// Set only while DoWork runs, so DoCancel can reach the executing command from another
        /// thread.
        /// </summary>
        private IDbCommandExtension _command;
        private OrderedSet<TablesAndViewsDestinationViewModel> _tablesAndViews;
        private IDatabase _database;
        private Dictionary<string, int> _objectTypeIds;
        private bool _refresh;
        private ISchemaObjectNameConverter _nameConverter;
        /// <summary>
        /// Created per instance and locked on every read and write.
        /// </summary>
        private Dictionary<IDatabase, OrderedSet<TablesAndViewsDestinationViewModel>> _cache;

        public TablesAndViewsLoadOperation(IDatabase database, Dictionary<string, int> objectTypeIds, bool refresh, ISchemaObjectNameConverter nameConverter)
            : base(null, true)
        {
            _database = database;
            _objectTypeIds = objectTypeIds;
            _refresh = refresh;
            _nameConverter = nameConverter;
            _cache = new Dictionary<IDatabase, OrderedSet<TablesAndViewsDestinationViewModel>>();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            if (disposing)
            {
                _cache.Clear();
                _tablesAndViews = null;
            }
            _disposed = true;
        }

        protected override void DoWork()
        {
            lock (_cache)
            {
                // With refresh off and a cached entry for this database, the cached set becomes
                // the result and no query runs.
                if (!_refresh && _cache.ContainsKey(_database))
                {
                    _tablesAndViews = _cache[_database];
                    return;
                }
            }

            // Items are ordered by key, so the order of rows returned by the query does not matter
            // here.
            _tablesAndViews = new OrderedSet<TablesAndViewsDestinationViewModel>(
                (x, y) => SortKey.Compare(x.Key, y.Key));
            // Both keys must be in the map, or the lookup throws before any query runs.
            int tableTypeId = _objectTypeIds["Table"];
            int viewTypeId = _objectTypeIds["View"];

            _command = _database.ConnectionSupport.CreateCommand(null);
            try
            {
                _database.ConnectionSupport.OpenFromAsyncOperation(this);
                _command.Connection = _database.ConnectionSupport.LockIDbConnection(null);
                try
                {
                    string databaseName = _nameConverter.Validate(_database.Name, QuoteOptions);
                    // The USE prefix switches database only for this one schema type; otherwise
                    // the query runs in the connection's current database.
                    string useStatement = _database.SchemaType == DatabaseSchemaType ? "USE " + databaseName : string.Empty;
                    string sql = _database.ConnectionSupport.ServerInformation.ServerVersionNumber < 9000000
                        ? string.Format(LegacyTablesAndViewsSql, useStatement)
                        : string.Format(TablesAndViewsSql, useStatement);

                    using (IDataReader reader = QueryHelper.ExecuteReader(_command, sql, _database.ConnectionSupport.ServerInformation))
                    {
                    while (!CancelRequested && reader.Read())
                    {
                        string name = reader.GetString(1);
                        string schema = reader.GetString(2);
                        // Type codes can carry padding, so "V " trims to "V"; every other code,
                        // including system tables from the older query, counts as a table.
                        string objectType = reader.GetString(3).Trim();
                        object rowsValue = reader.GetValue(4);
                        long? rows = null;
                        if (rowsValue != DBNull.Value)
                            rows = (long)rowsValue;

                        name = _nameConverter.Validate(name, QuoteOptions);
                        schema = _nameConverter.Validate(schema, QuoteOptions);
                        // The key is the quoted schema and name pair used for sorting; the full
                        // name also carries the database.
                        string key = _nameConverter.Build(new string[] { schema, name });
                        string fullName = _nameConverter.Build(new string[] { databaseName, schema, name });
                        int typeId = objectType.CompareTo("V") == 0 ? viewTypeId : tableTypeId;

                        // Checked again so that a cancel arriving after the row is read leaves it
                        // out.
                        if (!CancelRequested)
                            _tablesAndViews.Add(new TablesAndViewsDestinationViewModel(key, fullName, rows, typeId, null));
                    }
                    reader.Close();
                    }
                }
                finally
                {
                    // The connection is released and detached whether the read succeeds or throws.
                    _database.ConnectionSupport.UnlockIDbConnection(_command.Connection, true, false);
                    _command.Connection = null;
                }

                // A set built while cancelled is not cached, so the next run queries again.
                if (!CancelRequested)
                {
                    lock (_cache)
                    {
                        _cache[_database] = _tablesAndViews;
                    }
                }
            }
            finally
            {
                _command = null;
            }
        }

        protected override void DoCancel()
        {
            base.DoCancel();
            // Read into a local because DoWork clears the field in its finally block.
            IDbCommandExtension command = _command;
            if (command != null && command.IsExecuting)
                command.Cancel();
        }

        protected override void OnDone(AsyncOperationEventArgs e)
        {
            // The result is whatever set DoWork built, which may be partial after a cancel.
            base.OnDone(new AsyncOperationEventArgs(this, _tablesAndViews));
        }
    }
}
