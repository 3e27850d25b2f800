using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

using Devart.SytaTor.Data;
namespace Devart.SytaTor.QueryProfiler
{
	/// <summary>
	/// Represent an abstract class for profiling SQL server code.
	/// </summary>
	public abstract class SqlProfiler : IQueryProfiler
	{
		#region Constants

        /// <summary>
        /// Name of the column containing a flag indicating whether this object is a part of database status.
        /// </summary>
        public const string ColumnNameStatusGlobal = "StatusGlobal";

		/// <summary>
        /// Name of the column containing a flag indicating whether values in this row are different from other rows with the same key.
		/// </summary>
        public const string ColumnNameIsDifferent = "IsDifferent";

		/// <summary>
		/// Name of the column containing identifier of the parent row in the execution plan.
		/// </summary>
        public const string ColumnNameParent = "ParentField";

		/// <summary>
		/// Name of the column containing operation key in the execution plan.
		/// </summary>
        public const string ColumnNameKey = "KeyField";

		/// <summary>
		/// Name of the column containing description of the operation in the execution plan.
		/// </summary>
        public const string ColumnNameDescription = "DescriptionField";

        /// <summary>
        /// Name of the column containing status variable name.
        /// </summary>
        public const string ColumnNameName = "Name";

		/// <summary>
		/// Name of the column containing status variable value.
		/// </summary>
        public const string ColumnNameValue = "Value";

		/// <summary>
		/// Name of the property containing the time of the profiling result.
		/// </summary>
        public const string ColumnNameProfilingResultTime = "ProfilingResultTime";

		/// <summary>
        /// Name of the column containing query duration.
		/// </summary>
        public const string ColumnNameDuration = "duration";

		/// <summary>
		/// Name of the column containing variable name.
		/// </summary>
        public const string ColumnNameStatusName = "variable_name";

		/// <summary>
		/// Name of the column containing variable value.
		/// </summary>
        public const string ColumnNameStatusValue = "value";

        /// <summary>
        /// ConvertDateToString format.
        /// </summary>
        private static readonly string DateTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

		#endregion

		#region Variables

		/// <summary>
		/// Query text.
		/// </summary>
		protected string queryText;

		/// <summary>
		/// Collection of variables whose values are to be taken as global without calculating delta.
		/// </summary>
		protected Wintellect.PowerCollections.Set<string> globalOnlyVariables = new Wintellect.PowerCollections.Set<string>();

		/// <summary>
        /// Collection of variables whose status values are actual values of the variables but not some delta values.
		/// </summary>
        protected Wintellect.PowerCollections.Set<string> actualValueVariables = new Wintellect.PowerCollections.Set<string>();
		
		/// <summary>
		/// Excluded variables
		/// </summary>
		protected Wintellect.PowerCollections.Set<string> excludeVariables = new Wintellect.PowerCollections.Set<string>();

		/// <summary>
		/// Collection of variables that server increments when you query for it
		/// </summary>
		protected Wintellect.PowerCollections.Set<string> internallyIncrementedVariables = new Wintellect.PowerCollections.Set<string>();

		#endregion

		#region .ctor

		/// <summary>
		/// Initializes a new instance of the SqlProfiler class.
		/// </summary>
		protected SqlProfiler () { }

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets a connection used to query status.
		/// </summary>
		/// <value>Connection used to query status.</value>
		public IDataConnectionSupport ConnectionSupport { get; set; }

		/// <summary>
		/// Gets or sets a connection source used to query status.
		/// </summary>
		/// <value>Connection source used to query status.</value>
		public IDbConnectionSource ConnectionSource { get; set; }

        private string currentDatabase;

		/// <summary>
        /// Gets or sets the database to execute queries to status.
		/// </summary>
		public string CurrentDatabase
		{
            get { return this.currentDatabase; }
            set { this.currentDatabase = value; }
		}

		private string preparationScript;

		/// <summary>
        /// Gets or sets a set of queries that should be executed before profiling.
		/// </summary>
		public string PreparationScript
		{
            get { return this.preparationScript; }
            set { this.preparationScript = value; }
		}

        private bool isRunning;

        /// <summary>
        /// Gets a value that indicates whether this profiler is profiling.
        /// </summary>    			
        public bool IsRunning
        {
            get { return this.isRunning; }
            private set { this.isRunning = value; }
        }

