/*
 * Attaches a per-table DataTableInfo record to a DataTable, so that reader, paging, connection and
 * editor state can be kept with the table itself. GetInfo creates the record lazily in the table's
 * ExtendedProperties under a fixed key and returns the same instance on later calls, so a change
 * made through one call is seen by every caller holding that table. The IDbDataTable overload
 * reaches the same record by casting to DataTable.
 */
using System.Data;
using System.Collections;
using Devart.Common;

namespace Devart.SytaTor.Data
{
    public static class DataTableExtensions
    {
        private const string InfoKey = "DataTableInfo";

        public static DataTableInfo GetInfo(this DataTable instance)
        {
            // The record is created on first access only; a table whose info is never requested
            // carries no extra property.
            if (!instance.ExtendedProperties.ContainsKey(InfoKey))
            {
                instance.ExtendedProperties[InfoKey] = new DataTableInfo();
            }


            // If something else was stored under the same key, this cast throws
            // InvalidCastException.
            return (DataTableInfo)instance.ExtendedProperties[InfoKey];
        }


        public static DataTableInfo GetInfo(this IDbDataTable instance)
        {
            // The cast needs the instance to be a DataTable; any other implementer makes it throw
            // InvalidCastException.
            return ((DataTable)instance).GetInfo();
        }

        /// <summary>
        /// A mutable set of state values with no validation; each property stores whatever it is
        /// given.
        /// </summary>
        public class DataTableInfo
        {
            private IDataReader mDataReader;
            private string mDataBase;
            /// <summary>
            /// Both paging fields start at -1 instead of the int default of 0.
            /// </summary>
            private int mPageLength = -1;
            private int mPageOffset = -1;
            private SqlStatementType mStatementType;
            private bool mKeepConnection;
            private bool mPaginalModeUsed;
            private IDbConnection mFetchConnection;
            private DataTable mSchema;
            /// <summary>
            /// Starts as an empty ArrayList, so References is not null unless a caller assigns
            /// null.
            /// </summary>
            private IList mReferences = new ArrayList();
            private IDataConnectionSupport mDataConnectionSupport;
            /// <summary>
            /// CanRefreshData and GetKeyInfoLater start as true; the other bool fields start false.
            /// </summary>
            private bool mCanRefreshData = true;
            /// <summary>
            /// Nullable, so null means no initial editor mode has been chosen, as distinct from any
            /// enum value.
            /// </summary>
            private DataEditorInitialMode? mInitialEditorMode;
            private bool mReadOnly;
            private bool mGetKeyInfoLater = true;
            private IDbConnectionExtension mDedicatedConnection;
            private object mTableInfo;
            public IDataReader DataReader
            {
                get { return this.mDataReader; }
                set { this.mDataReader = value; }
            }
            public string Database
            {
                get { return this.mDataBase; }
                set { this.mDataBase = value; }
            }
            public int PageLength
            {
                get { return this.mPageLength; }
                set { this.mPageLength = value; }
            }
            public int PageOffset
            {
                get { return this.mPageOffset; }
                set { this.mPageOffset = value; }
            }
            public SqlStatementType StatementType
            {
                get { return this.mStatementType; }
                set { this.mStatementType = value; }
            }
            public bool KeepConnection
            {
                get { return this.mKeepConnection; }
                set { this.mKeepConnection = value; }
            }
            public bool PaginalModeUsed
            {
                get { return this.mPaginalModeUsed; }
                set { this.mPaginalModeUsed = value; }
            }
            public IDbConnection FetchConnection
            {
                get { return this.mFetchConnection; }
                set { this.mFetchConnection = value; }
            }
            public DataTable Schema
            {
                get { return this.mSchema; }
                set { this.mSchema = value; }
            }
            public IList References
            {
                get { return this.mReferences; }
                set { this.mReferences = value; }
            }
            public IDataConnectionSupport DataConnectionSupport
            {
                get { return this.mDataConnectionSupport; }
                set { this.mDataConnectionSupport = value; }
            }
            public bool CanRefreshData
            {
                get { return this.mCanRefreshData; }
                set { this.mCanRefreshData = value; }
            }
            public DataEditorInitialMode? InitialEditorMode
            {
                get { return this.mInitialEditorMode; }
                set { this.mInitialEditorMode = value; }
            }

            public bool ReadOnly
            {
                get { return this.mReadOnly; }
                set { this.mReadOnly = value; }
            }

            public bool GetKeyInfoLater
            {
                get { return this.mGetKeyInfoLater; }
                set { this.mGetKeyInfoLater = value; }
            }

            public IDbConnectionExtension DedicatedConnection
            {
                get { return this.mDedicatedConnection; }
                set { this.mDedicatedConnection = value; }
            }

            public object TableInfo
            {
                get { return mTableInfo; }
                set { mTableInfo = value; }
            }
        }
    }
}
