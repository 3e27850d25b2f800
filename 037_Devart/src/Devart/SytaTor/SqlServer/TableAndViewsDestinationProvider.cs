/*
 * Loads the user tables and views of one SQL Server database as an asynchronous operation and
 * hands the sorted list back as the result of the completion event. DoWork picks one of two
 * catalog queries by server version. It turns each row into a view model with a display name, a
 * database-qualified key, an optional row count and an icon index. It then stores the finished set
 * in a per-instance cache keyed by database. DoWork and DoCancel share the command field, so a
 * cancel request can abort a running query, and OnDone publishes whatever dataSource holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Devart.SytaTor.Data;
using Devart.Shell.Common.AsyncOperation;
using Devart.SytaTor.SqlServer.ViewModels;
using Devart.SytaTor.Utils;
using Wintellect.PowerCollections;
using IDatabase = Devart.SytaTor.IDatabase;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
    class TableAndViewsDestinationProvider : AsyncOperation, IDisposable
    {
        private bool disposed;
        /// <summary>
        /// Set only while DoWork is between creating the command and finishing; DoCancel reads it,
        /// and null means there is nothing to cancel.
        /// </summary>
        private IDbCommandExtension command = null;

        /// <summary>
        /// Query for servers whose version number is below 9000000, using the older catalog tables;
        /// {0} receives an optional USE statement. Row counts come from the sysindexes entry with
        /// indid below 2, and the LEFT JOIN leaves the count NULL where no such entry exists.
        /// </summary>
        const string sqlScriptTemplate2000 = @"{0}
                                                    SELECT o.id AS object_id
                                                         , o.name AS table_name
                                                         , USER_NAME(o.uid) AS schema_name
                                                         , o.type as object_type
                                                         , i.rowcnt AS rows
                                                    FROM dbo.sysobjects o
                                                    LEFT JOIN dbo.sysindexes i ON i.id = o.id
                                                        AND i.indid < 2
                                                    WHERE o.xtype IN ('U', 'S', 'V')
                                                    AND(OBJECTPROPERTY(o.id, N'IsMSShipped') + OBJECTPROPERTY(o.id, 'IsSystemTable') = 0)
                                                    ORDER BY schema_name
                                                           , table_name
                                                    ";

        /// <summary>
        /// Query for newer servers, limited to user tables and views, with rows summed over
        /// partitions of index_id 0 or 1. The CASE expression drops objects shipped by the server
        /// or carrying the tools-support extended property. There is no ORDER BY, because ordering
        /// comes from the OrderedSet.
        /// </summary>
        const string sqlScriptTemplate2005 = @"{0}
                                                    SELECT 
                                                    o.object_id,
                                                    o.name as object_name,
                                                    s.name AS schema_name,
                                                    o.type as object_type,
                                                    t.rows as rows
                                                    FROM sys.all_objects o
                                                    JOIN sys.schemas s ON o.[schema_id] = s.[schema_id]
                                                    LEFT JOIN (SELECT p.[object_id], rows = SUM(p.[rows])
                                                    FROM sys.partitions p
                                                    WHERE p.index_id IN (0, 1)
                                                    GROUP BY p.[object_id]
                                                    ) t ON t.[object_id] = o.[object_id]
                                                    WHERE (o.[type] = 'V' OR o.[type] = 'U') AND 
                                                    (CAST(CASE WHEN o.is_ms_shipped = 1 THEN 1
                                                     WHEN (SELECT major_id FROM sys.extended_properties 
                                                     WHERE major_id = o.object_id AND minor_id = 0 AND class = 1 AND name = 'microsoft_database_tools_support') IS NOT NULL THEN 1
                                                    ELSE 0 END AS bit) = 0)";


        /// <summary>
        /// Result of the last DoWork, ordered by SortKey comparison of each view model's Key; the
        /// same instance is stored in the cache.
        /// </summary>
        OrderedSet<TablesAndViewsDestinationViewModel> dataSource;
        IDatabase database;
        /// <summary>
        /// DoWork reads both a "Table" and a "View" entry, so a missing one makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<string, int> listContentTypes;
        /// <summary>
        /// When true, DoWork skips the cache lookup and queries the server again.
        /// </summary>
        bool forceLoadObjects;
        ISchemaObjectNameConverter nameConverter;
        /// <summary>
        /// Created per provider instance, so cached lists are reused only across repeated runs of
        /// this same object; access is guarded by locking on it.
        /// </summary>
        Dictionary<IDatabase, OrderedSet<TablesAndViewsDestinationViewModel>> dataSourceCache;
        public TableAndViewsDestinationProvider(IDatabase database, Dictionary<string, int> listContentTypes, bool forceLoadObjects, ISchemaObjectNameConverter nameConverter)
            : base()
        {
            this.database = database;
            this.listContentTypes = listContentTypes;
            this.forceLoadObjects = forceLoadObjects;
            this.nameConverter = nameConverter;
            dataSourceCache = new Dictionary<IDatabase, OrderedSet<TablesAndViewsDestinationViewModel>>();
        }

        #region | IDisposable |
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Managed cleanup runs only on the explicit Dispose path; the disposed flag turns
                // further calls into no-ops.
                if (disposing)
                {
                    dataSourceCache.Clear();
                    dataSource = null;
                }
                disposed = true;
            }
        }
        #endregion

        protected override void DoWork()
        {

            //таблицы, представления
            lock (dataSourceCache)
            {
                // A cache hit returns early; OnDone still publishes the cached set as the result.
                if (!forceLoadObjects && dataSourceCache.ContainsKey(database))
                {
                    dataSource = dataSourceCache[database];
                    return;
                }
            }
            dataSource = new OrderedSet<TablesAndViewsDestinationViewModel>(delegate(TablesAndViewsDestinationViewModel a, TablesAndViewsDestinationViewModel b)
                {
                    return SortKey.Compare(a.Key,b.Key);
                });
        
            int listContentTypeAsTable = listContentTypes["Table"];
            int listContentTypeAsView = listContentTypes["View"];
         

            // Assigned before the connection opens so DoCancel can reach it; the outer finally
            // clears it on every exit, including exceptions.
            command = database.ConnectionSupport.CreateCommand();
            try
            {
                database.ConnectionSupport.OpenFromAsyncOperation(this);
                command.Connection = database.ConnectionSupport.LockIDbConnection();
                try
                {
                    string scriptTemplate;
                    // The database name is validated like the object names because it feeds both
                    // the USE prefix and every key.
                    string dbName = nameConverter.Validate(database.Name, Devart.SytaTor.ValidateOptions.ValidateBrackets | Devart.SytaTor.ValidateOptions.EncloseFullyNamesOnly);
                    // In both branches the USE prefix is added only when SchemaType is MSSQL2005;
                    // otherwise {0} becomes empty and the query runs against the connection's
                    // current database.
                    if (database.ConnectionSupport.ServerInformation.ServerVersionNumber < 9000000)
                    {
                        scriptTemplate = String.Format(sqlScriptTemplate2000, database.SchemaType == Devart.SytaTor.SchemaType.MSSQL2005 ? "USE " + dbName : string.Empty);
                    }
                    else
                    {
                        scriptTemplate = String.Format(sqlScriptTemplate2005, database.SchemaType == Devart.SytaTor.SchemaType.MSSQL2005 ? "USE " + dbName : string.Empty);
                    }

                    using (IDataReader reader = QueryHelper.ExecuteReader(command, scriptTemplate, database.ConnectionSupport.ServerInformation))
                    {
                    while (reader.Read())
                    {
                        object objectId = reader.GetValue(0);

                        string tableName = reader.GetString(1);
                        string schemaName = reader.GetString(2);
                        // The type code can arrive space-padded, so trimming lets a view's code
                        // match "V" below.
                        string objectType = reader.GetString(3).Trim();

                        object row = reader.GetValue(4);

                        // A NULL count stays null; any other value is unboxed as long, which
                        // requires the column to arrive as a 64-bit integer.
                        long? rows = null;
                        if (row != DBNull.Value)
                            rows = ((long)row);

                        tableName = nameConverter.Validate(tableName, Devart.SytaTor.ValidateOptions.ValidateBrackets | Devart.SytaTor.ValidateOptions.EncloseFullyNamesOnly);
                        schemaName = nameConverter.Validate(schemaName, Devart.SytaTor.ValidateOptions.ValidateBrackets | Devart.SytaTor.ValidateOptions.EncloseFullyNamesOnly);

                        // Example: schema dbo and table Orders give a name built from {dbo,
                        // Orders} and a key built from {dbName, dbo, Orders}. The key adds the
                        // database, so equal names from different databases sort apart.
                        string name = nameConverter.Build(new string[] { schemaName, tableName });

                        string key =  nameConverter.Build(new string[] { dbName, schemaName, tableName });

                        // Only type V gets the view icon; every other type, including U and S from
                        // the older query, gets the table icon.
                        int objectIconIndex = objectType.CompareTo("V") == 0 ? listContentTypeAsView : listContentTypeAsTable;

                        dataSource.Add(new TablesAndViewsDestinationViewModel(name, key, rows, objectIconIndex, null));
                    }
                    reader.Close();
                    }
                }
                finally
                {
                    // Runs even if the query or reader throws, so the locked connection is always
                    // released and detached from the command.
                    database.ConnectionSupport.UnlockIDbConnection(command.Connection);
                    command.Connection = null;
                }

                // Reached only when the whole read succeeded, so a failed or cancelled load is
                // never cached.
                lock (dataSourceCache)
                {
                    dataSourceCache.Add(database, dataSource);
                }
            }
            finally
            {
                command = null;
            }
        }

        protected override void DoCancel()
        {
            base.DoCancel();
            // The field is copied to a local so that DoWork clearing it between the check and the
            // call cannot cause a null dereference.
            IDbCommandExtension current = command;
            if (current != null && current.IsExecuting)
                current.Cancel();
        }

        protected override void OnDone(Shell.AsyncOperationEventArgs e)
        {
            // The incoming event args are replaced so that listeners receive dataSource as the
            // operation's result.
            base.OnDone(new Shell.AsyncOperationEventArgs(this,dataSource));
        }
    }
}
