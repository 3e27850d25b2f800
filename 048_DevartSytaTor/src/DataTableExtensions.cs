/*
 * Attaches a lazily created DataTableInfo to a DataTable through its ExtendedProperties, so
 * data-loading state travels with the table. GetInfo creates the entry under a fixed key on the
 * first call and returns the same instance afterward. The IDbDataTable overload casts to DataTable
 * and shares that entry. DataTableInfo holds the reader and connections used to fetch rows, paging
 * values, the schema, references, and flags for editing, refreshing and key info.
 */
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Data;
using Devart.Common;
using System.Collections;

namespace Devart.SytaTor
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// If some other object is already stored under the key, the cast throws
        /// InvalidCastException.
        /// </summary>
        public static DataTableInfo GetInfo(this DataTable instance)
        {
            if (!instance.ExtendedProperties.ContainsKey("DataTableInfo"))
                instance.ExtendedProperties["DataTableInfo"] = new DataTableInfo();
            return (DataTableInfo)instance.ExtendedProperties["DataTableInfo"];
        }

        /// <summary>
        /// The cast throws InvalidCastException when the implementation is not a DataTable.
        /// </summary>
        public static DataTableInfo GetInfo(this IDbDataTable instance)
        {
            return GetInfo((DataTable)instance);
        }

        public class DataTableInfo
        {
            private IDataReader dataReader;
            public IDataReader DataReader
            {
                get { return dataReader; }
                set { dataReader = value; }
            }

            private string database;
            public string Database
            {
                get { return database; }
                set { database = value; }
            }

            /// <summary>
            /// Both paging fields start at -1 rather than 0 until set.
            /// </summary>
            private int pageLength = -1;
            public int PageLength
            {
                get { return pageLength; }
                set { pageLength = value; }
            }

            private int pageOffset = -1;
            public int PageOffset
            {
                get { return pageOffset; }
                set { pageOffset = value; }
            }

            private SqlStatementType statementType;
            public SqlStatementType StatementType
            {
                get { return statementType; }
                set { statementType = value; }
            }

            private bool keepConnection;
            public bool KeepConnection
            {
                get { return keepConnection; }
                set { keepConnection = value; }
            }

            private bool paginalModeUsed;
            public bool PaginalModeUsed
            {
                get { return paginalModeUsed; }
                set { paginalModeUsed = value; }
            }

            private IDbConnection fetchConnection;
            public IDbConnection FetchConnection
            {
                get { return fetchConnection; }
                set { fetchConnection = value; }
            }

            private DataTable schema;
            public DataTable Schema
            {
                get { return schema; }
                set { schema = value; }
            }

            /// <summary>
            /// Starts as an empty ArrayList, so items can be added without creating it first. The
            /// setter can replace it, including with null.
            /// </summary>
            private IList references = new ArrayList();
            public IList References
            {
                get { return references; }
                set { references = value; }
            }

            private IDataConnectionSupport dataConnectionSupport;
            public IDataConnectionSupport DataConnectionSupport
            {
                get { return dataConnectionSupport; }
                set { dataConnectionSupport = value; }
            }

            /// <summary>
            /// Defaults to true, as does GetKeyInfoLater. The other flags start false.
            /// </summary>
            private bool canRefreshData = true;
            public bool CanRefreshData
            {
                get { return canRefreshData; }
                set { canRefreshData = value; }
            }

            /// <summary>
            /// Stays null until set, which is distinct from every DataEditorInitialMode value.
            /// </summary>
            private DataEditorInitialMode? initialEditorMode = null;
            public DataEditorInitialMode? InitialEditorMode
            {
                get { return initialEditorMode; }
                set { initialEditorMode = value; }
            }

            private bool readOnly = false;
            public bool ReadOnly
            {
                get { return readOnly; }
                set { readOnly = value; }
            }

            private bool getKeyInfoLater = true;
            public bool GetKeyInfoLater
            {
                get { return getKeyInfoLater; }
                set { getKeyInfoLater = value; }
            }

            private IDbConnectionExtension dedicatedConnection = null;
            public IDbConnectionExtension DedicatedConnection
            {
                get { return dedicatedConnection; }
                set { dedicatedConnection = value; }
            }

            /// <summary>
            /// Typed as object, so readers must cast it back to whatever type was stored.
            /// </summary>
            private object tableInfo = null;
            public object TableInfo
            {
                get { return tableInfo; }
                set { tableInfo = value; }
            }
        }
    }
}
