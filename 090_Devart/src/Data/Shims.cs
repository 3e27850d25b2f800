/*
 * Defines an abstract bulk loader and its supporting types: a typed column collection and an
 * exception that carries a failing row index and per-row results. BuildColumns resolves the target
 * table's schema through the connection's metadata the first time it runs, then fills Columns from
 * that schema according to Mode. ValidateColumns later checks the columns against that same cached
 * schema. GetResults hands out results only once derived code has marked them ready. Property
 * setters and GetResults refuse to run while the inherited _async flag is set.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using Devart.Common;

namespace Devart.Data
{
    #region BulkLoader

    internal abstract class BulkLoader : Loader
    {
        /// <summary>
        /// Starts as Insert in the constructor; that assignment bypasses the Mode setter, so it is
        /// not subject to the async check.
        /// </summary>
        private LoaderMode _loaderMode;
        /// <summary>
        /// Nothing here assigns a default, so it stays 0 until BatchSize is set.
        /// </summary>
        private int _batchSize;
        /// <summary>
        /// GetResults throws until this is true; no code in this class sets it to true.
        /// </summary>
        protected bool resultsReady;
        protected List<LoadResult> resultList;
        /// <summary>
        /// Filled by BuildColumns only while null, so once set it is reused even if TableName
        /// changes afterwards.
        /// </summary>
        internal ISchemaProvider targetTable;

        /// <summary>
        /// Chains to the three-argument constructor with an empty table name and a null connection.
        /// </summary>
        public BulkLoader()
            : this(String.Empty)
        {
        }

        public BulkLoader(string tableName)
            : this(tableName, null)
        {
        }

        public BulkLoader(string tableName, DataConnection connection)
        {
            TableName = tableName;
            Connection = connection;
            _loaderMode = LoaderMode.Insert;
        }

        #region props

        /// <summary>
        /// Hides the base Mode; the setter throws while an asynchronous load is running.
        /// </summary>
        new public LoaderMode Mode
        {
            get { return _loaderMode; }
            set
            {
                CheckPropertyChangeAllowed("Mode");
                _loaderMode = value;
            }
        }

        new public int BatchSize
        {
            get { return _batchSize; }
            set
            {
                CheckPropertyChangeAllowed("BatchSize");
                _batchSize = value;
            }
        }

        /// <summary>
        /// The cast holds because CreateColumnCollection below supplies a LoaderColumnCollection as
        /// the base collection.
        /// </summary>
        public new LoaderColumnCollection Columns
        {
            get { return (LoaderColumnCollection)base.Columns; }
        }

        #endregion

        /// <summary>
        /// Exceptions from DisposeEnumerator are swallowed so that base.Dispose still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                    DisposeEnumerator();
            } catch 
            {  }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears and rebuilds the column list. When no schema is cached yet, Connection must be a
        /// DataConnection, or the cast throws.
        /// </summary>
        public override void BuildColumns()
        {
            ResetState();
            InvalidateResults();

            LoaderColumnCollection columns = Columns;
            columns.Clear();

            if (targetTable == null)
            {
                ConnectionBase connectionBase = ((DataConnection)Connection).InternalConnection.ConnectionBase;
                targetTable = connectionBase.Metadata.GetTable(TableName);
            }

            foreach (ColumnInfo metaDataColumn in targetTable.Fields)
            {
                // Example: a primary key column that is not createable is added in Update or
                // Delete mode, where it identifies the row. It is skipped in Insert and Upsert
                // modes.
                if (metaDataColumn.Createable ||
                    (metaDataColumn.Primary && 
                        (Mode == LoaderMode.Update || Mode == LoaderMode.Delete)))
                {                    
                    ConnectionOptions column = new ConnectionOptions(metaDataColumn.Name, metaDataColumn.DbType, 
                        metaDataColumn.Length, metaDataColumn.Precision, metaDataColumn.Scale);
                    columns.Add(column);
                }
            }
        }

        /// <summary>
        /// Throws if results are not ready or an asynchronous load is running. Otherwise it returns
        /// a new array built from resultList.
        /// </summary>
        public LoadResult[] GetResults()
        {
            if (!resultsReady)
                throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1319183.ResourceStrings.
                    GetString("SqlShimLoader_GetResultsInvalidState"));
            if (_async)
                throw new InvalidOperationException(
                    Devart.Common.Devart.Data.SqlShim1319183.ResourceStrings.GetString("SqlShimLoader_CallingMethod", "GetResults"));
            return resultList.ToArray();
        }

        /// <summary>
        /// The read-only check runs first, whatever the mode. Upsert must pass both the INSERT and
        /// UPDATE checks, and any other mode value returns without checks.
        /// </summary>
        internal void ValidateTableForMode(ISchemaProvider table, LoaderMode mode)
        {
            if (((ConnectionOptions)((DataConnection)Connection).Settings).ReadOnly)
                throw new InvalidOperationException(
                    Devart.Common.Devart.Data.SqlShim1319183.ResourceStrings.GetString("Loader_ReadonlySource"));

            switch (mode)
            {
                case LoaderMode.Insert:
                    if (!table.Createable)
                        throw new InvalidOperationException(String.Format("Table '{0}' does not support INSERT operation.", table.Name));
                    break;
                case LoaderMode.Update:
                    if (!table.Updateable)
                        throw new InvalidOperationException(String.Format("Table '{0}' does not support UPDATE operation.", table.Name));
                    break;
                case LoaderMode.Delete:
                    if (!table.Deletable)
                        throw new InvalidOperationException(String.Format("Table '{0}' does not support DELETE operation.", table.Name));
                    break;
                case LoaderMode.Upsert:
                    if (!table.Createable)
                        throw new InvalidOperationException(String.Format("Table '{0}' does not support INSERT operation.", table.Name));
                    if (!table.Updateable)
                        throw new InvalidOperationException(String.Format("Table '{0}' does not support UPDATE operation.", table.Name));
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Expects targetTable to be set already, as BuildColumns does. The first column whose name
        /// is missing from the table, or whose DbType differs from the field's, throws.
        /// </summary>
        protected void ValidateColumns()
        {
            LoaderColumnCollection columns = Columns;
            foreach (ConnectionOptions column in columns)
            {
                if (!targetTable.ContainsField(column.Name))
                    throw new InvalidOperationException(String.Format("Сolumn with name '{0}' not exists in the table '{1}'", column.Name, TableName));
                ColumnInfo field = targetTable.GetField(column.Name);
                if (column.DbType != field.DbType)
                    throw new InvalidOperationException(String.Format("Column DbType '{0}' different from source column DbType '{1}'.", column.DbType, field.DbType));
            }
        }

        protected override ColumnCollection CreateColumnCollection() 
        { 
            return new LoaderColumnCollection(); 
        }
        /// <summary>
        /// The CLR type is converted to a DbType through TypeMap, so the new column has no length,
        /// precision or scale.
        /// </summary>
        protected override Column CreateColumn(string name, Type type) 
        {
            return new ConnectionOptions(name, TypeMap.GetDbType(type));
        }

        protected override string QuoteIdentifier(string quotedIdentifier)
        {
            return NameQuoter.QuoteIdentifier(quotedIdentifier);
        }

        protected override string EscapeName(string identifier)
        {
            return NameQuoter.EscapeName(identifier);
        }

        /// <summary>
        /// Shared guard for property setters. It uses the property name in the resource message.
        /// </summary>
        protected void CheckPropertyChangeAllowed(string propertyName)
        {
            if (_async)
                throw new InvalidOperationException(
                    Devart.Common.Devart.Data.SqlShim1319183.ResourceStrings.GetString("SqlShimLoader_ChangingProperty", propertyName));
        }

    }

    #endregion BulkLoader

    #region LoaderColumnCollection
    /// <summary>
    /// Marked not list-bindable so designers do not offer it as a data-binding source.
    /// </summary>
    [global::System.ComponentModel.ListBindable (false)]
    internal class LoaderColumnCollection : ColumnCollection
    {
        new public ConnectionOptions this[int index]
        {
            get { return (ConnectionOptions)base[index]; }
            set { base[index] = value; }
        }

        new public ConnectionOptions this[string name]
        {
            get { return (ConnectionOptions)base[name]; }
            set { base[name] = value; }
        }
        /// <summary>
        /// Returns the index that base.Add reports for the new column.
        /// </summary>
        public int AddColumn(string name, System.Data.DbType dbType, int length, int precision, int scale)
        {
            ConnectionOptions column = new ConnectionOptions(name, dbType, length, precision, scale);
            return base.Add(column);
        }
    }
    #endregion LoaderColumnCollection

    #region BulkLoadException
    /// <summary>
    /// The base DbException gets a resource-string message and error code -1. RowIndex and Results
    /// are read-only to callers.
    /// </summary>
    [Serializable]
    internal sealed class BulkLoadException : DbException
    {
        private int _rowIndex;
        private LoadResult[] _results;

        internal BulkLoadException(int rowIndex, LoadResult[] results)
            : base(Devart.Common.Devart.Data.SqlShim1319183.ResourceStrings.GetString("SqlShimLoader_BulkLoadFailed"), -1)
        {
            RowIndex = rowIndex;
            Results = results;
        }

        public int RowIndex
        {
            get { return _rowIndex; }
            private set { _rowIndex = value; }
        }

        public LoadResult[] Results
        {
            get { return _results; }
            private set { _results = value; }
        }
    }
    #endregion BulkLoadException
}