        private CancellationTokenSource cancellation;

		/// <summary>
        /// Cancels current profiling.
		/// </summary>
		public void Cancel()
		{
            if (this.cancellation != null)
                cancellation.Cancel();
		}

		/// <summary>
        /// Starts profiling asynchronously. Errors are reported through the exception handler.
		/// </summary>
        public async Task<IQueryProfilerElement> Profile(string query, bool planOnly)
        {
			// Returns null if there is no connection or a run is already active; a non-null
			// cancellation source marks a running profile.
			if (ConnectionSupport == null || cancellation != null)
				return null;

			this.PlanOnly = planOnly;
            queryText = query;

            if (!this.ConnectionSupport.IsOpen)
                this.ConnectionSupport.Open();

            // Checking needs the connection open, because the script is built through
            // ConnectionSupport. Failures go out through ErrorOccurred and null is returned.
            if (!CheckQueryForProfiling(query))
				return null;

			// Create cancellation token
			using (this.cancellation = new CancellationTokenSource())
			{
				IsRunning = true;
                try
                {
    				// Run profiling in other thread
    				return await Task.Factory.StartNew(StartInternal);
                }
                catch (Exception exception)
                {
                    // A failure after Cancel is taken as the cancellation itself and is not passed
                    // to the shell exception handler.
                    if (!this.cancellation.IsCancellationRequested)
                        Devart.Shell.ServiceManager.HandleException(this, exception);

                    return null;
                }
                finally
    			{
	   				// Resetting cancellation to null in finally lets the next Profile call start;
	   				// IsCancelling is false from then on.
	   				IsRunning = false;
    				Cleanup();
    				this.cancellation = null;
	   			}
            }
        }

        /// <summary>
        /// Reads execution plan in XML format.
        /// </summary>
        /// <param name="fileName">A file name to obtain query execution plan from.</param>
        /// <returns>Execution plan elements.</returns>
        public virtual IEnumerable<IQueryProfilerElement> ReadPlan(string fileName)
        {
            return null;
        }

        /// <summary>
        /// Reads execution plan.
        /// </summary>
        /// <param name="reader">A reader to obtain query execution plan from.</param>
        /// <returns>Execution plan element.</returns>
        public virtual IQueryProfilerElement ReadPlan(System.IO.TextReader reader)
        {
            return null;
        }

		#endregion

		#region Events

		/// <summary>
		/// An event occurs when error happens.
		/// </summary>
		public event EventHandler<object> ErrorOccurred;

		/// <summary>
		/// An event occurs when a warning appears.
		/// </summary>
		public event EventHandler<object> WarningOccurred;

		#endregion

		#region Internal Properties

        private bool planOnly;

		/// <summary>
        /// Gets a value indicating whether estimated execution plan is used.
		/// </summary>
		protected bool PlanOnly
		{
            get { return this.planOnly; }
            private set { this.planOnly = value; }
		}

