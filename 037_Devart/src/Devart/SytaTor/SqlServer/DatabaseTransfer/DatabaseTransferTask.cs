/*
 * Transfers SQL Server databases between two servers. For each selected database it creates agent
 * jobs on the source and target, detaches the source database, and lets the jobs copy, move or
 * rename its files, using a shared folder when one is set. It then attaches the files on the
 * target under the requested name. On failure it reattaches whatever it detached and builds an
 * error report. Process is the only entry point: it opens an optional log, creates operating
 * system proxies when accounts are given, loops over the databases, copies logins after at least
 * one success, and removes created proxies at the end. Progress flows from the nested context into
 * OperationChanged events. Errors go through ErrorOccurred, where a Cancel choice becomes an abort
 * exception that Process catches. Status flags and the error and success counters only grow,
 * through SetStatus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Devart;
using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.SytaTor.SqlServer.DatabaseTransfer;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    /// <summary>
    /// The database transfer facade class that holds all the common logic.
    /// </summary>
    internal sealed class DatabaseTransferTask
    {
        /// <summary>
        /// The <see cref="IDatabaseTransferTaskInfo"/> that keeps all the required information to transfer database.
        /// </summary>
        private IDatabaseTransferTaskInfo _info;
        
        /// <summary>
        /// The object that holds the transfer process context.
        /// </summary>
        private DatabaseTransferContext _context;
        
        /// <summary>
        /// The object that used to write a log file.
        /// </summary>
        private LogFile _logFile;

        /// <summary>
        /// To count the number of failed operations.
        /// </summary>
        private int _errorCount;
        
        /// <summary>
        /// To count the number of successfully transferred databases.
        /// </summary>
        private int _successCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseTransferTask"/> class.
        /// </summary>
        /// <param name="info">the object that keeps all the required information to transfer databases.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="info"/> is null.</exception>
        public DatabaseTransferTask(IDatabaseTransferTaskInfo info)
        {
            Guard.ArgumentNotNull(info, "info");
            
            // The same info object is changed during a run: Process stores created proxies in it,
            // and TransferDatabaseByFileSystem fills in missing per-database details, so the
            // caller can read those values afterward.
            _info = info;
        }

        /// <summary>
        /// Gets databases participating in task.
        /// </summary>
        /// <value>The database enumerator.</value>
        public IEnumerable<IDatabaseTransferInfo> Databases
        {
            // Returns the task info's list as it is, so after a run it shows the details that the
            // transfer filled in.
            get { return _info.Databases; }
        }

        /// <summary>
        /// Gets the number of failed operations.
        /// </summary>
        /// <value>The failed operation count.</value>
        public int ErrorCount
        {
            get { return _errorCount; }
            private set { _errorCount = value; }
        }

        /// <summary>
        /// Gets the number of successfully transferred databases.
        /// </summary>
        /// <value>The successfully transferred database count.</value>
        public int SuccessCount
        {
            get { return _successCount; }
            private set { _successCount = value; }
        }
        
        /// <summary>
        /// To get status of the operation. 
        /// </summary>
        /// <value>One of the values from <see cref="DatabaseTransferStatuses"/>.</value>
        public DatabaseTransferStatuses Status { get; private set; }

        /// <summary>
        /// Occurs when operation changed.
        /// </summary>
        public event EventHandler<TransferDatabaseOperationEventArgs> OperationChanged;

        /// <summary>
        /// Occur when user error occur.
        /// Use this event to process the user errors and select action for next error processing.
        /// </summary>
        public event EventHandler<UserActionEventArgs> ErrorOccurred;


        /// <summary>
        /// Process the transfer databases.
        /// </summary>
        /// <exception cref="InvalidOperationException">If list of databases is empty.
        /// If <see cref="IDatabaseTransferTaskInfo.ErrorHandlingInfo"/> is null.</exception>        
        public void Process()
        {
            // Both checks run before the status and counters are reset, so a rejected call leaves
            // the results of an earlier run unchanged.
            if (_info.Databases.Count == 0)
            {
                throw new InvalidOperationException(MsSqlSR.DatabaseTransferError_NotSelectedAnyDatabase);
            }
            
            if (_info.ErrorHandlingInfo == null)
            {
                throw new InvalidOperationException("No information about error handling.");
            }

            // Each run starts with no flags and zero counts. After this, SetStatus only ORs flags
            // in and increments counters.
            Status = DatabaseTransferStatuses.None;
            ErrorCount = 0;
            SuccessCount = 0;
            
            try
            {
                // The context is built first because the log header, proxy messages and the
                // cleanup in finally all read its server names and progress.
                this._context = new DatabaseTransferContext(_info);

                if (_info.ErrorHandlingInfo.WriteReportToLogFile)
                {
                    try
                    {
                        // An empty path is turned into an exception so it takes the same catch as
                        // a failure to open or start the log file.
                        if (String.IsNullOrEmpty(_info.ErrorHandlingInfo.LogFilePath))
                        {
                            throw new InvalidOperationException(Devart.Shell.WizardSR.WizardFinishPage_NotSpecifiedLogFilePath);
                        }

                        this._logFile = new LogFile(_info.ErrorHandlingInfo.LogFilePath, Encoding.UTF8);
                        this._logFile.Start();

                        WriteLogHeader();
                    }
                    catch (Exception ex)
                    {
                        // A logging failure counts as one error. Nulling the field turns off every
                        // later log write, since those are guarded by null checks. If the handler
                        // does not cancel, the transfer goes on without a log.
                        SetStatus(DatabaseTransferStatuses.ErrorOccurred);
                        this._logFile = null;

                        if (UserHandledTransferDatabase(String.Format(MsSqlSR.ErrorOccurredWhileWritingLog, Environment.NewLine, ex.Message)))
                        {
                            // Returning here still runs the finally block, which resets the
                            // context and stops nothing, since the log field is already null.
                            return;
                        }
                    }
                }

                // A proxy is created only when none is set or the set one does not exist, and only
                // when an account is supplied. A DbException from creation is rethrown into the
                // DbException catch below, so no database is processed.
                if (_info.SourceProxy == null || !_info.SourceProxy.Exists())
                {
                    if (_info.SourceProxyAccount != null)
                    {
                        _info.SourceProxy = CreateProxyByUserAccount(_info.SourceProxy, _info.SourceProxyAccount, _info.SourceServer, _context.SourceServerString);
                    }
                }

                if (_info.TargetProxy == null || !_info.TargetProxy.Exists())
                {
                    if (_info.TargetProxyAccount != null)
                    {
                        _info.TargetProxy = CreateProxyByUserAccount(_info.TargetProxy, _info.TargetProxyAccount, _info.TargetServer, _context.TargetServerString);
                    }
                }

                // Any Cancel choice made inside the loop arrives here as
                // TransferDatabaseTaskAbortException, which skips the login copy.
                ProcessDatabases();

                // Logins are copied only when at least one database was attached on the target.
                // CopyLogins rethrows its DbException, and the catch below turns it into an error
                // status.
                if ((Status & DatabaseTransferStatuses.SuccessAtLeastOne) == DatabaseTransferStatuses.SuccessAtLeastOne)
                {
                    if (_info.CopyLoginsMode == CopyLoginsMode.CopyAllLogins || _info.CopyLoginsMode == CopyLoginsMode.CopySelectedLogins)
                    {
                        this.CopyLogins();
                    }
                }
            }
            catch (TransferDatabaseTaskAbortException)
            {
                if (_logFile != null)
                {
                    _logFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", "Failed", MsSqlSR.DatabaseTransferError_OperationCanceledByUser));
                }
            }
            catch (DbException)
            {
                // CopyLogins and proxy creation raise ErrorOccurred before they rethrow, so here
                // the failure is only added to the status and ErrorCount. Exceptions of other
                // types pass out of Process after finally runs.
                SetStatus(DatabaseTransferStatuses.ErrorOccurred);
            }
            finally
            {
                // Clearing the current database resets the per-database progress and the operation
                // name before the cleanup events are raised.
                _context.SetDatabase(null);

                // Only proxies that report Created() are removed. RemoveProxyAccount swallows and
                // counts its own DbException, so the second proxy and the log still get cleaned
                // up.
                if (_info.SourceProxy != null && _info.SourceProxy.Created())
                {
                    this.RemoveProxyAccount(_info.SourceProxy, _info.SourceServer, _context.SourceServerString);
                }

                if (_info.TargetProxy != null && _info.TargetProxy.Created())
                {
                    this.RemoveProxyAccount(_info.TargetProxy, _info.TargetServer, _context.TargetServerString);
                }

                if (_logFile != null)
                {
                    // The log is stopped last so the results of proxy removal are still written to
                    // it.
                    _logFile.Stop();
                }
            }
        }

        /// <summary>
        /// Executes transfer of databases.
        /// </summary>
        /// <exception cref="TransferDatabaseTaskAbortException">If user abort opearation.</exception>
        /// <exception cref="DbException">If error occur during operation.</exception>
        private void ProcessDatabases()
        {
            // Databases are processed in list order. A failure, or a user choice to go on, moves
            // to the next database. Only a Cancel choice, thrown as the abort exception, leaves
            // the loop.
            for (int index = 0; index < _info.Databases.Count; index ++)
            {
                IDatabaseTransferInfo databaseInfo = _info.Databases[index];

                // Resets the per-database step counter and sets the operation name that every
                // event for this database carries.
                _context.SetDatabase(databaseInfo);

                IAgentJobInfo moveJobSource = null;
                
                // The source-side job is built only when the helper requires a rename for this
                // shared-folder setting. Otherwise it stays null, and its creation and deletion
                // below are skipped.
                if (DatabaseTransferHelper.IsRenameProcessRequired(_info.UseSharedFolder, databaseInfo))
                {
                    moveJobSource = DatabaseTransferHelper.CreateRenameFileAgentJobInfo(_info, databaseInfo);
                }
                
                // The target-side job is always built. Its steps carry the files to the target and
                // later run the delete and clear steps.
                IAgentJobInfo moveJobTarget = DatabaseTransferHelper.CreateMoveFileAgentJobInfo(_info, databaseInfo);

                if (this._logFile != null)
                {
                    // The database block is logged before any job work, so it shows
                    // TargetDatabaseExists only if that value was already known from the caller.
                    WriteLog(databaseInfo);
                }

                try
                {
                    if (moveJobSource != null)
                    {
                        // CreateJobInformation logs a creation failure instead of throwing it, so
                        // the job's existence is checked afterward to decide whether it can be
                        // used.
                        CreateJobInformation(moveJobSource);

                        if (!moveJobSource.Exists())
                        {
                            // With no ErrorOccurred subscriber this resolves to Ignore, so the
                            // database is skipped rather than the whole task aborted.
                            if (UserHandledTransferDatabase(string.Format(CultureInfo.CurrentUICulture, MsSqlSR.JonOnServerNotCreated, moveJobSource.ServerName)))
                            {
                                throw new TransferDatabaseTaskAbortException();
                            }
                            // continue still runs the finally block, so jobs already created are
                            // deleted and progress moves past this database.
                            continue;
                        }
                    }

                    this.CreateJobInformation(moveJobTarget);

                    if (!moveJobTarget.Exists())
                    {
                        if (UserHandledTransferDatabase(string.Format(CultureInfo.CurrentUICulture, MsSqlSR.JonOnServerNotCreated, moveJobTarget.ServerName)))
                        {
                            throw new TransferDatabaseTaskAbortException();
                        }
                        continue;
                    }

                    // Runs the detach, copy, attach and rollback sequence. Any abort exception it
                    // throws passes through the finally below to Process.
                    this.TransferDatabaseByFileSystem(databaseInfo, moveJobSource, moveJobTarget);
                }
                finally
                {
                    // Cleanup and the completion event run on every exit from the body: success,
                    // skip, or abort.
                    if (moveJobSource != null)
                    {
                        this.TryDeleteAgentJob(moveJobSource, string.Format(CultureInfo.CurrentUICulture, MsSqlSR.DeleteJobOn, _context.SourceServerString));
                    }

                    this.TryDeleteAgentJob(moveJobTarget, string.Format(CultureInfo.CurrentUICulture, MsSqlSR.DeleteJobOn, _context.TargetServerString));

                    TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(_context.OperationName);
                    // CompleteOperation sets the total to whole operations done times the
                    // per-operation share, so the next database starts from an exact boundary even
                    // if some of this database's steps never ran.
                    operationChanged.SetPercentage(_context.CompleteOperation());
                    operationChanged.ChangeCurrentProcessName(MsSqlSR.Done);
                    operationChanged.SetDatabasePercentage(_context.DatabasePercentage);

                    this.RaiseOperationChanged(operationChanged);
                }
            }
        }

        /// <summary>
        /// Handles user action for an error.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>True if the task must be aborted.</returns>
        /// <exception cref="NotSupportedException">If action is unknown.</exception>
        private bool UserHandledTransferDatabase(string errorMessage)
        {
#pragma warning disable IDE0015
            // Maps the handler's choice for the caller. Create and Ignore let the caller go on.
            // Cancel marks the task Canceled and returns true, which every caller turns into the
            // abort exception. Any other value throws NotSupportedException. Without subscribers
            // RaiseErrorOccurred returns Ignore.
            switch (RaiseErrorOccurred(errorMessage))
            {
                case ErrorAction.Create:
                    return false;
                case ErrorAction.Cancel:
                    SetStatus(DatabaseTransferStatuses.Canceled);
                    return true;
                case ErrorAction.Ignore:
                    return false;
                default:
                    throw new NotSupportedException("The type of user error action is not supported.");
            }
#pragma warning restore IDE0015
        }

        /// <summary>
        /// Creates job.
        /// </summary> 
        /// <param name="job">The application job.</param>
        private void CreateJobInformation(IAgentJobInfo job)
        {
            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(_context.OperationName);
            operationChanged.SetPercentage(_context.Percentage);
            operationChanged.ChangeCurrentProcessName(string.Format(CultureInfo.CurrentUICulture, MsSqlSR.CreateJobOn, job.ServerName));

            // The event is raised as Succeeded before the attempt. On failure the same args object
            // is switched to Failed and raised again by LogCompleteCurrentOperation.
            operationChanged.Status = "Succeeded";
            this.RaiseOperationChanged(operationChanged);

            try
            {
                // Only JobException is handled here. Any other exception is still logged in
                // finally and then propagates toward Process.
                job.Create();
            }
            catch (JobException ex)
            {
                SetStatus(DatabaseTransferStatuses.ErrorOccurred);
                operationChanged.Status = "Failed";
                operationChanged.SetMessage(ex.Message);
                operationChanged.SetError(ex);
            }
            finally
            {
                // Besides writing the log, this counts one completed step of the current database.
                LogCompleteCurrentOperation (operationChanged);
            }
        }

        /// <summary>
        /// Transfer database file system.
        /// Step 1. Detach source database.
        /// Step 2. Copy database files to the shared folder when it is used.
        /// Step 3. Detach the existing database on the target server when it is overridden.
        /// Step 4. Move or copy database files to the target server.
        /// Step 5. Attach database on the target server.
        /// </summary>
        /// <param name="databaseInfo">The database transfer information.</param>
        /// <param name="moveJobSource">The new prepared job for rename database file system on source.</param>
        /// <param name="moveJobTarget">The new prepared job for rename or copy operation.</param>
        /// <exception cref="TransferDatabaseTaskAbortException">If user abort operation.</exception>
        private void TransferDatabaseByFileSystem(IDatabaseTransferInfo databaseInfo, IAgentJobInfo moveJobSource, IAgentJobInfo moveJobTarget)
        {
            // Missing details are loaded lazily and stored on databaseInfo. Values the caller
            // already supplied are kept and not queried again.
            if (databaseInfo.SourceDatabaseFilesInfo == null)
            {
                databaseInfo.SourceDatabaseFilesInfo = DatabaseInfoProvider.GetDatabaseInfoByName(databaseInfo.DatabaseName, this._info.SourceServer);
            }

            if (databaseInfo.TargetDatabaseInfo == null)
            {
                // Without a target layout, the source layout is cloned and each file is placed in
                // the target server's backup folder under its own file name. For example, a file
                // named Sales.mdf gets the location Path.Combine(backupFolder, "Sales.mdf").
                databaseInfo.TargetDatabaseInfo = databaseInfo.SourceDatabaseFilesInfo.Clone();

                string targetFolder = ServerFolderHelper.GetBackupFolder(_info.TargetServer);
                
                foreach (DatabaseFileInfo targetDatabaseFile in databaseInfo.TargetDatabaseInfo.Files)
                {
                    targetDatabaseFile.Location = Path.Combine(targetFolder, targetDatabaseFile.Name);
                }
            }

            if (!databaseInfo.TargetDatabaseExists.HasValue)
            {
                // Existence is checked under the AttachAs name, which is the database's name on
                // the target, not its source name.
                databaseInfo.TargetDatabaseExists = DatabaseInfoProvider.AlreadyExists(databaseInfo.AttachAs, _info.TargetServer);
            }

            if (databaseInfo.TargetDatabaseExists == true && databaseInfo.Override && databaseInfo.ExistingDatabaseInfo == null)
            {
                // The existing target database's layout is loaded only when it will be overridden.
                // Rollback paths need it to reattach that database if the transfer fails.
                databaseInfo.ExistingDatabaseInfo = DatabaseInfoProvider.GetDatabaseInfoByName(databaseInfo.AttachAs, _info.TargetServer);
            }

            foreach (DatabaseFileInfo targetDatabaseFile in databaseInfo.TargetDatabaseInfo.Files)
            {
                // CheckFileExist updates each file's Status in place, and the next test reads it.
                DatabaseInfoProvider.CheckFileExist(targetDatabaseFile, _info.TargetServer);

                // A clashing file prompts the user only when overriding is off. Any choice but
                // Cancel continues with the transfer.
                if (targetDatabaseFile.Status == FileStatus.Exists && !databaseInfo.Override)
                {
                    if (UserHandledTransferDatabase(string.Format(MsSqlSR.DatabaseTransferError_InvalidTargetDatabaseFile, targetDatabaseFile.Name)))
                    {
                        throw new TransferDatabaseTaskAbortException();
                    }
                }
            }

            // Detach source database.
            var outcomeDetach = DetachDatabase(databaseInfo.SourceDatabaseFilesInfo.Name, _info.SourceServer, string.Format(CultureInfo.CurrentCulture, MsSqlSR.DetachFrom, databaseInfo.SourceDatabaseFilesInfo.Name, _context.SourceServerString));

            // outcomeDetach converts to bool through ExecutionOutcome's implicit operator. On
            // false it carries the DbException message that is appended to the report.
            if (!outcomeDetach)
            {
                if (UserHandledTransferDatabase(new StringBuilder().AppendFormat(MsSqlSR.NotDetachFromSourceServer, databaseInfo.SourceDatabaseFilesInfo.Name, _context.SourceServerString).AppendLine().Append(outcomeDetach.ErrorMessage).ToString()))
                {
                    throw new TransferDatabaseTaskAbortException();
                }
                // Nothing has been detached yet, so there is nothing to reattach. The error is
                // counted and this database is abandoned.
                SetStatus(DatabaseTransferStatuses.ErrorOccurred);
                return;
            }

            // Copy database files to the shared folder.
            if (this._info.UseSharedFolder)
            {
                // The source job runs with no step name. Its State afterward decides whether the
                // copy to the shared folder worked.
                this.RunJob(moveJobSource);

                if (moveJobSource.State != AgentJobExecutionState.Succeeded)
                {
                    // The report lists only failed steps whose names start with the copy and
                    // shared-folder clear prefixes. The source database is then reattached so it
                    // is usable again before the user is asked.
                    StringBuilder errorReportBuilder = new StringBuilder().AppendFormat(MsSqlSR.JobOnNotCompletedSuccessfully, moveJobSource.ServerName);
                    AppendJobExecutionReport(moveJobSource, "COPY DB file", errorReportBuilder);
                    AppendJobExecutionReport(moveJobSource, "CLEAR Shared Folder", errorReportBuilder);

                    this.RestoreToSourceServer(databaseInfo.SourceDatabaseFilesInfo, _info.SourceServer, _context.SourceServerString, errorReportBuilder);

                    if (UserHandledTransferDatabase(errorReportBuilder.ToString()))
                    {
                        throw new TransferDatabaseTaskAbortException();
                    }
                    return;
                }
            }

            // Detach the existing database on the target server.
            if (databaseInfo.TargetDatabaseExists == true && databaseInfo.Override)
            {
                // The existing target database is detached under its own name so its files can be
                // replaced. Its layout was loaded earlier for exactly this case.
                outcomeDetach = DetachDatabase(databaseInfo.ExistingDatabaseInfo.Name, this._info.TargetServer, string.Format(CultureInfo.CurrentCulture, MsSqlSR.DetachFrom, databaseInfo.ExistingDatabaseInfo.Name, _context.TargetServerString));

                if (!outcomeDetach)
                {
                    // At this point the source is detached and may already sit in the shared
                    // folder. The source is therefore reattached and the folder cleared before the
                    // user is asked.
                    SetStatus(DatabaseTransferStatuses.ErrorOccurred);
                    StringBuilder errorReportBuilder = new StringBuilder().AppendFormat(MsSqlSR.NotDetachFromTargetServer, databaseInfo.ExistingDatabaseInfo.Name, _context.TargetServerString).AppendLine().Append(outcomeDetach.ErrorMessage);

                    this.RestoreToSourceServer(databaseInfo.SourceDatabaseFilesInfo, _info.SourceServer, _context.SourceServerString, errorReportBuilder);

                    if (_info.UseSharedFolder)
                    {
                        // With a step name, RunJob also appends every failed step whose name
                        // starts with "CLEAR Shared Folder" to the report.
                        this.RunJob(moveJobSource, "CLEAR Shared Folder 0", errorReportBuilder);
                    }

                    if (UserHandledTransferDatabase(errorReportBuilder.ToString()))
                    {
                        throw new TransferDatabaseTaskAbortException ();
                    }
                    return;
                }
            }

            // Move or copy database files and attach database on target server.
            this.RunJob(moveJobTarget);

            // Only a fully succeeded target job leads to the attach. Any other state falls through
            // to the file-transfer report at the end of the method.
            if (moveJobTarget.State == AgentJobExecutionState.Succeeded)
            {
                // The files are attached from the target layout under AttachAs, which may differ
                // from the source name.
                var outcomeAttach = AttachDatabase(databaseInfo.TargetDatabaseInfo, this._info.TargetServer, string.Format(CultureInfo.CurrentCulture, MsSqlSR.AttachTo, databaseInfo.AttachAs, _context.TargetServerString), databaseInfo.AttachAs);

                if (outcomeAttach)
                {
                    // Success is flagged as soon as the attach works. Later cleanup problems are
                    // reported but do not undo the flag.
                    this.SetStatus(DatabaseTransferStatuses.SuccessAtLeastOne);

                    StringBuilder outcomeErrorReport = new StringBuilder();

                    // For a move, the source job's delete step removes the source files. For a
                    // copy, the source database is reattached instead, so it stays on the source
                    // server.
                    if (databaseInfo.Operation == DatabaseTransferOperation.Move)
                    {
                        this.RunJob(moveJobSource, "DELETE DB file 0", outcomeErrorReport);
                    }
                    else
                    {
                        this.RestoreToSourceServer(databaseInfo.SourceDatabaseFilesInfo, _info.SourceServer, _context.SourceServerString, outcomeErrorReport);
                    }


                    if (databaseInfo.TargetDatabaseExists == true && databaseInfo.Override)
                    {
                        // When an existing database was overridden, the target job's
                        // redefined-file delete step removes its old files.
                        this.RunJob(moveJobTarget, "DELETE Redefined DB file 0", outcomeErrorReport);
                    }

                    // The user is asked only when some cleanup step or reattach added text to the
                    // report. Otherwise the database finishes quietly.
                    if (outcomeErrorReport.Length > 0 && UserHandledTransferDatabase(outcomeErrorReport.ToString()))
                    {
                        throw new TransferDatabaseTaskAbortException ();
                    }

                    return;
                }

                // The attach failed: the source database is reattached, the overridden target
                // database is reattached from its saved layout, and the copied files are deleted
                // when the target job's defined steps contain that delete step.
                this.SetStatus(DatabaseTransferStatuses.ErrorOccurred);

                StringBuilder errorReportBuilder = new StringBuilder().AppendFormat(MsSqlSR.ErrorOccurredWhileAttachingDatabaseOnTargetServer, databaseInfo.AttachAs, _context.TargetServerString).AppendLine().Append(outcomeAttach.ErrorMessage);
                this.RestoreToSourceServer(databaseInfo.SourceDatabaseFilesInfo, _info.SourceServer, _context.SourceServerString, errorReportBuilder);

                if (databaseInfo.TargetDatabaseExists == true && databaseInfo.Override)
                {
                    this.RestoreToSourceServer(databaseInfo.ExistingDatabaseInfo, _info.TargetServer, _context.TargetServerString, errorReportBuilder);
                }

                string operationDescription = "DELETE DB file 0";

                if (moveJobTarget.DefinedSteps.Contains(operationDescription))
                {
                    this.RunJob(moveJobTarget, operationDescription, errorReportBuilder);
                }

                // The handler's choice only decides abort or not. On continue, the loop moves to
                // the next database.
                if (UserHandledTransferDatabase(errorReportBuilder.ToString()))
                {
                    throw new TransferDatabaseTaskAbortException ();
                }

                return;
            }
            // Reached when the target job did not succeed. The report gathers failed rename steps
            // for overridden files and the failed copy or move steps; which prefix applies depends
            // on whether a shared folder is used.
            StringBuilder errorReport = new StringBuilder().AppendFormat(MsSqlSR.ErrorOccurredWhileCopyingOrMovingDatabaseFilesToTargetServer, _context.TargetServerString);
            this.AppendJobExecutionReport(moveJobTarget, "RENAME Redefined DB file", errorReport);
            this.AppendJobExecutionReport(moveJobTarget, _info.UseSharedFolder ? "MOVE DB file" : "COPY DB file", errorReport);

            // Both databases detached earlier are reattached, and the shared folder is cleared,
            // before the user decides whether to abort.
            this.RestoreToSourceServer (databaseInfo.SourceDatabaseFilesInfo, this._info.SourceServer, _context.SourceServerString, errorReport);

            if (databaseInfo.TargetDatabaseExists == true && databaseInfo.Override)
            {
                this.RestoreToSourceServer (databaseInfo.ExistingDatabaseInfo, this._info.TargetServer, _context.TargetServerString, errorReport);
            }

            if (_info.UseSharedFolder)
            {
                this.RunJob(moveJobSource, "CLEAR Shared Folder 0", errorReport);
            }

            if (UserHandledTransferDatabase(errorReport.ToString()))
            {
                throw new TransferDatabaseTaskAbortException ();
            }
        }

        /// <summary>
        /// Executes login transfer.
        /// </summary>
        /// <exception cref="DbException">If error occur during operation.</exception>
        private void CopyLogins()
        {
            // The login step uses its own operation name rather than a database's. It counts as
            // one whole operation in finally, whatever the outcome.
            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(MsSqlSR.CopyingLogins);
            operationChanged.SetPercentage(_context.Percentage);
            operationChanged.ChangeCurrentProcessName(String.Format(CultureInfo.CurrentUICulture, MsSqlSR.CopyingLoginsFromTo, (_info.CopyLoginsMode == CopyLoginsMode.CopyAllLogins) ? MsSqlSR.All : MsSqlSR.Selected, _context.SourceServerString, _context.TargetServerString));

            operationChanged.Status = "Succeeded";
            this.RaiseOperationChanged(operationChanged);
            
            try
            {
                // The script built from the task info runs only on the target server.
                this.ExecuteOnServer(StandardLoginResolver.GetScript(this._info), this._info.TargetServer);
            }
            catch (DbException ex)
            {
                operationChanged.Status = "Failed";
                operationChanged.SetMessage("An error occurred while copying logins.");
                operationChanged.SetError(ex);

                // The handler's choice is not consulted here. The exception is rethrown, and
                // Process's DbException catch counts it as an error.
                RaiseErrorOccurred(new StringBuilder(MsSqlSR.ErrorOccurredWhileCopyingLogins).AppendLine().Append(ex.Message).ToString());

                throw;
            }
            finally
            {                
                operationChanged.SetPercentage(_context.CompleteOperation());
                LogCompleteCurrentOperation(operationChanged);
            }
        }

        /// <summary>
        /// Creates and gets operating system proxy.
        /// </summary>
        /// <param name="transferProxy">The exists transfer proxy information.</param>
        /// <param name="proxyAccount">The user account information.</param>
        /// <param name="connectionSupport">an object that provides a connection to the server.</param>
        /// <param name="connectionString">The server name.</param>
        /// <returns>The operating system proxy.</returns>
        /// <exception cref="DbException">If throw excpetion.</exception>
        private TransferProxyInfo CreateProxyByUserAccount(TransferProxyInfo transferProxy, ExecutionByUserAccount proxyAccount, IDataConnectionSupport connectionSupport, string connectionString)
        {
            // A fresh proxy description is used when none is set. Process stores the returned
            // object back in the task info.
            if (transferProxy == null)
            {
                transferProxy =  new TransferProxyInfo();
            }

            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(MsSqlSR.PreparingTransferOperation);
            operationChanged.SetPercentage(_context.Percentage);
            operationChanged.ChangeCurrentProcessName(string.Format(CultureInfo.CurrentUICulture, MsSqlSR.CreateOperatingSystemProxy, connectionString));

            operationChanged.Status = "Succeeded";
            this.RaiseOperationChanged(operationChanged);
            
            try
            {
                // The account is created on the server given by connectionSupport. Process later
                // removes it only if Created() reports true.
                transferProxy.CreateAndRegisterAccount(proxyAccount, connectionSupport);
            }
            catch (DbException ex)
            {
                operationChanged.Status = "Failed";
                operationChanged.SetMessage("An error occurred while creating operating system proxy.");
                operationChanged.SetError(ex);

                // The user's choice is ignored. The rethrown DbException stops Process before any
                // database is handled.
                RaiseErrorOccurred(new StringBuilder(MsSqlSR.ErrorOccurredWhileCreatingOperatingSystemProxy).AppendLine().Append(ex.Message).ToString());

                throw;
            }
            finally
            {
                // Proxy creation counts as one operation of the total, whether it worked or not.
                operationChanged.SetPercentage(_context.CompleteOperation());
                LogCompleteCurrentOperation(operationChanged);
            }

            return transferProxy;
        }

        /// <summary>
        /// Remove exists operating system proxy.
        /// </summary>
        /// <param name="transferProxy">The created transfer proxy information.</param>
        /// <param name="connectionSupport">an object that provodes a connection to the server.</param>
        /// <param name="connectionString">The server name.</param>
        private void RemoveProxyAccount(TransferProxyInfo transferProxy, IDataConnectionSupport connectionSupport, string connectionString)
        {
            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(MsSqlSR.CompletionTransferOperation);
            operationChanged.SetPercentage(_context.Percentage);
            operationChanged.ChangeCurrentProcessName(string.Format(CultureInfo.CurrentUICulture, MsSqlSR.RemoveOperatingSystemProxy, connectionString));

            operationChanged.Status = "Succeeded";
            this.RaiseOperationChanged(operationChanged);

            try
            {
                // Unlike creation, a removal failure is swallowed after it is counted and
                // reported, so the rest of the cleanup in Process continues.
                transferProxy.UnregisterAndDeleteAccount(connectionSupport);
            }
            catch (DbException ex)
            {
                SetStatus(DatabaseTransferStatuses.ErrorOccurred);
                operationChanged.Status = "Failed";
                operationChanged.SetMessage("An error occurred while deleting operating system proxy.");
                operationChanged.SetError(ex);

                RaiseErrorOccurred(new StringBuilder(MsSqlSR.ErrorOccurredWhileDeletingOperatingSystemProxy).AppendLine().Append(ex.Message).ToString());
            }
            finally
            {
                operationChanged.SetPercentage(_context.CompleteOperation());
                LogCompleteCurrentOperation(operationChanged);
            }
        }

        /// <summary>
        /// To detach database.
        /// </summary>
        /// <param name="databaseName">The database name for detach.</param>
        /// <param name="connectionSupport">an object that provodes a connection to the server.</param>
        /// <param name="operationDescription">The operation description.</param>
        /// <returns>The <see cref="ExecutionOutcome"/> outcome.</returns>
        private ExecutionOutcome DetachDatabase(string databaseName, IDataConnectionSupport connectionSupport, string operationDescription)
        {
            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(this._context.OperationName);
            operationChanged.SetPercentage(_context.Percentage);
            operationChanged.SetDatabasePercentage(_context.DatabasePercentage);
            operationChanged.ChangeCurrentProcessName(operationDescription);
            operationChanged.Status = "Succeeded";

            this.RaiseOperationChanged(operationChanged);
            
            try
            {
                // The detach script is built with DropConnections set and generated for the
                // server's own ServerInformation, then run on that same server.
                var detachDatabase = new DetachDatabase(new DetachDatabaseInfo () {Name = databaseName, DropConnections = true});
                ExecuteOnServer(detachDatabase.Generate(connectionSupport.ServerInformation), connectionSupport);

                // true becomes a successful ExecutionOutcome through the implicit conversion.
                return true;
            }
            catch (DbException ex)
            {
                operationChanged.Status = "Failed";
                operationChanged.SetMessage(ex.Message);
                operationChanged.SetError(ex);

                // Only a DbException becomes a failed outcome. Other exceptions propagate after
                // finally has logged the operation.
                return new ExecutionOutcome(ex.Message);
            }
            finally
            {
                this.LogCompleteCurrentOperation(operationChanged);
            }
        }

        /// <summary>
        /// Reattaches a database to its server, when error occur.
        /// </summary>
        /// <param name="filesInfo">The attach database files information.</param>
        /// <param name="connectionSupport">an object that provides a connection to the server.</param>
        /// <param name="connectionString">The server name.</param>
        /// <param name="errorReport">The error report builder.</param>
        private void RestoreToSourceServer(DatabaseFilesInfo filesInfo, IDataConnectionSupport connectionSupport, string connectionString, StringBuilder errorReport)
        {
            // Reattaches to whichever server is passed; for an overridden database that is the
            // target server. No AttachAs is given, so the attach uses the layout alone.
            var attachOutcome = AttachDatabase(filesInfo, connectionSupport, string.Format(CultureInfo.CurrentCulture, MsSqlSR.ReattachToServer, filesInfo.Name, connectionString));

            if (!attachOutcome)
            {
                // A warning is appended only on failure, separated by a line break from earlier
                // report text. A successful reattach adds nothing.
                if(errorReport.Length > 0)
                {
                    errorReport.AppendLine();
                }

                errorReport.AppendFormat(MsSqlSR.WarningNotReattachedTo, filesInfo.Name, connectionString).AppendLine().Append(attachOutcome.ErrorMessage);
            }
        }

        /// <summary>
        /// To attach database.
        /// </summary>
        /// <param name="filesInfo">The attach database files information.</param>
        /// <param name="connectionSupport">an object that provodes a connection to the server.</param>
        /// <param name="operationDescription">The operation description.</param>
        /// <param name="attachAs">Database is attached under this name.</param>
        /// <returns>The <see cref="ExecutionOutcome"/> outcome.</returns>
        private ExecutionOutcome AttachDatabase(DatabaseFilesInfo filesInfo, IDataConnectionSupport connectionSupport, string operationDescription, string attachAs = null)
        {
            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(this._context.OperationName);
            operationChanged.SetPercentage(this._context.Percentage);
            operationChanged.SetDatabasePercentage(this._context.DatabasePercentage);
            operationChanged.ChangeCurrentProcessName(operationDescription);
            operationChanged.Status = "Succeeded";

            this.RaiseOperationChanged(operationChanged);

            try
            {
                // attachAs is null for rollback reattaches and holds the requested target name for
                // the main attach.
                AttachDatabase attachScript = new AttachDatabase(filesInfo, attachAs);
                ExecuteOnServer(attachScript.Generate(connectionSupport.ServerInformation), connectionSupport);
                return true;
            }
            catch (DbException ex)
            {
                operationChanged.Status = "Failed";
                operationChanged.SetMessage(ex.Message);
                operationChanged.SetError(ex);

                return new ExecutionOutcome(ex.Message);
            }
            finally
            {
                this.LogCompleteCurrentOperation(operationChanged);
            }
        }

        /// <summary>
        /// Opens the server, runs scriptText on a connection locked for this call, and unlocks it
        /// even when execution throws. DbExceptions from the script reach the callers, which turn
        /// them into outcomes or rethrow them.
        /// </summary>
        private void ExecuteOnServer(string scriptText, IDataConnectionSupport server)
        {
            server.Open();

            IDbConnectionExtension lockedConnection = null;

            try
            {
                lockedConnection = server.LockIDbConnection(null);

                // The script is created with empty text, then given the real text and the locked
                // connection, so it runs on that connection.
                IDbScript tsqlScript = server.CreateScript(string.Empty);

                tsqlScript.ScriptText = scriptText;
                tsqlScript.Connection = lockedConnection;
                tsqlScript.Execute();
            }
            finally
            {
                // Unlocking is skipped when locking itself failed, because no connection was
                // obtained.
                if (lockedConnection != null)
                {
                    server.UnlockIDbConnection(lockedConnection, true, false);
                }
            }
        }
        
        /// <summary>
        /// To deletes a job. Raise OperationChanged event, when success, skip or problem.
        /// </summary>
        /// <param name="job">The job for delete.</param>
        /// <param name="operationDescription">The operation description.</param>
        private void TryDeleteAgentJob(IAgentJobInfo job, string operationDescription)
        {
            // A job whose creation failed does not exist, so nothing is reported, counted or
            // logged for it.
            if (!job.Exists())
            {
                return;
            }

            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(_context.OperationName);
            operationChanged.SetPercentage(_context.Percentage);
            operationChanged.SetDatabasePercentage(_context.DatabasePercentage);
            operationChanged.ChangeCurrentProcessName(operationDescription);

            operationChanged.Status = "Succeeded";
            this.RaiseOperationChanged(operationChanged);
            
            // Detaches the progress handler that the one-argument RunJob attached, so no more step
            // events arrive from a job being deleted.
            job.StopExecution -= this.ExecutionStopping;
            
            try
            {
                job.Delete();
            }
            catch (DbException ex)
            {
                this.SetStatus(DatabaseTransferStatuses.ErrorOccurred);
                operationChanged.Status = "Failed";
                operationChanged.SetMessage(string.Format(CultureInfo.CurrentUICulture, "An error occurred while deleting the job '{0}'.", job.Name));
                operationChanged.SetError(ex);
                // The handler's choice is ignored, so a failed job deletion never aborts the task.
                this.RaiseErrorOccurred(new StringBuilder(MsSqlSR.ErrorOccurredWhileDeletingJob).Append(' ').Append('\'').Append(job.Name).Append('\'').AppendLine().Append(ex.Message).ToString());
            }
            finally
            {
                LogCompleteCurrentOperation(operationChanged);
            }
        }

        /// <summary>
        /// Turns job notifications into progress. Start states describe the job as a whole, a
        /// finish without step info reports the job's end, and a step result is logged and counts
        /// as one database step.
        /// </summary>
        private void ExecutionStopping(object sender, ExecutionStopEventArgs args)
        {
            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(this._context.OperationName);
            operationChanged.SetPercentage(this._context.Percentage);
            operationChanged.SetDatabasePercentage(this._context.DatabasePercentage);

            IAgentJobInfo job;
            IAgentStepInfo stepInfo;

            if (args.State == AgentJobExecutionState.Started || args.State == AgentJobExecutionState.StartFailed)
            {
                job = (IAgentJobInfo)sender;

                stepInfo = args.ExecutedStepInfo;
                
                operationChanged.ChangeCurrentProcessName(stepInfo == null ? string.Format(CultureInfo.CurrentUICulture, MsSqlSR.JobRunning, job.ServerName) :  stepInfo.ReportingMessage);
                // Started maps to "Succeeded" and StartFailed to "Failed", the strings that
                // WriteLog compares against.
                operationChanged.Status = AgentJobExecutionState.Started != args.State ?  AgentJobExecutionState.Failed.ToString() : AgentJobExecutionState.Succeeded.ToString();
                operationChanged.SetMessage(job.LastExecutionReport);
                operationChanged.SetError(args.Error);

                // A successful start only updates listeners. A failed start is logged and counts
                // as a completed step.
                if (args.State == AgentJobExecutionState.Started)
                {
                    this.RaiseOperationChanged(operationChanged);
                    return;
                }

                LogCompleteCurrentOperation(operationChanged);
                return;

            }

            // A finish without step information reports the job's overall state, without logging
            // or advancing steps.
            if (args.ExecutedStepInfo == null)
            {
                job = (IAgentJobInfo)sender;
                operationChanged.ChangeCurrentProcessName(string.Format(CultureInfo.CurrentUICulture, MsSqlSR.JobFinished, job.ServerName));
                operationChanged.Status = args.State.ToString();
                operationChanged.SetMessage(job.LastExecutionReport);
                operationChanged.SetError(args.Error);

                this.RaiseOperationChanged(operationChanged);
                
                return;
            }

            stepInfo = args.ExecutedStepInfo;
            
            operationChanged.ChangeCurrentProcessName(stepInfo.ReportingMessage);
            operationChanged.Status = stepInfo.Status.ToString();
            operationChanged.SetMessage(stepInfo.Message);
            // The step's own SQL exception is preferred over the event's error, so the log shows
            // the server's message.
            operationChanged.SetError(stepInfo.LastSqlException ?? args.Error);

            LogCompleteCurrentOperation(operationChanged);
        }

        /// <summary>
        /// Log the complete operation.
        /// </summary>
        /// <param name="operationChanged">The e object for percent score, status and message.</param>
        private void LogCompleteCurrentOperation(TransferDatabaseOperationEventArgs operationChanged)
        {
            // The log is written before progress changes. Then one database step is completed, the
            // total is recomputed, and the same args are raised again with the new numbers.
            if (this._logFile != null)
            {
                WriteLog(operationChanged);
            }

            operationChanged.SetDatabasePercentage(_context.CompleteDatabaseStep());
            operationChanged.SetPercentage(_context.Percentage);
            this.RaiseOperationChanged(operationChanged);
        }

        /// <summary>
        /// Returns Ignore when nobody listens. With several handlers they share one args object, so
        /// the Action left by the last handler wins.
        /// </summary>
        private ErrorAction RaiseErrorOccurred(string message)
        {
            if (this.ErrorOccurred == null)
            {
                return ErrorAction.Ignore;
            }
            
            UserActionEventArgs e = new UserActionEventArgs(message);

            ErrorOccurred(this, e);

            return e.Action;
        }

        /// <summary>
        /// To run job.
        /// </summary>
        /// <param name="job">The job to run.</param>
        private void RunJob(IAgentJobInfo job)
        {
            // The starting event is raised without a status. The handler is attached before Run so
            // that step results arrive through ExecutionStopping.
            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(_context.OperationName);
            operationChanged.SetPercentage(_context.Percentage);
            operationChanged.SetDatabasePercentage(_context.DatabasePercentage);
            operationChanged.ChangeCurrentProcessName(string.Format(CultureInfo.CurrentUICulture, MsSqlSR.JobStarting, job.ServerName));

            this.RaiseOperationChanged(operationChanged);

            job.StopExecution += this.ExecutionStopping;

            // Runs with no step name. Callers read job.State afterward to decide success.
            job.Run(null);
        }

        /// <summary>
        /// To run step job.
        /// </summary>
        /// <param name="job">The job to run.</param>
        /// <param name="operationName">The operation name to find step.</param>
        /// <param name="errorReportBuilder">The message execution.</param>
        private void RunJob (IAgentJobInfo job, string operationName, StringBuilder errorReportBuilder)
        {
            TransferDatabaseOperationEventArgs operationChanged = new TransferDatabaseOperationEventArgs(_context.OperationName);
            operationChanged.SetPercentage(_context.Percentage);
            operationChanged.SetDatabasePercentage(_context.DatabasePercentage);
            operationChanged.ChangeCurrentProcessName(string.Format(CultureInfo.CurrentUICulture, MsSqlSR.JobStarting, job.ServerName));
            
            this.RaiseOperationChanged(operationChanged);

            // This overload does not attach ExecutionStopping. Instead, the failed steps are read
            // back into the report after the run.
            job.Run (operationName);

            string operationNameFormat = null;

            // The prefix is the name cut after its last letter, e.g. "DELETE DB file 0" gives
            // "DELETE DB file", so the report matches every numbered variant of the step. The name
            // must contain a letter; otherwise the prefix stays null and StartsWith throws.
            for (int i = operationName.Length - 1; i >= 0; i--)
            {
                if (Char.IsLetter(operationName[i]))
                {
                    operationNameFormat = operationName.Substring (0, i + 1);
                    break;
                }
            }

            this.AppendJobExecutionReport(job, operationNameFormat, errorReportBuilder);
        }

        /// <summary>
        /// To append job execution report for failed steps whose names start with the specified prefix.
        /// </summary>
        /// <param name="job">The executed job.</param>
        /// <param name="operationNameFormat">The step name prefix.</param>
        /// <param name="errorReportBuilder">The error report.</param>
        private void AppendJobExecutionReport(IAgentJobInfo job, string operationNameFormat, StringBuilder errorReportBuilder)
        {
            // Steps are matched by ordinal name prefix. Steps that never ran (Unknown) or that
            // succeeded are skipped below.
            var stepList = job.DefinedSteps.Where(step => step.Name.StartsWith(operationNameFormat, StringComparison.Ordinal));

            foreach (var step in stepList)
            {
                if (step.Status != AgentStepExecutionStatus.Unknown && step.Status != AgentStepExecutionStatus.Succeeded)
                {
                    // Every failed step counts one error, so ErrorCount can grow by several for a
                    // single database.
                    this.SetStatus(DatabaseTransferStatuses.ErrorOccurred);
                    
                    if (errorReportBuilder.Length > 0)
                    {
                        errorReportBuilder.AppendLine();
                    }
                    // Each entry is the step's reporting message plus a failed marker, followed on
                    // the next line by the step's message when it has one.
                    errorReportBuilder.Append(step.ReportingMessage).Append(' ').Append(MsSqlSR.FailedDot);
                    if (!string.IsNullOrEmpty(step.Message))
                    {
                        errorReportBuilder.AppendLine().Append(step.Message);
                    }
                }
            }
        }

        /// <summary>
        /// To write text to log file.
        /// </summary>
        /// <param name="text">The text for write.</param>
        private void WriteLog(string text)
        {
            // Write failures are swallowed so that logging never interrupts the transfer.
            try
            {
                _logFile.Write(text);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Written once, right after the log opens and before proxies are created, so each side
        /// shows Default unless a proxy already existed. It writes 30 dashes, " Transfer settings
        /// ", 30 dashes, then the shared folder or 'N/A', one proxy or account line per server, the
        /// login mode when logins are copied, and a closing line of 79 dashes.
        /// </summary>
        private void WriteLogHeader()
        {
            StringBuilder logHeader = new StringBuilder();
            
            logHeader.AppendLine().Append('-', 30).Append(" Transfer settings ").Append('-', 30)
                .AppendLine();

            logHeader.Append("Shared folder: ")
                .Append(_info.UseSharedFolder ? _info.SharedFolder : "'N/A'");
            
            if (_info.SourceProxyAccount == null)
            {
                logHeader.AppendLine().Append("Operating System Proxy on ").Append(this._context.SourceServerString).Append(' ').
                    Append(':').Append(' ');
                if (_info.SourceProxy != null && _info.SourceProxy.Exists())
                {
                    logHeader.Append(_info.SourceProxy.Name);
                }
                else
                {
                    logHeader.Append("Default");
                }
            }
            else
            {
                logHeader.AppendLine().Append("Widnows user name for source job: ").Append(_info.SourceProxyAccount.UserName);
            }
            
            if (_info.TargetProxyAccount == null)
            {
                logHeader.AppendLine().Append("Operating System Proxy on ").Append(this._context.TargetServerString).Append(' ').
                    Append(':').Append(' ');
                if (_info.TargetProxy != null && _info.TargetProxy.Exists())
                {
                    logHeader.Append(_info.TargetProxy.Name);
                }
                else
                {
                    logHeader.Append("Default");
                }
            }
            else
            {
                logHeader.AppendLine().Append("Widnows user name for target job: ").
                    Append(_info.TargetProxyAccount.UserName);
            }
            
            if (_info.CopyLoginsMode == CopyLoginsMode.CopyAllLogins || _info.CopyLoginsMode == CopyLoginsMode.CopySelectedLogins)
            {
                logHeader.AppendLine().Append("Copy logins: ").Append(_info.CopyLoginsMode == CopyLoginsMode.CopyAllLogins ? "All" : "Selected");
            }

            logHeader.AppendLine().Append('-', 79).AppendLine();

            this.WriteLog(logHeader.ToString());
        }
        
        /// <summary>
        /// Writes a per-database block such as "-- Move [Sales] database on SRC to DST as
        /// [Sales2]". An already-exists line appears only when TargetDatabaseExists is true,
        /// followed by the override setting.
        /// </summary>
        private void WriteLog(IDatabaseTransferInfo operationInfo)
        {
            StringBuilder databaseStatement = new StringBuilder().AppendLine().AppendLine()
                .Append('-', 2).Append(' ').Append(operationInfo.Operation.ToString()).Append(' ')
                .Append('[').Append(operationInfo.DatabaseName).Append(']').Append(" database on ")
                .Append(this._context.SourceServerString).Append(" to ").Append(this._context.TargetServerString).Append(" as [").Append(operationInfo.AttachAs).Append(']');
            
            if (operationInfo.TargetDatabaseExists == true)
            {
                databaseStatement.AppendLine().Append('-', 2).Append(' ').Append('[').Append(operationInfo.AttachAs).Append(']').
                    Append(" database already exist on target server");
            }

            databaseStatement.AppendLine().Append("-- Override option is '").Append(operationInfo.Override ? "enabled" : "disabled").Append('\'').AppendLine().AppendLine();
            
            this.WriteLog(databaseStatement.ToString());
        }

        /// <summary>
        /// Writes one entry per finished operation: a bracketed upper-case status prefix such as
        /// "[FAILED] " only when Status is not exactly "Succeeded", then OperationName, the
        /// optional message, and the error's message followed by each inner exception's message in
        /// arrow-marked blocks.
        /// </summary>
        private void WriteLog(TransferDatabaseOperationEventArgs e)
        {
            StringBuilder text = new StringBuilder().AppendLine();
            
            if (!string.Equals(e.Status, "Succeeded", StringComparison.Ordinal))
            {
                text.Append("[").Append(e.Status.ToUpper(CultureInfo.InvariantCulture)).Append(']').Append(' ');
            }

            text.Append(e.OperationName);
            
            if (!string.IsNullOrEmpty(e.Message))
            {
                text.AppendLine().Append("Message = ").Append(e.Message);
            }
            
            if (e.Error != null)
            {
                Exception ex = e.Error;

                text.AppendLine().Append(ex.Message);

                ex = ex.InnerException;

                while (ex != null)
                {
                    text.AppendLine().Append("---> ").AppendLine(ex.Message).Append("--- End of inner exception message ---");
                    ex = ex.InnerException;
                }
            }

            text.AppendLine();

            this.WriteLog(text.ToString());
        }

        /// <summary>
        /// Handlers run synchronously, so an exception from a listener propagates into the step
        /// that raised the event.
        /// </summary>
        private void RaiseOperationChanged(TransferDatabaseOperationEventArgs args)
        {
            if (this.OperationChanged != null)
            {
                this.OperationChanged(this, args);
            }
        }
        
        /// <summary>
        /// Each call counts and ORs in one flag set. Example: a first success gives SuccessCount 1
        /// and Status SuccessAtLeastOne; a later error adds ErrorOccurred, so both flags stay set
        /// and ErrorCount becomes 1. Flags are cleared only by the next Process.
        /// </summary>
        private void SetStatus(DatabaseTransferStatuses value)
        {            
            if ((value & DatabaseTransferStatuses.ErrorOccurred) == DatabaseTransferStatuses.ErrorOccurred)
            {
                this.ErrorCount ++;
            }

            if ((value & DatabaseTransferStatuses.SuccessAtLeastOne) == DatabaseTransferStatuses.SuccessAtLeastOne)
            {
                this.SuccessCount ++;
            }

            this.Status |= value;
        }

        /// <summary>
        /// The object that holds the transfer process context: server names, current operation and progress.
        /// </summary>
        private class DatabaseTransferContext
        {
            /// <summary>
            /// Whole operations finished over the task; together with the per-operation share it
            /// gives the total percentage.
            /// </summary>
            private int _completedOperationCount;
            /// <summary>
            /// Steps finished for the current database; SetDatabase resets it.
            /// </summary>
            private int _completedDatabaseStepCount;
            /// <summary>
            /// Share of 100 for each operation, derived from the task's OperationCount.
            /// </summary>
            private double _operationPercentageStep;
            /// <summary>
            /// Share of 100 for each step of the current database; zero while no database is set.
            /// </summary>
            private double _databasePercentageStep;
            private bool _useSharedFolder;
            private int _percentage;
            private string _operationName;
            private int _databasePercentage;
            private string _sourceServerString;
            private string _targetServerString;

            public DatabaseTransferContext(IDatabaseTransferTaskInfo info)
            {
                // The server names shown in messages and the log are the Data Source parts of the
                // two connection strings.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(info.SourceServer.ConnectionString);
                SourceServerString = builder.DataSource;
                builder = new SqlConnectionStringBuilder(info.TargetServer.ConnectionString);
                _completedOperationCount = 0;
                TargetServerString = builder.DataSource;
                // OperationCount must be positive for the later int conversions. For example, 4
                // operations give 25 percent per operation.
                _operationPercentageStep = 100d / info.OperationCount;
                _useSharedFolder = info.UseSharedFolder;
            }

            /// <summary>
            /// Gets the total progress percentage.
            /// </summary>
            public int Percentage
            {
                get { return _percentage; }
                private set { _percentage = value; }
            }

            /// <summary>
            /// Gets the name of the current database operation.
            /// </summary>
            public string OperationName
            {
                get { return _operationName; }
                private set { _operationName = value; }
            }

            /// <summary>
            /// Gets the progress percentage of the current database.
            /// </summary>
            public int DatabasePercentage
            {
                get { return _databasePercentage; }
                private set { _databasePercentage = value; }
            }

            /// <summary>
            /// Gets the source server name.
            /// </summary>
            public string SourceServerString
            {
                get { return _sourceServerString; }
                private set { _sourceServerString = value; }
            }

            /// <summary>
            /// Gets the target server name.
            /// </summary>
            public string TargetServerString
            {
                get { return _targetServerString; }
                private set { _targetServerString = value; }
            }

            /// <summary>
            /// Sets the database that is currently transferred.
            /// </summary>
            /// <param name="databaseInfo">The database information or null to reset.</param>
            public void SetDatabase(IDatabaseTransferInfo databaseInfo)
            {
                if (databaseInfo == null)
                {
                    _databasePercentageStep = 0d;
                    _completedDatabaseStepCount = 0;
                    OperationName = null;
                    return;
                }

                // The step share depends on how many operations this database needs in the current
                // shared-folder mode. For example, 5 operations give 20 percent per step.
                _databasePercentageStep = 100d / databaseInfo.GetOperationCount(_useSharedFolder);
                _completedDatabaseStepCount = 0;
                // Picks the move or copy message format and fills in the database name, both
                // server names and AttachAs.
                OperationName = string.Format(databaseInfo.Operation == DatabaseTransferOperation.Move ? MsSqlSR.MoveDatabaseOnToAs : MsSqlSR.CopyDatabaseOnToAs, databaseInfo.DatabaseName, SourceServerString, TargetServerString, databaseInfo.AttachAs);
            }

            /// <summary>
            /// Marks one operation as completed.
            /// </summary>
            /// <returns>The total progress percentage.</returns>
            public int CompleteOperation()
            {
                _completedOperationCount++;
                // Convert.ToInt32 rounds to the nearest integer, with halves to even. With 3
                // operations, one done gives 33 and two done give 67.
                Percentage = Convert.ToInt32(_completedOperationCount * _operationPercentageStep);
                return Percentage;
            }

            /// <summary>
            /// Marks one step of the current database as completed.
            /// </summary>
            /// <returns>The progress percentage of the current database.</returns>
            public int CompleteDatabaseStep()
            {
                _completedDatabaseStepCount++;
                DatabasePercentage = Convert.ToInt32(_completedDatabaseStepCount * _databasePercentageStep);
                // Total equals whole operations done plus this database's fraction of one
                // operation. Example: with 4 operations (25 each) and 1 done, a database with 5
                // steps at step 2 gives DatabasePercentage 40 and a total of 25 + 10 = 35.
                Percentage = Convert.ToInt32(_completedOperationCount * _operationPercentageStep) + Convert.ToInt32(_operationPercentageStep * DatabasePercentage / 100d);
                return DatabasePercentage;
            }
        }

        /// <summary>
        /// The outcome of a script execution.
        /// </summary>
        private class ExecutionOutcome
        {
            private bool _succeeded;
            private string _errorMessage;

            public ExecutionOutcome(bool succeeded)
            {
                Succeeded = succeeded;
            }

            public ExecutionOutcome(string errorMessage)
            {
                // A failure must carry a non-empty message, because callers append it to the error
                // report.
                Guard.ArgumentNotNullOrEmpty(errorMessage, "errorMessage");
                Succeeded = false;
                ErrorMessage = errorMessage;
            }

            public bool Succeeded
            {
                get { return _succeeded; }
                private set { _succeeded = value; }
            }

            public string ErrorMessage
            {
                get { return _errorMessage; }
                private set { _errorMessage = value; }
            }

            /// <summary>
            /// Lets the detach and attach methods return true directly as a successful outcome.
            /// </summary>
            public static implicit operator ExecutionOutcome(bool succeeded)
            {
                return new ExecutionOutcome(succeeded);
            }

            /// <summary>
            /// Lets callers test an outcome directly in conditions. A null outcome throws instead
            /// of counting as false.
            /// </summary>
            public static implicit operator bool(ExecutionOutcome outcome)
            {
                if (outcome == null)
                {
                    throw new ArgumentNullException();
                }

                return outcome.Succeeded;
            }
        }
    }
}
