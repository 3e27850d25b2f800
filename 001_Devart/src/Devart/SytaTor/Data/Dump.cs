/*
 * Writes a database dump to a text file and routes restore errors, leaving value formatting and
 * restore itself to provider subclasses. Callers set ConnectionSupport, which builds the DDL, DML
 * and name-converter objects, then OptionGroup, then call Backup with object filters. The DDL
 * generator drives the run: each generated object raises an event that writes its DDL and either
 * writes that table's rows at once or queues the table for a data pass after all DDL. Errors go
 * through OnError, which uses the Error event or a dialog to retry, ignore, ignore all or abort.
 * Abort sets a flag that progress reports and table dumps check.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.SytaTor.CodeDom;
using OperationAbortedException = Devart.Shell.OperationAbortedException;

namespace Devart.SytaTor.Data
{
	public abstract class Dump : IErrorProvider
	{
		#region Private fields

		/// <summary>
		/// Options passed to the name converter whenever a bare table name is written.
		/// </summary>
		private const ValidateOptions NameValidateOptions = (ValidateOptions)20;

		/// <summary>
		/// Names of tables whose data has been written in this run; used for progress and to find
		/// filtered tables still missing after the first pass.
		/// </summary>
		private List<string> dumpedTables = new List<string>();
		private SqlExecutor executor;
		/// <summary>
		/// Built only for the second data pass, and read by BackupTableData to size its progress
		/// step.
		/// </summary>
		private ObjectFilter filterAll;
		/// <summary>
		/// The caller's "Table Data" filter, if one was given; ShouldDumpObject checks table names
		/// against it.
		/// </summary>
		private ObjectFilter filterTableData;
		/// <summary>
		/// Tables queued for the data pass that runs after DDL generation when data is not placed
		/// next to DDL.
		/// </summary>
		private List<DbTable> tables;
		private DumpMode mode = DumpMode.All;
		private bool exportAll = false;
		private bool includeUserInfo = true;
		/// <summary>
		/// Set between BeginCommit and EndCommit, so an open batch can be closed after a table's
		/// last row.
		/// </summary>
		private bool isInsideCommit = false;
		/// <summary>
		/// Set by Abort and checked at progress reports, at table dumps and after DDL generation,
		/// where OperationAbortedException is thrown.
		/// </summary>
		private bool cancel = false;
		private ICodeFormatter formatter;
		private Guid providerId;
		/// <summary>
		/// When true, each table's rows are written right after its DDL instead of after all DDL.
		/// </summary>
		private bool dataNextToDDL = false;
		/// <summary>
		/// Set once the user picks IgnoreAll; later errors return Ignore without any handler or
		/// dialog.
		/// </summary>
		private bool ignoreAll = false;
		private bool formatText = false;
		private bool useFullObjectName = true;
		private bool includeColumnNames = false;
		private bool disableConstraints = false;
		/// <summary>
		/// Rows per commit batch; zero turns batching off.
		/// </summary>
		private long placeCommitAfter = 0;
		private IOptionGroup options;
		private string database;
		private Exception lastError = null;
		private IDataConnectionSupport baseConnectionSupport;
		private IDbConnection connection;
		private IDdlGenerator ddlGenerator;
		private IDmlGenerator dmlGenerator;
		private SchemaObjectNameConverter nameConverter;
		private StreamWriter writer;
		private int currentProgress = 0;
		#endregion

		#region Constructors

		protected Dump(Guid providerId)
		{
			this.providerId = providerId;
		}

		#endregion

        #region Help methods

        /// <summary>
        /// Requires the DDL generator to hold its object list already, as the public Backup
        /// arranges. Subscribes to the generator's events and runs generation, then writes queued
        /// table data. If some tables named in the "Table Data" filter were never reached, it runs
        /// a second data-only pass for them. The writer is closed in the finally block even when
        /// OperationAbortedException or another exception leaves early.
        /// </summary>
        private void Backup(string fileName)
        {
            tables = new List<DbTable>();
            // Data mode suppresses DDL text; this needs the generator to be a
            // Wizards.DdlGenerator, or the cast throws.
            if (mode == DumpMode.Data)
                ((Wizards.DdlGenerator)ddlGenerator).NoDdlGenerate = true;

            try
            {
                // The connection's Unicode property selects UTF-8, otherwise the system default
                // code page; the file is overwritten, not appended to.
                Encoding encoding = (bool)ConnectionSupport.GetProperty("Unicode") ? Encoding.UTF8 : Encoding.Default;
                writer = new StreamWriter(fileName, false, encoding);
                bool empySchema = false;

                PreBackup();

                // These handlers feed progress, errors and each generated object back into this
                // class while GenerateDDL runs.
                ddlGenerator.Progress += new EventHandler<DescribeProgressEventArgs>(OnInternalDdlProgress);
                ddlGenerator.Error += new EventHandler<DbObjectErrorEventArgs>(OnInternalDdlError);
                ddlGenerator.ObjectDdlGenerated += new EventHandler<ObjectDdlGeneratedEventArgs>(OnInternalObjectDdlGenerated);

                if (mode == DumpMode.Data)
                    ddlGenerator.OptionGroup = CloneOptionsForFastDescribe(options);

                if (baseConnectionSupport.Database == database)
                    ddlGenerator.SchemaType = SchemaType.CurrentDatabaseObjects;
                else
                    ddlGenerator.SchemaType = SchemaType.OtherDatabaseObjects;

                // OnObjectDdlGenerated fires during this call, writing DDL and either filling
                // tables or dumping data inline.
                IDdlCollection ddlCollection = ddlGenerator.GenerateDDL();

                if (cancel)
                    throw new OperationAbortedException();

                empySchema = EmptySchema(ddlCollection);

                if (mode != DumpMode.DDL && !dataNextToDDL)
                {
                    foreach (DbTable table in tables)
                    {
                        // Schema takes the first half of the bar in All mode and data the second.
                        // With 4 tables and 1 already done, 1*100/4 = 25, halved to 12, plus 50
                        // gives 62; in Data mode the bar stays at 25.
                        CurrentProgress = dumpedTables.Count * 100 / tables.Count;
                        if (mode != DumpMode.Data)
                        {
                            CurrentProgress /= 2;
                            CurrentProgress += 50;
                        }
                        dumpedTables.Add(table.Name);
                        BackupTableData(table, NeedDisableConstraints);
                    }
                }

                // Tables named in the data filter but not produced by the first pass get a second
                // pass in Data mode with data next to DDL, so OnObjectDdlGenerated writes their
                // rows as each one is described.
                if (filterTableData != null && filterTableData.ObjectNames.Length - dumpedTables.Count > 0)
                {
                    mode = DumpMode.Data;
                    dataNextToDDL = true;

                    filterAll = new ObjectFilter();
                    filterAll.ObjectType = "Table";
                    filterAll.ObjectNames = new string[filterTableData.ObjectNames.Length - dumpedTables.Count];
                    int count = 0;
                    // Fills the array in filter order with the names that are absent from
                    // dumpedTables.
                    foreach (string objectName in filterTableData.ObjectNames)
                    {
                        if (!dumpedTables.Contains(objectName))
                            filterAll.ObjectNames[count++] = objectName;
                    }

                    ddlGenerator.ClearObjectInfo();
                    ddlGenerator.AddObjectInfo(Database, filterAll.ObjectType, filterAll.ObjectNames);
                    ddlGenerator.OptionGroup = CloneOptionsForFastDescribe(options);
                    ddlGenerator.OptionGroup.SetValue("GenerateComments", false);
                    ddlCollection = ddlGenerator.GenerateDDL();

                    if (cancel)
                        throw new OperationAbortedException();

                    // The note that there are no objects is written only when both passes found
                    // nothing.
                    empySchema &= EmptySchema(ddlCollection);
                }

                if (empySchema)
                {
                    writer.Write(CommentString);
                    writer.WriteLine(DbStringsRes.NoObjectsToExport);
                    writer.WriteLine();
                }

                PostBackup();
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Returns true for a null collection, or when no entry has a non-empty name, type and DDL
        /// at once; a single complete entry makes the schema non-empty.
        /// </summary>
        private bool EmptySchema(IDdlCollection ddlCollection)
        {
            if (ddlCollection == null) return true;

            string name = null;
            string type = null;
            string ddl = null;

            for (int i = 0; i < ddlCollection.Count; i++)
            {
                ddlCollection.GetObjectInfo(i, out name, out type, out ddl);
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(ddl))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Provides additional initialization for ddlGenerator before describe.
        /// </summary>
        /// <param name="options">IOptionGroup</param>
        /// <returns>New IOptionGroup for ddlGenerator</returns>
        protected virtual IOptionGroup CloneOptionsForFastDescribe(IOptionGroup options)
        {
            // Clones the OptionGroup property rather than the argument, so overrides of
            // OptionGroup affect the result; IncludeColumnsOnly is set only on the copy.
            IOptionGroup clone = (IOptionGroup)OptionGroup.Clone();
            clone.SetValue("IncludeColumnsOnly", true);
            return clone;
        }

        /// <summary>
        /// The deferred data pass uses this to decide whether to disable constraints and subclasses
        /// may override it; the inline path reads the field directly, and only in Data mode.
        /// </summary>
        protected virtual bool NeedDisableConstraints { get { return disableConstraints; } }

        #endregion

        #region Protected members

        /// <summary>
        /// Performs action before dump.
        /// </summary>
        protected virtual void PreBackup() { }

        /// <summary>
        /// Performs action after dump.
        /// </summary>
        protected virtual void PostBackup() { }

        protected void OnProgress(string ownerName, string objectName, string groupName, string subGroupName, int globalPos, int localPos)
        {
            OnProgress(ownerName, objectName, groupName, subGroupName, globalPos, localPos, 0, 0);
        }
        protected void OnProgress(string ownerName, string objectName, string groupName, string subGroupName, int globalPos, int localPos, long indexFrom, long indexTo)
        {
            // The cancel check makes every progress report a point where an abort stops the dump,
            // even when there are no Progress subscribers.
            if (cancel)
                throw new OperationAbortedException();

            if (Progress == null)
                return;

            Progress(this, new DumpProgressEventArgs(ownerName, objectName, groupName, subGroupName, globalPos, localPos, indexFrom, indexTo));
        }
        /// <summary>
        /// Abort exceptions always give Abort, DDL generation errors always go to the dialog, and
        /// other errors go to Error subscribers if there are any, otherwise to the dialog. A
        /// subscriber's DialogResult is returned as is, defaulting to Ignore when left untouched.
        /// An IgnoreAll result is returned once and also latches ignoreAll.
        /// </summary>
        protected ErrorAction OnError(object sender, DumpErrorEventArgs e)
        {
            if (ignoreAll)
                return ErrorAction.Ignore;

            ErrorAction operationAction = e.DialogResult;

            if (e.Exception is OperationAbortedException)
                operationAction = ErrorAction.Abort;
            else if (e.Operation == "OperationDdlGenerate")
                operationAction = DefaultErrorHandler(e);
            else if (Error != null)
            {
                Error(sender, e);
                operationAction = e.DialogResult;
            }
            else
                operationAction = DefaultErrorHandler(e);

            if (operationAction == ErrorAction.IgnoreAll)
            {
                ignoreAll = true;
            }

            return operationAction;
        }
        /// <summary>
        /// Hook for subclasses to shift a restore error span before it is reported; the default
        /// leaves it unchanged.
        /// </summary>
        protected virtual void CorrectErrorPos(ref TextSpan span) { }

        /// <summary>
        /// Filters columns that are supported.
        /// </summary>
        /// <param name="column">DbColumn</param>
        /// <returns>True if column is supported</returns>
        protected virtual bool IsSupportedColumn(DbColumn column)
        {
            return true;
        }

        /// <summary>
        /// Write row data.
        /// </summary>
        /// <param name="reader">IDbDataReader</param>
        /// <param name="table">TableInfo</param>
        /// <param name="columns">IList</param>
        protected virtual void WriteRowData(IDbDataReader reader, IDbTable table, IList<IDbColumn> columns)
        {
            // Reads every field of the current row as a provider-specific value, in reader order,
            // which matches columns because the SELECT is generated from that list. Needs the
            // reader to be a DbDataReader. The formatted text goes through Write, so the
            // text-formatting option applies.
            List<object> values = new List<object>(reader.FieldCount);
            DbDataReader r = (DbDataReader)reader;
            for (int i = 0; i < reader.FieldCount; i++)
                values.Add(r.GetProviderSpecificValue(i));

            this.Write(FormatValues(table, columns, values));
        }

        /// <summary>
        /// Actions after backup table data.
        /// </summary>
        protected virtual void PostBackupTableData()
        {
            // Separates one table's rows from the following output with a blank line.
            writer.WriteLine();
        }

        protected virtual void BeginCommit()
        {
            isInsideCommit = true;
        }

        protected virtual void EndCommit()
        {
            isInsideCommit = false;
        }

        /// <summary>
        /// Called by the public Backup before objects are registered, when user info or grants are
        /// requested.
        /// </summary>
        protected abstract void AddUserObjectInfo();

        protected abstract string FormatValues(IDbTable table, IList<IDbColumn> columns, List<object> values);

        /// <summary>
        /// Performs action before table data is backed up.
        /// </summary>
        /// <param name="table">Table structure</param>
        protected abstract void PreBackupTableData(DbTable table);

        /// <summary>
        /// Runs once per generated object. In Data mode no DDL is written, and a table that failed
        /// gets only an optional header and an error note; other modes write the DDL text and a
        /// blank line. A table without error whose type contains "Table" and that passes
        /// ShouldDumpObject then has its rows written now when data goes next to DDL, or is queued
        /// for the later data pass.
        /// </summary>
        protected virtual void OnObjectDdlGenerated(ObjectDdlGeneratedEventArgs e)
        {
            DbTable tableInfo = e.DbObject as DbTable;

            if (mode == DumpMode.Data)
            {
                if (e.Exception != null && tableInfo != null)
                {
                    string tableName = useFullObjectName
                        ? tableInfo.FullName : nameConverter.Validate(tableInfo.Name, NameValidateOptions);
                    if (options != null && ((bool)options.GetValue("GenerateComments")))
                        writer.Write(SR.CommentTableData, tableName);
                    WriteTableDataError(tableInfo, e.Exception);
                }
            }
            else
            {
                //write ddl statement
                this.WriteLine(e.Ddl);
                this.WriteLine();
            }

            if (tableInfo != null && e.Exception == null && e.ObjectType.IndexOf("Table") >= 0 && ShouldDumpObject(e.Name))
            {

                if (dataNextToDDL)
                {
                    // Constraints are disabled inline only in Data mode, and the table is recorded
                    // only after its data is written.
                    BackupTableData(tableInfo, mode == DumpMode.Data && disableConstraints);
                    dumpedTables.Add(tableInfo.Name);
                }
                else
                    tables.Add(tableInfo);
            }

            writer.Flush();
        }

		#endregion

		#region Private members

		private string PrepareError(string operation, IDbObject[] dbObjects)
		{
			// Maps an operation key to a resource message. The backup keys need at least one
			// object in dbObjects and use the first one's full name; unknown keys are returned
			// unchanged.
			switch (operation)
			{
				case "OperationDdlGenerate":
					return DbErrorsRes.DumpErrorDdlGeneration;

				case "OperationDataBackup":
				case "OperationDataBackupReadData":
					IDbObject dbObject = dbObjects[0];
					return string.Format(DbErrorsRes.DumpErrorBuckup, dbObject.FullName);

				case "OperationRestore":
					return DbErrorsRes.DumpErrorRestore;
			}

			return operation;
		}

		private ErrorAction DefaultErrorHandler(DumpErrorEventArgs e)
		{
			string formattedMessage = string.Format(DbErrorsRes.DumpError, PrepareError(e.Operation, e.DbObjects), e.Exception.Message);

			// The dialog's buttons are Yes, No, Retry and IgnoreAllErrors, in that index order.
			int result= ServiceManager.Messages.ShowCustomMessage(null, formattedMessage, ServiceManager.Messages.DefaultCaption,
				new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.RetryButton, GlossaryRes.IgnoreAllErrors }, 0, 1, MessageBoxIcon.Warning);
			// Index 0 maps to Ignore, 2 to Retry, 3 to IgnoreAll, and 1 or any other result to
			// Abort; the choice is also stored in e.DialogResult.
			switch (result)
			{
				case 0: e.DialogResult = ErrorAction.Ignore; break;
				case 2: e.DialogResult = ErrorAction.Retry; break;
				case 3: e.DialogResult = ErrorAction.IgnoreAll; break;
				default: e.DialogResult = ErrorAction.Abort; break;
			}

			return e.DialogResult;
		}

		/// <summary>
		/// Performs table data backup.
		/// </summary>
		/// <param name="table">Table to backup</param>
		private void BackupTableData(DbTable table, bool disableConstraints)
		{
			if (cancel)
				throw new OperationAbortedException();

			ErrorAction errorAction = ErrorAction.Retry;

			IDbDataReader reader = null;

			// Each table's share of the global bar is 100 points in Data mode and 50 otherwise,
			// divided by the queued table count in the deferred pass; for example, Data mode with
			// 4 queued tables gives 25. Inline dumps get 0, except the second data-only pass,
			// which divides by the number of remaining tables.
			int localPositionConstant = mode == DumpMode.Data ? 100 : 50;
			int positionStep;
			positionStep = dataNextToDDL ? 0 : Convert.ToInt32(localPositionConstant / tables.Count);
			if (mode == DumpMode.Data && dataNextToDDL && filterAll != null)
				positionStep = localPositionConstant / filterAll.ObjectNames.Length;

			// The connection is opened and locked for the reader; the finally block unlocks it on
			// every exit, including early returns and aborts.
			baseConnectionSupport.Open();

			if (cancel)
				throw new OperationAbortedException();

			IDbConnectionExtension lockedConnection = baseConnectionSupport.LockIDbConnection();

			try
			{
				string tableName = nameConverter.Validate(table.Name, NameValidateOptions);
				string tableFullName = table.FullName;
				if (options != null && ((bool)options.GetValue("GenerateComments")))
					writer.Write(SR.CommentTableData, useFullObjectName ? tableFullName : tableName);

				long rowCount = 0;
				Exception ex = null;

				errorAction = ErrorAction.Retry;
				// A DbException goes to OnError. Retry repeats the count, Abort throws from
				// OnError, and Ignore or IgnoreAll leave ex set, so the table gets an error note
				// and is skipped. Other exception types propagate.
				while (errorAction == ErrorAction.Retry)
				{
					ex = null;
					try
					{
						rowCount = Convert.ToInt64(QueryHelper.ExecuteScalar(baseConnectionSupport, "SELECT COUNT(*) FROM " + tableFullName));
						break;
					}
					catch (DbException e)
					{
						ex = e;
						errorAction = OnError("OperationDataBackup", table, e);
					}
				}

				if (ex != null)
				{
					WriteTableDataError(table, ex);
					return;
				}

				// An empty table writes a no-data note and returns before PreBackupTableData and
				// PostBackupTableData run.
				if (rowCount == 0)
				{
					writer.WriteLine(SR.NoData);
					writer.WriteLine();
					return;
				}

				PreBackupTableData(table);

				IList<IDbColumn> columns = new List<IDbColumn>();
				for (int i = 0; i < table.Columns.Count; i++)
				{
					// With includeColumnNames off every column is kept; with it on, only columns
					// that IsSupportedColumn accepts are kept. An empty result can only happen in
					// the second case, and it writes a note instead of data.
					if (IsSupportedColumn(table.Columns[i]) || !includeColumnNames)
						columns.Add(table.Columns[i]);
				}

				if (columns.Count == 0 && includeColumnNames)
				{
					writer.WriteLine(SR.NoSupportedColumns);
					return;
				}

				DmlParameters parameters = (DmlParameters)baseConnectionSupport.Factory.CreateObject("DmlParameters");
				parameters.ObjectFullName = tableFullName;

				List<DmlColumnInfo> columnInfos = new List<DmlColumnInfo>(columns.Count);
				foreach (IDbColumn column in columns)
					columnInfos.Add(new DmlColumnInfo(column.Name, column.DataType.Name, column.DataType.Name, null));

				// The SELECT lists exactly the chosen columns in order, which WriteRowData relies
				// on.
				string sql = dmlGenerator.GenerateSelect(parameters, columnInfos);

				errorAction = ErrorAction.Retry;
				// Same retry rules as for the count, except that any exception type is caught
				// here.
				while (errorAction == ErrorAction.Retry)
				{
					try
					{
						ex = null;
						reader = (IDbDataReader)QueryHelper.ExecuteReader(lockedConnection, sql, table.ServerInformation);
						break;
					}
					catch (Exception e)
					{
						ex = e;
						errorAction = OnError("OperationDataBackup", table, e);
					}
				}

				if (cancel)
					throw new OperationAbortedException();

				if (ex != null)
					WriteTableDataError(table, ex);
				else
					if (reader.HasRows)
					{
                        long num = 0;
						long commitCounter = 0;
						int rowGroupSize = 10;
                        // ReadData returns false at the end of the rows, on a closed reader, or
                        // after an ignored read error.
                        while (ReadData(reader, table))
                        {
                            ++num;
                            // Rows are batched in groups of placeCommitAfter (N). A batch opens
                            // before a row when the counter is a multiple of N and closes after
                            // the row that makes it one. With N = 3 and 7 rows: open before row 1,
                            // close after 3, open before 4, close after 6, open before 7; the
                            // check after the loop closes the last batch.
                            if (placeCommitAfter != 0 && commitCounter % placeCommitAfter == 0)
                                BeginCommit();

                            WriteRowData(reader, table, columns);

                            // Progress is reported every 10 rows and at the counted total. With
                            // 250 rows and num = 100, local progress is 40; with a step of 25 the
                            // bar gains 25/100*40 = 10 over currentProgress. OnProgress also
                            // throws if the dump was aborted.
                            if (num % rowGroupSize == 0 || num == rowCount)
                            {
                                int localPosition = Convert.ToInt32(num * 100 / rowCount);
                                int globalPositionAdd = (positionStep == 0) ? 0 : (int)(positionStep / 100f * localPosition);
                                OnProgress(database, tableName, "Table Data", string.Empty, currentProgress + globalPositionAdd, localPosition, num, rowCount);
                            }
                            if (placeCommitAfter != 0 && ++commitCounter % placeCommitAfter == 0)
                                EndCommit();

                            // Each row is flushed, and a failed flush is retried under the same
                            // OnError rules.
                            errorAction = ErrorAction.Retry;
                            while (errorAction == ErrorAction.Retry)
                            {
                                try
                                {
                                    writer.Flush();
                                    break;
                                }
                                catch (Exception e)
                                {
                                    ex = e;
                                    errorAction = OnError("OperationDataBackup", table, e);
                                }
                            }
                        }

                        if (isInsideCommit)
                            EndCommit();
                    }

                PostBackupTableData();
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                baseConnectionSupport.UnlockIDbConnection(lockedConnection);
            }

			// Only the second data pass advances currentProgress here; the deferred pass sets it
			// in Backup from the dumped count, and other inline dumps have a zero step.
			if (mode == DumpMode.Data && dataNextToDDL)
				currentProgress += positionStep;
		}

		private void WriteTableDataError(DbTable table, Exception error)
		{
			// Writes a commented header naming the table, then the exception message commented
			// with CommentString, then a blank line.
			writer.Write(CommentString);
			writer.WriteLine(string.Format(DbErrorsRes.GenerateDataBackupError, table.Name));
			writer.WriteLine(MiscUtils.CommentString(error.Message, CommentString));
			writer.WriteLine();
		}

		private bool ShouldDumpObject(string objectName)
		{
			// In DDL mode an export-all run falls through to the filter check, and matches are
			// exact and case-sensitive.
			if (ExportAll && mode != DumpMode.DDL)
			{
				// dump all schema
				return true;
			}

			if (filterTableData == null)
			{
				// dump only dependent data
				return false;
			}

			foreach (string name in filterTableData.ObjectNames)
			{
				if (name == objectName)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Wraps a single object and turns Abort into OperationAbortedException, so the retry loops
		/// only ever see Retry, Ignore or IgnoreAll.
		/// </summary>
		private ErrorAction OnError(string operation, IDbObject dbObject, Exception ex)
		{

			if (ignoreAll)
				return ErrorAction.Ignore;

			DumpErrorEventArgs e = new DumpErrorEventArgs(operation, new IDbObject[] { dbObject }, ex);
			ErrorAction operationAction = OnError(this, e);

			if (operationAction == ErrorAction.Abort)
			{
				throw new OperationAbortedException();
			}

			return operationAction;
		}

		#endregion

		#region Event handlers

		private void OnInternalDdlProgress(object sender, DescribeProgressEventArgs e)
		{
			if (mode == DumpMode.All && !dataNextToDDL) //Дамп с данными (полный): схема БД грузится на 50%
				CurrentProgress = e.Position / 2;
			else if (mode == DumpMode.DDL) //Дамп без данных (только схема): схема БД грузится на 100%
				CurrentProgress = e.Position * 2;

			// Data mode and inline dumps leave CurrentProgress unchanged here. Local progress is
			// reported as 0 during DDL generation, and the cancel check in OnProgress still
			// applies.
			OnProgress(e.OwnerName, e.ObjectName, e.GroupName, e.SubGroupName, CurrentProgress, 0, e.IndexFrom, e.IndexTo);
		}

		private void OnInternalDdlError(object sender, DbObjectErrorEventArgs e)
		{
			// Tagging the error as DDL generation routes it to the dialog rather than to Error
			// subscribers; the resulting action is copied back so the generator acts on it.
			DumpErrorEventArgs args = new DumpErrorEventArgs("OperationDdlGenerate", e.DbObjects, e.Exception, e.Action);
			OnError(sender, args);
			e.Handled = true; //Не показывать диалоговое сообщение об ошибках
			e.Action = args.DialogResult;
		}

		private void OnInternalObjectDdlGenerated(object sender, ObjectDdlGeneratedEventArgs e)
		{
			OnObjectDdlGenerated(e);
		}

		#endregion

		#region Public members

		/// <summary>
		/// Restores database structure from the specified file.
		/// </summary>
		/// <param name="fileName">File name</param>
		public abstract void Restore(string fileName);

		/// <summary>
		/// Aborts dump or restore.
		/// </summary>
		public void Abort()
		{
			// Stops DDL generation and sets the cancel flag that the dump checks; needs
			// ConnectionSupport to be set first, since ddlGenerator is created there.
			ddlGenerator.Abort();
			if (executor != null)
				((AsyncOperation)executor).Cancel();
			cancel = true;
		}

		/// <summary>
		/// Dumps current database to the specified file.
		/// </summary>
		/// <param name="fileName">Output file</param>
		/// <param name="objectsCollection">Objects collection</param>
		public void Backup(string fileName, ObjectFilterCollection objectsCollection)
		{
			// ConnectionSupport must be set before a backup, because it creates the generator.
			if (this.ddlGenerator == null)
			    throw new InvalidOperationException();

			if (mode == DumpMode.Data)
                ddlGenerator.OptionGroup = CloneOptionsForFastDescribe(options);

			if (includeUserInfo)
				AddUserObjectInfo();

			if (ExportAll)
			{
				// Export-all empties the caller's collection, then registers every table in Data
				// mode or every object otherwise.
				objectsCollection.Clear();

				if (mode == DumpMode.Data)
					ddlGenerator.AddObjectInfo(database, "Table", null);
				else
					ddlGenerator.AddObjectInfo(database, null, null);
			}
			else
			{
				// Each filter registers its objects, except the "Table Data" one, which only
				// selects tables whose data is dumped.
				foreach (ObjectFilter objectFilter in objectsCollection)
				{
					if (objectFilter.ObjectType != "Table Data")
						ddlGenerator.AddObjectInfo(database, objectFilter.ObjectType, objectFilter.ObjectNames);
					else
						filterTableData = objectFilter;
				}
			}


			Backup(fileName);
		}

		#endregion

		#region Protected members

		/// <summary>
		/// Reads next row from the table given table.
		/// </summary>
		/// <param name="reader">Data reader</param>
		/// <param name="dbObject">Database object that is currently being dumped</param>
		/// <returns></returns>
		protected bool ReadData(IDataReader reader, IDbObject dbObject)
		{
			// Retries a failing read while OnError answers Retry. Abort throws, and Ignore or
			// IgnoreAll end the row loop by returning false, as a closed reader does.
			ErrorAction result = ErrorAction.Retry;
			while (result == ErrorAction.Retry)
			{
					try
					{
						if (reader.IsClosed)
							break;
						return reader.Read();
					}
					catch (DbException e)
					{
                        result = OnError("OperationDataBackupReadData", dbObject, e);
					}
			}

			return false;
		}

		/// <summary>
		/// Appends a string line.
		/// </summary>
		/// <param name="statement">String</param>
		protected void WriteLine(string statement)
		{
			// Formatting is applied only when FormatSourceObjectsText was on in the options; the
			// formatter is created on first use.
			writer.WriteLine(formatText ? Formatter.FormatText(statement) : statement);
		}

		/// <summary>
		/// Appends new line.
		/// </summary>
		protected void WriteLine()
		{
			writer.WriteLine();
		}

		/// <summary>
		/// Appends a string.
		/// </summary>
		/// <param name="statement">String</param>
		protected void Write(string statement)
		{
			writer.Write(formatText ? Formatter.FormatText(statement) : statement);
		}

		#endregion

		#region IErrorProvider Members

		IError IErrorProvider.AddError(ErrorCategory category, string description, string moniker, object value)
		{
			// A value that is not a TextSpan becomes an empty default span.
			return AddError(category, description, moniker, value is TextSpan ? (TextSpan)value : default(TextSpan));
		}

		/// <summary>
		/// Reports a restore error. It does nothing after an abort; otherwise the description
		/// becomes the exception, CorrectErrorPos adjusts the span, and the span's top and left
		/// become line and position. An Abort answer calls Abort, so later errors return null.
		/// </summary>
		public IError AddError(ErrorCategory category, string description, string moniker, TextSpan span)
		{
			if (cancel)
				return null;

			if (lastError == null)
				lastError = new Exception(description);

			CorrectErrorPos(ref span);

			// The default Ignore stands if an Error handler leaves the result unset.
			DumpErrorEventArgs args = new DumpErrorEventArgs("OperationRestore", null, lastError, ErrorAction.Ignore, span.Top, span.Left);
			OnError(this, args);
			lastError = null;

			if (args.DialogResult == ErrorAction.Abort)
				Abort();

			return new Devart.Shell.Utils.Error(this, category, description, moniker, span);
		}

		public void NavigateToError(IError error)
		{
		}

		public void OnRemoveError(IError error)
		{
		}

		public bool CanNavigate(IError error)
		{
			return true;
		}
		#endregion

		#region Events

		#region Progress event

		public event EventHandler<DumpProgressEventArgs> Progress;

		#endregion

		#region Error event

		public event EventHandler<DumpErrorEventArgs> Error;

		#endregion

        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets whether all objects of the database are exported.
		/// </summary>
		public bool ExportAll
		{
			get { return exportAll; }
			set { exportAll = value; }
		}

		/// <summary>
		/// Gets or sets dump mode.
		/// </summary>
		public DumpMode Mode
		{
			get { return mode; }
			set { mode = value; }
		}

    	/// <summary>
    	/// Gets or sets the database name from where dump is made.
    	/// </summary>
    	public string Database
    	{
    		get { return database; }
    		set { database = value; }
    	}

    	/// <summary>
    	/// Gets or sets backup/restore options.
    	/// </summary>
    	public virtual IOptionGroup OptionGroup
    	{
    		get { return options; }
    		// Caches each option the dump reads and passes the group to both generators. It needs
    		// a non-null value and ConnectionSupport set first, since dmlGenerator is created
    		// there. InsertCommitAfter must hold an Int32, and any one of the three user or grant
    		// options turns on user info.
    		set
    		{
    			options = value;
            	if (ddlGenerator != null)
    					ddlGenerator.OptionGroup = options;

    			formatText = (bool) options.GetValue("FormatSourceObjectsText");
    			dataNextToDDL = (bool) options.GetValue("PlaceDataJustAfterTableDefinition");
    			useFullObjectName = (bool) options.GetValue("UseSchemaNamePrefix");
    			disableConstraints = (bool) options.GetValue("DisableConstraints");
    			includeUserInfo = ((bool) options.GetValue("IncludeUserInfo") || (bool) options.GetValue("IncludeObjectGrants") || (bool) options.GetValue("IncludeGrants")); // First need comment users.

    			if ((bool) options.GetValue("InsertCommit"))
    				placeCommitAfter = (Int32) options.GetValue("InsertCommitAfter");
    			else
    				placeCommitAfter = 0;

    			includeColumnNames = (bool) options.GetValue("IncludeColumnNames");

                dmlGenerator.Options = value;
    		}
    	}

    	/// <summary>
    	/// Gets or sets connection support.
    	/// </summary>
    	public IDataConnectionSupport ConnectionSupport
    	{
    		get { return baseConnectionSupport; }
    		set
    		{
    			// Opens the connection and builds fresh generator and converter objects from its
    			// factory, handing the current options, possibly null, to the DDL generator.
    			// Turning off the generator's default error handler makes its errors reach
    			// OnInternalDdlError.
    			baseConnectionSupport = value;
    			baseConnectionSupport.Open();
    			ddlGenerator = (IDdlGenerator)baseConnectionSupport.Factory.CreateObject("DdlGenerator");
    			ddlGenerator.ConnectionSupport = baseConnectionSupport;
    			ddlGenerator.AnalyseDependencies = true;
    			ddlGenerator.OptionGroup = options;
    			ddlGenerator.UseDefaultErrorHandler = false;

    			nameConverter = (SchemaObjectNameConverter)baseConnectionSupport.Factory.CreateObject("SchemaObjectNameConverter");
    			dmlGenerator = (IDmlGenerator)baseConnectionSupport.Factory.CreateObject("DmlGenerator");
    		}
    	}

    	protected IDbConnection Connection
    	{
    	    get { return connection; }
            set { connection = value; }
    	}

        protected SchemaObjectNameConverter NameConverter
        {
            get { return nameConverter; }
        }
        protected IDdlGenerator DdlGenerator
        {
            get { return ddlGenerator; }
        }
        protected IDmlGenerator DmlGenerator
        {
            get { return dmlGenerator; }
        }
        protected ICodeFormatter Formatter
        {
            get
            {
                // Created lazily from the provider's language service, and also given to the DML
                // generator so generated statements use the same formatter.
                if (formatter == null)
                {
                    formatter = ((IDbLanguageService)ServiceManager.GetService<IDatabaseProviderService>()[providerId].CreateObject("LanguageService")).CreateFormatter();
                    dmlGenerator.Formatter = formatter;
                }

                return formatter;
            }
        }

        /// <summary>
        /// Bytes written so far; valid only while Backup holds the writer open.
        /// </summary>
        protected long DumpLength
        {
        	get { return writer.BaseStream.Length; }
        }

        protected bool IncludeUser { get { return includeUserInfo; } }
        protected bool DataNextToDDL { get { return dataNextToDDL; } }
        protected bool IgnoreAll { get { return ignoreAll; } }
        protected bool UseFullName { get { return useFullObjectName; } }
        protected bool IncludeColumnNames { get { return includeColumnNames; } }
        protected bool DisableConstraints { get { return disableConstraints; } }
        protected long PlaceCommitAfter { get { return placeCommitAfter; } }

        /// <summary>
        /// Prefix for comment lines written into the dump; subclasses can override it.
        /// </summary>
        protected virtual string CommentString { get { return "--"; } }

        private int CurrentProgress
        {
            get { return currentProgress; }
            set { currentProgress = value; }
        }
        #endregion
    }
}
