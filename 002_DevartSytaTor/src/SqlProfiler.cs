namespace Devart.SytaTor
{
    using System;
    using TextSpan = Devart.Shell.TextSpan;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Resources;
    using System.Text;
    using Devart.Common;
    using Devart.SytaTor.Data;
    using Devart.Shell;
    using Devart.Shell.Common.AsyncOperation;
    using Devart.Shell.Resources;
    using global::Wintellect.PowerCollections;
    using SR = Devart.SytaTor.DbShell.Profiler.Resources;

	/// <summary>
	/// Profiling engine implementation.
	/// </summary>
	public abstract class SqlProfiler : Devart.Shell.Common.AsyncOperation.AsyncOperation
	{
		/// <summary>
		/// Gets the duration of execution text.
		/// </summary>
		/// <value>The duration of execution text.</value>
		public static string ExecutionTimeText
		{
			get { return ProviderSR.ExecutionTime; }
		}

		/// <summary>
		/// Gets the duration text.
		/// </summary>
		/// <value>The duration text.</value>
		public static string FetchTimeText
		{
			get { return ProviderSR.FetchTime; }
		}

		/// <summary>
		/// Gets the total duration text.
		/// </summary>
		/// <value>The total duration text.</value>
		public static string TotalExecutionText
		{
			get { return ProviderSR.TotalExecutionTime; }
		}

		public const string ElementProperties = "Properties";
		public const string ElementExecutionPlan = "ExecutionPlan";
		public const string ElementStatus = "Status";

        public const string ColumnNameStatusGlobal = "StatusGlobal";
        public const string ColumnNameIsDifferent = "IsDifferent";
        public const string ColumnNameParent = "ParentField";
        public const string ColumnNameKey = "KeyField";
        public const string ColumnNameDescription = "DescriptionField";
        public const string ColumnNameName = "Name";
        public const string ColumnNameValue = "Value";
        public const string ColumnNameProfilingResultTime = "ProfilingResultTime";
        public const string ColumnNameDuration = "duration";
        public const string ColumnNameStatusName = "variable_name";
        public const string ColumnNameStatusValue = "value";


		/// <summary>
		/// Gets the append limited results text.
		/// </summary>
		/// <value>The append limited results text.</value>
		protected string ProviderSRProfilerResultLimited
		{
			get { return ProviderSR.ProfilerResultLimited; }
		}

		private static readonly string HistoryNodeDateFormat;

		static SqlProfiler()
        {
            // The pattern is fixed once from the culture active at type load; later culture
            // changes do not affect it.
            HistoryNodeDateFormat = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern +
                                        " " +
                                        CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlProfiler"/> class.
		/// </summary>
		protected SqlProfiler() : base(null)
		{
		}

		private IAsyncSqlOperation sqlExecutor;

		/// <summary>
		/// Gets or sets the SQL operation to profile.
		/// </summary>
		/// <value>The SQL operation.</value>
		public IAsyncSqlOperation SqlExecutor
		{
			get { return this.sqlExecutor; }
			set { this.sqlExecutor = value; }
		}

		/// <summary>
		/// Gets the profiler result.
		/// </summary>
		/// <value>The profiler result.</value>
		public ProfilerHistoryElement ProfilerResult
		{
			get { return this.profilerResult; }
		}

		/// <summary>
		/// Stores global-only variables.
		/// </summary>
		protected Set<string> globalOnlyVariables = new Set<string>();

		/// <summary>
		/// Stores variables to show an actual value for.
		/// </summary>
		protected Set<string> actualValueVariables = new Set<string>();

		/// <summary>
		/// Stores variable to exclude from the profiling view.
		/// </summary>
		protected Set<string> excludeVariables = new Set<string>();

		/// <summary>
		/// Stores variables whose difference is decreased by one.
		/// </summary>
		protected Set<string> internallyIncrementedVariables = new Set<string>();

		/// <summary>
		/// Current instance of <see cref="ProfilerHistoryElement"/>.
		/// </summary>
		protected ProfilerHistoryElement profilerResult;

		/// <summary>
		/// A command to execute.
		/// </summary>
		protected IDbCommandExtension command;

		/// <summary>
		/// A flag, which specifies, whether the async operation should querry for execution plan only or for full profiling information.
		/// </summary>
		protected bool planOnly;

		/// <summary>
		/// Profiles the current statement.
		/// </summary>
		/// <param name="inCurrentThread">true to execute the profiling code in current thread; false to execute profiling code in a background thread.</param>
		/// <exception cref="InvalidOperationException">If the object is already executing.</exception>
		public void StartPlan(bool inCurrentThread)
		{
			// A run already in progress cannot be restarted.
			if (!this.IsDone)
			{
				throw new InvalidOperationException();
			}

			this.planOnly = true;
			this.Start(inCurrentThread);
		}

		/// <summary>
		/// Should return a result of profiling. This value is set to <see cref="SqlProfiler.ProfilerResult">Result</see> property.
		/// </summary>
		/// <returns>Object with profiling data.</returns>
		protected abstract ProfilerHistoryElement GetProfilerInfo();

	    protected override void OnDone(AsyncOperationEventArgs e)
        {
            ProfilingEventArgs profilingEventArgs = new ProfilingEventArgs(e, this.planOnly);
            // The flag is reset after the event args capture it, so the next Start without
            // StartPlan does full profiling.
            this.planOnly = false;
            base.OnDone(profilingEventArgs);
        }

		/// <summary>
		/// Called when operation cannot be completed successfully.
		/// </summary>
		/// <param name="e">Contains the information about thrown exception.</param>
		protected override void OnFailed(AsyncExceptionEventArgs e)
        {
            // The flag is reset on failure as well, or a later full run would be reported as plan
            // only.
            this.planOnly = false;

            base.OnFailed(e);
        }

		/// <summary>
		/// Creates a textual representation for an execution plan item.
		/// </summary>
		/// <param name="tokens">The execution plan item columns decsribed as string tokens.</param>
		/// <param name="resourceManager">A resource manager instance to get a user friendly description from.</param>
		/// <returns>A string representation of the execution plan tem.</returns>
		public static string GetPlanDescriptionString(string[] tokens, ResourceManager resourceManager)
		{
			StringBuilder result = new StringBuilder();
			foreach(string token in tokens)
			{
				// Empty tokens are skipped; an empty word from repeated spaces would throw at
				// word[0].
				if (token.Length == 0) continue;
				foreach (string word in token.Split(' '))
				{
					result.AppendFormat("{0}{1}", 						
						char.ToUpper(word[0], CultureInfo.CurrentCulture), 
						word.Substring(1).ToLower(CultureInfo.CurrentCulture));
				}
				// Tokens are joined with underscores, for example "full scan" and "index" give
				// "FullScan_Index"; the trailing underscore is cut before lookup, and no nonempty
				// tokens at all would throw.
				result.Append('_');
			}

			string s = resourceManager.GetString(result.ToString(0, result.Length-1));
			// Missing resource keys fall back to a generic description.
			return string.IsNullOrEmpty(s) ? Devart.SytaTor.DbShell.Profiler.Resources.DefaultPlanItemDescription : s;
		}

		/// <summary>
		/// Merges tables, passed in <paramref name="tables"/> argument, into one table.
		/// </summary>
		/// <param name="tables">The tables to merge.</param>
		/// <param name="columnsToPropagate">The columns which must be replicated for each of of the table with the first table suffixes.</param>
		/// <param name="keyColumn">Index of the key column.</param>
		/// <param name="rowComparer">THe delegate to pass differences between the corresponding rows in the different tables.</param>
		/// <returns>The merged table.</returns>
		public static DataTable MergeTablesForComparison(System.Collections.Generic.IList<DataTable> tables, System.Collections.Generic.IList<string> columnsToPropagate, int keyColumn, RowComparisonDelegate rowComparer)
		{
			#region Validation
			if (tables == null) {
				throw new ArgumentNullException("table");
			}
			if (columnsToPropagate == null)
			{
				throw new ArgumentNullException("columnsToCompare");
			}
			if (tables.Count < 1) {
				throw new ArgumentException("table");
			}
			#endregion

			DataTable result = new DataTable("MergedTable");
			foreach (DataColumn column in tables[0].Columns)
			{
				// Column names are lowered before matching, so the propagate list must hold
				// lowercase names.
				if (columnsToPropagate.Contains(column.ColumnName.ToLower()))
				{
					for (int i = 0; i < tables.Count; i++)
					{
                        // Each propagated column is copied once per table with a 1-based suffix,
                        // for example "value1", "value2".
                        result.Columns.Add(column.ColumnName.ToLowerInvariant() + (i + 1), column.DataType);
					}
				}
				else
				{
					result.Columns.Add(column.ColumnName.ToLowerInvariant(), column.DataType);
				}
			}
			result.Columns.Add(ColumnNameIsDifferent, typeof(System.Collections.Generic.IDictionary<int, ProfilerDifference>));

			// Keys present in any table give one merged row each, so rows missing from some tables
			// still appear.
			Set<object> keys = new Set<object>(); // The set of unique keys in the tables.
			foreach (DataTable t in tables)
			{
				foreach (DataRow row in t.Rows)
				{
					keys.Add(row[keyColumn]);
				}
			}
								
			foreach (object key in keys)
			{
				// Get the rows from the different tables into one collection.
				System.Collections.Generic.List<DataRow> source = new System.Collections.Generic.List<DataRow>();
				foreach (DataTable t in tables)
				{ 
					source.Add(FindRow(t, key, keyColumn));
				}

				// Populate the merged table with the data
				DataRow destinationRow = result.NewRow();
				foreach (DataColumn column in tables[0].Columns) 
				{
					if (columnsToPropagate.Contains(column.ColumnName.ToLower()))
					{
						for (int i = 0; i < source.Count; i++)
						{
                            // A table without the key gets DBNull in its own suffixed column.
                            destinationRow[column.ColumnName.ToLowerInvariant() + (i + 1)] = source[i] == null ? global::System.DBNull.Value : source[i][column.ColumnName];
						}
					}
					else
					{
                        // Shared columns come from the first table that has the key, which always
                        // exists because the key came from some table.
                        destinationRow[column.ColumnName.ToLowerInvariant()] = source.Find(delegate (DataRow row) { return row != null; })[column.ColumnName.ToLowerInvariant()];
					}
				}

				// Check the columns to compare for difference.
				destinationRow[ColumnNameIsDifferent] = GetDifferentRows(keyColumn, source, rowComparer, columnsToPropagate[0]);

				result.Rows.Add(destinationRow);
			}
			return result;
		}

		/// <summary>
		/// Generates a user friendly description for a plan item.
		/// </summary>
		/// <param name="serverVersionNumber">The version of the database server.</param>
		/// <param name="planRow">An item from an execution plan table.</param>
		/// <returns>A string describing the passed item.</returns>
		public virtual string GenerateItemPlanDescription(int serverVersionNumber, object planRow)
		{
            return string.Empty;
		}

		/// <summary>
		/// Return the index of the image corresponding to the plan item.
		/// </summary>
		/// <param name="planRow">An item from an execution plan table.</param>
		/// <returns>Image index.</returns>
        protected internal virtual int GetItemPlanImageIndex(object planRow)
		{
			return ServiceManager.Images.GetImageIndex(1009);
		}

		/// <summary>
		/// Converts <see cref="T:System.DateTime"/> to description string for profiling history.
		/// </summary>
		/// <param name="dateTime">A <see cref="T:System.DateTime"/> instance to convert.</param>
		/// <returns>String representation of the <paramref name="dateTime"/> instance.</returns>
		public static string ConvertDateToString(DateTime dateTime)
		{
			return dateTime.ToString(HistoryNodeDateFormat, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Populates the properties table with information about the profiled server.
		/// </summary>
		protected DataTable GetPropertiesTable()
		{
			DataTable properties = new DataTable(ElementProperties);
			properties.Columns.Add(ColumnNameName);
			properties.Columns.Add(ColumnNameValue);
			properties.Rows.Add("ConnectionString", this.sqlExecutor.ConnectionSupport.DataConnection.DisplayConnectionString);
			properties.Rows.Add("ServerVersion", this.sqlExecutor.ConnectionSupport.ServerInformation.ServerVersion);
			return properties;
		}

		/// <summary>
		/// Called before operation starts executing.
		/// </summary>
		/// <param name="e">Contains information used to cancel the event execution.</param>
		protected override void OnStart(CancelEventArgs e)
        {
            base.OnStart(e);
            ServiceManager.ErrorList.RemoveErrors(this.SqlExecutor.Moniker);

            IDbScript script = this.SqlExecutor.ConnectionSupport.CreateScript(
                this.SqlExecutor.IsFragmentaryExecute ? ((SqlExecutor)this.SqlExecutor).FragmentText : this.SqlExecutor.Sql);

            // Only exactly one statement can be profiled; an empty script cancels without an error
            // entry.
            if (script.Statements.Count != 1)
            {
                if (script.Statements.Count > 1)
                {
                    this.SqlExecutor.ErrorProvider.AddError(
                        ErrorCategory.Error,
                        Devart.SytaTor.DbShell.Profiler.Resources.ProfilingSeveralStatements,
                        this.SqlExecutor.Moniker,
                        new TextSpan());
                }
                e.Cancel = true;
            }

            else
            {
                ISqlStatement statement = (ISqlStatement)script.Statements[0];
                e.Cancel = !this.VerifyStatement(statement);
                if (e.Cancel)
                {
                    this.SqlExecutor.ErrorProvider.AddError(
                        ErrorCategory.Error,
                        ProviderSR.NotProfilable,
                        this.SqlExecutor.Moniker,
                        new TextSpan());
                }
            }

            if (e.Cancel)
            {
                ServiceManager.ErrorList.Window.Activate();
            }
        }

		/// <summary>
		/// Verifies the statement.
		/// </summary>
		/// <param name="statement">The sql statement.</param>
	    protected virtual bool VerifyStatement(ISqlStatement statement)
        {
            return statement.StatementType == SqlStatementType.Query ||
                        statement.StatementType == SqlStatementType.Update;
        }

		/// <summary>
		/// A method which defines operation implementation.
		/// </summary>
		protected override void DoWork()
		{
			this.profilerResult = null;
            this.profilerResult = this.GetProfilerInfo();
            // The profiling time is added after GetProfilerInfo, so implementations must return a
            // non-null result with a Properties table of two columns.
            this.profilerResult.Properties.Rows.Add(ColumnNameProfilingResultTime, ConvertDateToString(this.profilerResult.Date));
		}

		/// <summary>
		/// Called when user tries to cancel async operation.
		/// </summary>
		protected override void DoCancel()
        {
            base.DoCancel();
            if (command != null) command.Cancel();
        }

		/// <summary>
		/// Gets the status variables difference.
		/// </summary>
		/// <param name="originalTable">The original table.</param>
		/// <param name="newTable">The new table.</param>
		/// <param name="allGlobal">if set to <c>true</c> [all global].</param>
		/// <returns>Difference table.</returns>
		protected DataTable GetStatusChanges(DataTable originalTable, DataTable newTable, bool allGlobal)
        {
            var originalValues = new System.Collections.Generic.Dictionary<string, string>(originalTable.Rows.Count, StringComparer.OrdinalIgnoreCase);

            foreach (DataRow originalRow in originalTable.Rows)
            {
                // Duplicate variable names throw here; matching ignores case.
                originalValues.Add(
                    originalRow[0].ToString(),
                    originalRow[1].ToString());
            }

            DataTable result = originalTable.Clone();
            result.TableName = ElementStatus;

            foreach (DataColumn column in result.Columns)
            {
                // All columns become strings because numeric deltas are stored as text.
                column.DataType = typeof(string);
            }

            result.Columns.Add(ColumnNameStatusGlobal, typeof(bool));

            foreach (DataRow newRow in newTable.Rows)
            {
                string variableName = newRow[0] == null || newRow[0] == DBNull.Value ? null : newRow[0].ToString();
                string newValue     = newRow[1] == null || newRow[1] == DBNull.Value ? null : newRow[1].ToString();

                if (excludeVariables.Contains(variableName)) continue;

                // Listed variables are always shown with their current value, even when unchanged.
                if (actualValueVariables.Contains(variableName))
                {
                    result.Rows.Add(variableName, newValue, allGlobal || globalOnlyVariables.Contains(variableName));
                    continue;
                }

                // This exact match ignores case, while the set lookups above use the sets' own
                // comparison.
                if (originalValues.ContainsKey(variableName) && originalValues[variableName] == newValue) continue;

                // Variables whose new value is empty are dropped.
                if (string.IsNullOrEmpty(newValue)) continue;

                string originalValue = originalValues.ContainsKey(variableName) ? originalValues[variableName] : null;
                string difference = GetDifference(variableName, originalValue, newValue);

	            if(difference != null)
		            result.Rows.Add(variableName, difference, allGlobal || globalOnlyVariables.Contains(variableName));
            }

            return result;
	    }

		/// <summary>
		/// Called when operation has finished.
		/// </summary>
		/// <param name="e">Contains information about operation completion.</param>
		protected override void OnCompleted(AsyncOperationEventArgs e)
        {
            base.OnCompleted(new ProfilingEventArgs(e,this.planOnly));
        }

	    protected virtual IDbDataTable GetNewTable(System.Data.IDbCommand comand)
        {
            throw new NotSupportedException();
        }

		/// <summary>
		/// Fills the table returned by SHOW STATUS command.
		/// </summary>
		/// <param name="command">The command instance.</param>
		/// <param name="commandText">Text of a command to execute.</param>
		/// <param name="providerSpecificTypes">if set to <c>true</c>, some columns will have provider specific types.</param>
		protected DataTable FillTable(IDbCommandExtension command, string commandText, bool providerSpecificTypes)
        {
            command.CommandText = commandText;
            IDbDataTable statusTable = GetNewTable(command);
            statusTable.ReturnProviderSpecificTypes = providerSpecificTypes;
            IDataReader reader = null;
            try
            {
                reader = command.ExecuteReader();
                statusTable.FetchAll = false;
                statusTable.Open(reader);
                foreach (DataColumn column in statusTable.Columns)
                {
                    // binary data is retrieved as string (hex-binary) for some columns and byte[] for others (GROUP BY ...),
                    // therefore it would be reasonable to allow nulls for the columns to avoid exceptions.
                    column.AllowDBNull = true;
                }
                // Every column allows nulls before fill, so mixed binary results load.
                statusTable.Fill();

                // A cancel during fetch ends the run as a cancel instead of returning partial
                // data.
                if (CancelRequested) throw new OperationCanceledException();

                if (!providerSpecificTypes)
                {
                    // convert binary fields to strings
                    var encoding = (Encoding)SqlExecutor.ConnectionSupport.GetProperty("Encoding");

                    // Each binary column is replaced in place by a string copy at the same
                    // position, so the columns keep their order and names.
                    for (int i = 0; i < statusTable.Columns.Count; i++)
                    {
                        if (statusTable.Columns[i].DataType != typeof(byte[])) continue;

                        DataColumn newColumn = statusTable.Columns.Add();
                        newColumn.DataType = typeof(string);
                        foreach (DataRow statusTableRow in statusTable.Rows)
                        {
                            byte[] data = statusTableRow[i] as byte[];
                            statusTableRow[newColumn] = data == null ? (object)DBNull.Value : encoding.GetString(data);
                        }

                        string columnName = statusTable.Columns[i].ColumnName;
                        statusTable.Columns.RemoveAt(i);
                        newColumn.ColumnName = columnName;
                        newColumn.SetOrdinal(i);
                    }
                }
            }
            catch (System.Data.Common.DbException)
            {
                // Database errors after a cancel request are reported as a cancel; others fail the operation.
                if (!CancelRequested) throw;
                throw new OperationCanceledException();
            }
            finally
            {
                if (reader != null) reader.Close();
            }

            // Any row error found after filling fails the operation.
            if (((DataTable)statusTable).GetErrors().GetLength(0) > 0) throw new InvalidOperationException();
            return (DataTable)statusTable;
        }

        private string GetDifference(string variableName, string original, string newValue)
        {
            long orig, curr;

            // Only non-negative integers without sign or separators count as numeric; others
            // return the new value as text.
            if (long.TryParse(original, NumberStyles.None, CultureInfo.InvariantCulture, out orig) &&
                long.TryParse(newValue, NumberStyles.None, CultureInfo.InvariantCulture, out curr))
            {
                long res = curr - orig;

                // For example, 100 to 103 on such a variable gives 2, which excludes the step the
                // profiler itself adds to the counter.
                if (internallyIncrementedVariables.Contains(variableName)) res--;

                // A zero delta gives null, so the variable is left out.
                return res == 0 ? null : res.ToString("d", CultureInfo.InvariantCulture);
            }

            return newValue;
        }

        private static DataRow FindRow(DataTable table, object value, int column)
        {
	        foreach (DataRow row in table.Rows)
	        {
		        // This finds the first match only; a null key cell throws here.
		        if (row[column].Equals(value)) return row;
	        }
	        return null;
        }

        private static System.Collections.Generic.IDictionary<int, ProfilerDifference> GetDifferentRows(int keyColumn, System.Collections.Generic.IList<DataRow> rows, RowComparisonDelegate comparer, string columnToCompare)
        {
            System.Collections.Generic.IDictionary<int, ProfilerDifference> result = new System.Collections.Generic.Dictionary<int, ProfilerDifference>();
            for (int i = 1; i < rows.Count; i++)
            {
                object destination = rows[0] == null ? null : rows[0][columnToCompare];
                object source = rows[i] == null ? null : rows[i][columnToCompare];

				ProfilerDifference comparison = comparer(rows[i] == null ? null : rows[i][keyColumn], destination, source);
								
                // Keys are 1-based table numbers starting at 2, each compared against table 1.
                result.Add(i + 1, comparison);
            }
            return result;
		}
	}
}