		/// <summary>
		/// Gets whether status collection is cancelling.
		/// </summary>
		protected bool IsCancelling
		{
			get { return cancellation != null && cancellation.IsCancellationRequested; }
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Cleans up some variables that hold data between profiling.
		/// </summary>
		protected virtual void Cleanup()
		{
			queryText = null;
		}

        protected abstract ProfilerHistoryElement GetProfilerInfo();

        /// <summary>
		/// Initializes an instance of the IDbCommand class.
		/// </summary>
        protected CancelableCommand CreateCommand(IDbConnectionExtension connection)
		{
			IDbCommandExtension command = ConnectionSupport.CreateCommand(string.Empty);
            command.Connection = connection;
			command.ParameterCheck = false;
			// Throws if no profile is running, because cancellation is only set while Profile is
			// active.
			return new CancelableCommand(command, cancellation.Token);
		}

		/// <summary>
		/// Gets an instance of a CancellationTokenSource class that is linked with this profiler's cancellation token source.
		/// </summary>
		protected CancellationTokenSource GetLinkedCancellation()
		{
			// Null outside a profiling run; callers must allow for it.
			if (cancellation == null)
				return null;
			return CancellationTokenSource.CreateLinkedTokenSource(cancellation.Token);
		}

        /// <summary>
        /// Creates and fills a new table and reads status with provided command.
        /// </summary>
        /// <param name="command">SqlCommand to read status.</param>
        /// <param name="commandText">Command text to set.</param>
        /// <param name="providerSpecificTypes">Value for <see cref="IDbDataTable.ReturnProviderSpecificTypes"/>.</param>
        /// <returns>Table filled with data.</returns>
        protected System.Data.DataTable FillTable(CancelableCommand command, string commandText, bool providerSpecificTypes)
        {
            command.CommandText = commandText;

            IDbDataTable resultTable = GetNewTable(command);

            resultTable.ReturnProviderSpecificTypes = providerSpecificTypes;

            IDataReader reader = null;
            try
            {
                reader = command.ExecuteReader();

                resultTable.FetchAll = false;
                // FetchAll is turned off before Open so that rows are loaded only by the Fill call
                // below.
                resultTable.Open(reader);

                // Every column is made nullable, so NULLs in the result do not break Fill.
                foreach (DataColumn column in resultTable.Columns)
                    column.AllowDBNull = true;

                resultTable.Fill();

                // Cancellation is checked once after the whole fill, so a cancel during Fill takes
                // effect only here.
                if (IsCancelling)
                    throw new OperationCanceledException();

                if (!providerSpecificTypes)
                {
                    System.Text.Encoding encoding = (System.Text.Encoding)ConnectionSupport.GetProperty("Encoding");
                    // Byte-array columns are turned into strings with the connection's encoding.
                    // The new column is added at the end and then moved to index i after the old
                    // one is removed. That keeps the name and order, and the loop index still
                    // points at the swapped column.
                    for (int i = 0; i < resultTable.Columns.Count; i++)
                    {
                        if (resultTable.Columns[i].DataType == typeof(byte[]))
                        {
                            DataColumn newColumn = resultTable.Columns.Add();
                            newColumn.DataType = typeof(string);

                            foreach (DataRow row in resultTable.Rows)
                                row[newColumn] = (row[i] as byte[]) == null ? DBNull.Value : (object)encoding.GetString(row[i] as byte[]);

                            string columnName = resultTable.Columns[i].ColumnName;
                            resultTable.Columns.RemoveAt(i);
                            newColumn.ColumnName = columnName;
                            newColumn.SetOrdinal(i);
                        }
                    }
                }
            }
            catch (DbException)
            {
                // A provider error after a cancel request is turned into cancellation; others go on
                // to the caller, which reports them.
                if (!IsCancelling) throw;
                throw new OperationCanceledException();
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            // Rows with errors after loading make the whole fill fail, even when no exception was
            // thrown.
            if (((DataTable)resultTable).GetErrors().GetLength(0) > 0)
                throw new InvalidOperationException();

            return (DataTable)resultTable;
        }

        /// <summary>
        /// Creates and initializes a new instance of the table.
        /// </summary>
        /// <remarks>
        /// Does not set command text and does not execute command.
        /// </remarks>
        /// <param name="command">Command to get a table from.</param>
        protected virtual IDbDataTable GetNewTable(CancelableCommand command)
        {
            throw new NotImplementedException();
        }

        /// <summary>
		/// Checks query for profiling.
		/// </summary>
		/// <returns>Error message</returns>
        protected virtual string CheckQueryForProfiling(IDbScript script)
        {
            // Exactly one statement is allowed. Zero and several give separate messages, and a
            // null return means the query can be profiled.
            int statementCount = script.Statements.Count;

            if (statementCount == 0)
                return SR.ExecutionPlanWrongStatement;   

            if (statementCount > 1)
                return SR.ProfilingSeveralStatements;

            if (statementCount == 1 && !CheckStatementForProfiling((ISqlStatement)script.Statements[0]))
                return ProviderSR.NotProfilable;

            return null;
        }

        /// <summary>
        /// Checks whether statement can be profiled.
        /// </summary>
        /// <param name="statement">Sql statement to check. Must not be null.</param>
        /// <returns>True if the statement can be profiled.</returns>
		protected virtual bool CheckStatementForProfiling(ISqlStatement statement)
        {
            // Only SELECT and DML statements can be profiled by default; subclasses may widen
            // this.
            return statement.StatementType == Data.SqlStatementType.Select || statement.StatementType == Data.SqlStatementType.Dml;
        }

        /// <summary>
        /// Prepares data and gets status with a passed method.
        /// </summary>
        /// <typeparam name="T">Type of data.</typeparam>
        /// <param name="profilingMethod"> The profiling method which takes a command and query text as parameters and returns requested data.</param>
        /// <returns>Status tables.</returns>
        protected T GetProfilerResults<T>(Func<CancelableCommand, IDbScript, T> profilingMethod)
        {
            IDbScript script = ConnectionSupport.CreateScript(queryText);

            var container = Devart.Shell.ServiceManager.GetContainer(ConnectionSupport.Provider);
            // A connection from ConnectionSource comes first. Otherwise a connection is locked for
            // CurrentDatabase, and the finally block releases it the same way it was taken.
            IDbConnectionExtension connection = ConnectionSource?.AcquireConnection() ?? ConnectionSupport.LockConnection(container.Resolve<LockConnectionContext>().SetDatabase(CurrentDatabase, ConnectionSupport));
            try
            {
                // The preparation script runs on the same connection, before the command is made,
                // so its session settings apply to profiling.
                PrepareConnection(connection);

                using (CancelableCommand command = CreateCommand(connection))
                {
                    return profilingMethod(command, script);
                }
            }
            catch (DbException exception)
            {
                ReportError(exception);
                throw new OperationCanceledException();
            }
            catch (InvalidOperationException exception)
            {
                ReportError(exception);
                throw new OperationCanceledException();
            }
            finally
            {
                // ConnectionSource is read again here; if it changed during the run, the release
                // may not match how the connection was acquired.
                if (ConnectionSource == null)
                    ConnectionSupport.UnlockConnection(connection);
                else
                    ConnectionSource.ReleaseConnection();
            }
        }

        /// <summary>
        /// Gets a table with connection properties.
        /// </summary>
        /// <returns>Table with connection properties.</returns>
        protected System.Data.DataTable GetPropertiesTable()
        {
            DataTable propertyTable = new DataTable("Properties");
            propertyTable.Columns.Add(ColumnNameName);
            propertyTable.Columns.Add(ColumnNameValue);

            propertyTable.Rows.Add(new object[] { "ConnectionString", ConnectionSupport.ConnectionString });
            propertyTable.Rows.Add(new object[] { "ServerVersion", ConnectionSupport.ServerInformation.ServerVersion });
            return propertyTable;
        }

        /// <summary>
        /// Fills new status changes table
        /// </summary>
        /// <param name="originalTable">Original values</param>
        /// <param name="newTable">New values</param>
        /// <param name="allGlobal">True if all variables are global</param>
        /// <returns>Status changes table</returns>
        protected DataTable GetStatusChanges(System.Data.DataTable originalTable, System.Data.DataTable newTable, bool allGlobal)
        {
            // Lookup by name ignores case, so names read back in a different case still match. A
            // name repeated in the original table makes Add throw.
            Dictionary<string, string> originalVariables = new Dictionary<string, string>(originalTable.Rows.Count, StringComparer.OrdinalIgnoreCase);

            foreach (DataRow row in originalTable.Rows)
                originalVariables.Add(row[0].ToString(), row[1].ToString());

            // The result keeps the column layout of the original table, with every column made a
            // string so deltas and raw values fit the same cell.
            DataTable resultTable = originalTable.Clone();
            resultTable.TableName = "Status";
            foreach (DataColumn column in resultTable.Columns)
                column.DataType = typeof(string);
            resultTable.Columns.Add(ColumnNameStatusGlobal, typeof(bool));

            foreach (DataRow newVariable in newTable.Rows)
            {
                // Only the first two columns (name and value) are read. DBNull becomes null so the
                // set lookups and comparisons below see one kind of missing value.
                string varName = newVariable[0] == null || newVariable[0] == DBNull.Value ? null : newVariable[0].ToString();
                string newValue = newVariable[1] == null || newVariable[1] == DBNull.Value ? null : newVariable[1].ToString();

                // Exclusion is checked first, so an excluded name never appears even if it is also
                // in actualValueVariables.
                if (this.excludeVariables.Contains(varName))
                    continue;

                // Names in actualValueVariables always get a row holding the new value as is,
                // changed or not, with no delta taken.
                if (this.actualValueVariables.Contains(varName))
                    resultTable.Rows.Add(new object[] { varName, newValue, allGlobal || this.globalOnlyVariables.Contains(varName) });
                else
                    if (!originalVariables.ContainsKey(varName) || originalVariables[varName] != newValue)
                    {
                        // An empty or null new value adds no row, even when the original had a
                        // value.
                        if (!string.IsNullOrEmpty(newValue))
                        {
                            string originalValue;
                            originalVariables.TryGetValue(varName, out originalValue);
                            string delta = GetDelta(varName, originalValue, newValue);
                            if (delta != null)
                                resultTable.Rows.Add(new object[] { varName, delta, allGlobal || this.globalOnlyVariables.Contains(varName) });
                        }
                    }
            }
            return resultTable;
        }

        /// <summary>
        /// Executes preparation script with connection.
        /// </summary>
        /// <param name="connection">Connection to execute script with.</param>
        private void PrepareConnection(IDbConnectionExtension connection)
        {
            // A null or empty preparation script is skipped.
            if (!string.IsNullOrEmpty(PreparationScript))
            {
                IDbScript prepareScript = ConnectionSupport.CreateScript(PreparationScript);
                prepareScript.Connection = connection;
                prepareScript.Execute();
            }
        }

        /// <summary>
        /// Reports an error.
        /// </summary>
        /// <param name="errorObject">Error object to pass with EventArgs.</param>
        protected void ReportError(object errorObject)
        {
            if (ErrorOccurred != null)
                ErrorOccurred(this, errorObject);
        }

        /// <summary>
        /// Reports a warning.
        /// </summary>
        /// <param name="warningObject">Warning object to pass with EventArgs.</param>
        protected void ReportWarning(object warningObject)
        {
            if (WarningOccurred != null)
                WarningOccurred(this, warningObject);
        }

        /// <summary>
		/// Starts profiling.
		/// </summary>
        /// <returns>Profiling result element.</returns>            			
        protected virtual IQueryProfilerElement StartInternal()
        {
            var historyElement = GetProfilerInfo();
            // A cancelled run gives no element.
            if (historyElement == null)
                return null;
            // The run time is stored as text in the current culture's long time and short date
            // format, e.g. "14:05:09 21.03.2019" in some cultures.
            historyElement.Properties.Rows.Add(new object[] { ColumnNameProfilingResultTime, ConvertDateToString(historyElement.Date) });
            return historyElement;
        }

        #endregion

        #region Private Methods

        private string GetDelta(string varName, string originalValue, string newValue)
		{
			long originalValueInt;
			long newValueInt;

			// Both values must parse as plain digit strings (NumberStyles.None: no sign,
			// separators or spaces), or the new value is returned as is. A missing original (null)
			// also falls through, so a variable first seen in the new reading shows its raw value.
			if (long.TryParse(originalValue, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out originalValueInt) &&
				long.TryParse(newValue, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out newValueInt))
			{
				// The delta is new minus old, e.g. 1500 then 1520 gives 20.
				long delta = newValueInt - originalValueInt;

				// Variables in internallyIncrementedVariables go up by one just from being read,
				// so that one is taken off; 1500 then 1501 gives 0 and the row is dropped.
				if (internallyIncrementedVariables.Contains(varName))
					delta--;

				// A zero delta returns null and the caller adds no row, so unchanged counters
				// never appear in the changes table.
				if (delta == 0)
					return null;

				return delta.ToString("d", System.Globalization.CultureInfo.InvariantCulture);
			}

			return newValue;
		}

		/// <summary>
		/// Checks query for profiling.
		/// </summary>
        /// <param name="query">Query to check.</param>
        /// <returns>True if query is OK.</returns>
		private bool CheckQueryForProfiling (string query)
		{
            IDbScript script = ConnectionSupport.CreateScript(query);
 
            string checkResult = CheckQueryForProfiling(script);
			if (checkResult != null)
				ReportError(checkResult);

			return checkResult == null;
		}

        #endregion

        public static string ConvertDateToString(DateTime dateTime)
        {
            return dateTime.ToString(DateTimeFormat,
                System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Method which takes several profiling results tables and merges them into one table for easier comparison. Value differences are stored in a newly made
        /// column with name taken from <see cref="ColumnNameIsDifferent"/>.
        /// Names of the columns of the new table will be taken from the same columns of 1st passed table.
        /// Method checks <paramref name="columnsToPropagate"/> and merges those columns of the passed tables. Other columns just copy.
        /// </summary>
        public static DataTable MergeTablesForComparison(IList<DataTable> tables,
          IList<string> columnsToPropagate, int keyColumn, RowComparisonDelegate rowComparer)
        {
            if (tables == null)
                throw new ArgumentNullException("table");
            if (columnsToPropagate == null)
                throw new ArgumentNullException("columnsToCompare");

            // An empty list is rejected because tables[0] supplies the column layout.
            if (tables.Count < 1)
                throw new ArgumentException("table");

            DataTable mergedTable = new DataTable("MergedTable");

            // Copy simple columns
            foreach (DataColumn column in tables[0].Columns)
            {
                // Names in columnsToPropagate must be lower case to match. Each such column gets
                // one copy per table with a 1-based suffix, e.g. "duration1", "duration2".
                if (columnsToPropagate.Contains(column.ColumnName.ToLower()))
                {
                    // Make columns for propagation
                    for (int i = 0; i < tables.Count; i++)
                        mergedTable.Columns.Add(column.ColumnName.ToLowerInvariant() + (i + 1), column.DataType);
                }
                else
                    mergedTable.Columns.Add(column.ColumnName.ToLowerInvariant(), column.DataType);
            }

            // Create difference column
            mergedTable.Columns.Add(ColumnNameIsDifferent, typeof(IDictionary<int, ProfilerDifference>));

            // Create lookup dictionary by key column
            Wintellect.PowerCollections.Set<object> keys = new Wintellect.PowerCollections.Set<object>();

            // Get all keys from all tables
            foreach (DataTable table in tables)
                foreach (DataRow row in table.Rows)
                    keys.Add(row[keyColumn]);

            // Go by stages and fill merged table
            foreach (object key in keys)
            {
                List<DataRow> rowsWithKey = new List<DataRow>();

                // Get all rows with current key
                foreach (DataTable table in tables)
                    rowsWithKey.Add(GetRowByKey(table, key, keyColumn));

                // Create a new row
                DataRow rowNew = mergedTable.NewRow();

                // Set values in columns
                foreach (DataColumn column in tables[0].Columns)
                {
                    // Set values to propagate
                    if (columnsToPropagate.Contains(column.ColumnName.ToLower()))
                    {
                        for (int i = 0; i < rowsWithKey.Count; i++)
                            rowNew[column.ColumnName.ToLowerInvariant() + (i + 1)] = rowsWithKey[i] == null ? DBNull.Value : rowsWithKey[i][column.ColumnName];
                    }
                    // Just copy all other
                    else
                        rowNew[column.ColumnName.ToLowerInvariant()] = rowsWithKey.Find(a => a != null)[column.ColumnName.ToLowerInvariant()];
                }
                // Differences are compared only on the first propagated column, so
                // columnsToPropagate must not be empty.
                rowNew[ColumnNameIsDifferent] = GetDifferences(
                    keyColumn, rowsWithKey, rowComparer, columnsToPropagate[0]);
                mergedTable.Rows.Add(rowNew);
            }

            return mergedTable;
        }

        private static IDictionary<int, ProfilerDifference> GetDifferences(int order, IList<DataRow> rows, RowComparisonDelegate comparer, string name)
        {
            Dictionary<int, ProfilerDifference> dif = new Dictionary<int, ProfilerDifference>();
            // Each later table is compared against table 1, keyed by its 1-based table number
            // starting at 2. A missing row passes null to the comparer.
            for (int i = 1; i < rows.Count; i++)
            {
                object leftvalue = rows[0] == null ? null : rows[0][name];
                object rightvalue = rows[i] == null ? null : rows[i][name];
                ProfilerDifference d = comparer(rows[i] == null ? null : rows[i][order], leftvalue, rightvalue);
                dif.Add(i + 1, d);
            }
            return dif;
        }

        private static DataRow GetRowByKey(DataTable table, object key, int keyColumn)
        {
            foreach (DataRow row in table.Rows)
                if (row[keyColumn].Equals(key))
                    return row;

            return null;
        }
	}
}
