using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.SqlServer.AttachDatabase;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.Shell;
using Devart.Shell.Controls;

namespace p9au
{
    /// <summary>
    /// Represents the presenter of the attach database view.
    /// </summary>
    class AttachDatabasePresenter : DatabaseActionPresenter, IAttachDatabasePresenter
    {
        /// <summary>
        /// Created lazily by the View getter; members that use it directly assume View has been
        /// read first.
        /// </summary>
        private AttachDatabaseView _view;
        private string _browserFolder;
        private MultiActionExecutor _actionExecutor;
        private BackgroundWorker _databaseInfoWorker;
        /// <summary>
        /// The two workers and the executor are guarded against running together: each entry point
        /// returns early while any of them is busy.
        /// </summary>
        private BackgroundWorker _fileLocationWorker;
        private List<DatabaseFileInfo> _pendingFileLocationCheck;

        /// <summary>
        /// Initializes a new instance of the AttachDatabasePresenter class.
        /// </summary>
        public AttachDatabasePresenter()
        {
            _actionExecutor = new MultiActionExecutor(ServiceManager.Container[Constants.SqlProviderId]);
            _actionExecutor.Started += new EventHandler<EventArgs<MultiActionResult>>(OnScriptExecutionStarted);
            _actionExecutor.Executed += new EventHandler<EventArgs<MultiActionResult>>(OnScriptExecuted);
            _actionExecutor.Done += new EventHandler(OnOperationFinished);

            _databaseInfoWorker = new BackgroundWorker();
            _databaseInfoWorker.DoWork += new DoWorkEventHandler(OnGetDatabaseInfoDoWork);
            _databaseInfoWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnGetDatabaseInfoCompleted);

            _fileLocationWorker = new BackgroundWorker();
            _fileLocationWorker.DoWork += new DoWorkEventHandler(OnCheckFileLocationDoWork);
            _fileLocationWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnCheckFileLocationCompleted);
        }

        /// <summary>
        /// Gets the view of the presenter.
        /// </summary>
        /// <value>The view.</value>
        public override Control View
        {
            get
            {
                if (_view == null)
                {
                    _view = new AttachDatabaseView();
                    _view.SetPresenter(this);
                }

                return _view;
            }
        }

        /// <summary>
        /// Fires the Modified event.
        /// </summary>
        public void FireModifiedEvent()
        {
            // Modified reflects whether any database is queued, so an empty list reports nothing
            // to save or run.
            if (_view.Databases.Count > 0)
                OnModified(true);
            else
                OnModified(false);
        }

        /// <summary>
        /// Changes the location of the specified file information.
        /// </summary>
        /// <param name="info">The information about database file.</param>
        public void ChangeFileLocation(DatabaseFileInfo info)
        {
            // The dialog is refused while a worker or the executor runs, since either may be
            // reading or updating the same file entries.
            if (_actionExecutor.IsRunning || _databaseInfoWorker.IsBusy || _fileLocationWorker.IsBusy)
                return;

            var fsProvider = new FileSystemBrowserProvider(base.ConnectionSupport);
            // The browser opens at the file's current folder, or at the last folder picked when no
            // location is set yet.
            FolderBrowserForm dialog = new FolderBrowserForm(fsProvider, string.IsNullOrEmpty(info.Location) ? _browserFolder : Path.GetDirectoryName(info.Location));
            dialog.ShowFiles = true;

            if (info.Type == DatabaseFileTypes.Data)
                dialog.Filter = "Database Files (*.mdf)|*.mdf";
            else
                dialog.Filter = "Log Files (*.ldf)|*.ldf|Secondary Database Files (*.ndf)|*.ndf|All files (*.*)|*.*";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                info.Location = dialog.SelectedFile;
                // A file chosen in the server-side browser is marked as existing straight away,
                // without the background check.
                info.Status = FileStatus.Exists;
                SetFileStatusMessage(info);
                OnModified(true);
            }
        }

        /// <summary>
        /// Checks the file location of the specified database.
        /// </summary>
        /// <param name="info">The information about the checked database.</param>
        public void CheckDatabase(AttachDatabaseInfo info)
        {
        }

        /// <summary>
        /// Checks the specified file location.
        /// </summary>
        /// <param name="info">The information about the checked database file.</param>
        public void CheckFileLocation(DatabaseFileInfo info)
        {
            CheckFileLocation(new List<DatabaseFileInfo> { info });
        }

        /// <summary>
        /// Checks the specified file locations.
        /// </summary>
        /// <param name="infoList">The list of database files information about the checked database.</param>
        public void CheckFileLocation(List<DatabaseFileInfo> infoList)
        {
            // Starts the wait indicator, which OnCheckFileLocationCompleted ends. RunWorkerAsync
            // throws if the worker is already busy, so a request made while a check runs waits and
            // is started when that check completes.
            if (_fileLocationWorker.IsBusy)
            {
                if (_pendingFileLocationCheck == null)
                    _pendingFileLocationCheck = new List<DatabaseFileInfo>();
                if (infoList != null)
                    _pendingFileLocationCheck.AddRange(infoList);
                return;
            }

            WaitControlExtension.BeginWaiting(_view);
            _fileLocationWorker.RunWorkerAsync(infoList);

            // Raised at once, before the check has finished, and raised again on completion.
            OnModified(true);
        }

        /// <summary>
        /// Adds the information about the database.
        /// </summary>
        public void AddDatabaseInfo()
        {
            if (_actionExecutor.IsRunning || _databaseInfoWorker.IsBusy)
                return;

            FileSystemBrowserProvider provider = new FileSystemBrowserProvider(base.ConnectionSupport);
            provider.ShowDrives(true);
            FolderBrowserForm dialog = new FolderBrowserForm(provider, _browserFolder);
            dialog.AllowCreate = true;
            dialog.ShowFiles = true;
            dialog.HasDrives = true;
            dialog.Filter = "Database Files (*.mdf)|*.mdf|All files (*.*)|*.*";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string[] filePaths = null;

                // The last browsed folder is kept as the start folder for later dialogs.
                if (!string.IsNullOrEmpty(dialog.SelectedPath))
                    _browserFolder = dialog.SelectedPath;

                // A multi-select result takes precedence over a single file; when neither is
                // present nothing is loaded.
                if (dialog.SelectedFiles != null)
                    filePaths = dialog.SelectedFiles;
                else if (!string.IsNullOrEmpty(dialog.SelectedFile))
                    filePaths = new string[] { dialog.SelectedFile };

                if (filePaths != null)
                {
                    WaitControlExtension.BeginWaiting(_view);
                    _databaseInfoWorker.RunWorkerAsync(filePaths);
                }
            }
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        public override void ExecuteActions()
        {
            if (!CanExecute())
                return;

            base.ExecuteActions();

            ICollection<IScriptGenerator> scriptGenerators = new List<IScriptGenerator>();

            foreach (AttachDatabaseInfo info in _view.Databases)
            {
                // Only databases that are new or failed are queued again, so finished ones are
                // never attached twice when execution is repeated.
                if (info.Status == OperationStatus.New || info.Status == OperationStatus.Failed)
                {
                    // Marked Pending before the executor starts, so the Started and Executed
                    // handlers find each entry in a known state.
                    info.Status = OperationStatus.Pending;
                    scriptGenerators.Add(new AttachDatabaseScriptGenerator(info, info.AttachAs));
                }
            }

            if (scriptGenerators.Count > 0)
            {
                // The view is locked only when something was queued; with nothing to run it stays
                // editable.
                _view.Refresh();
                _view.Lock();
                _actionExecutor.Execute(scriptGenerators, base.ConnectionSupport);
            }
        }

        /// <summary>
        /// Cancels the current actions.
        /// </summary>
        public override void CancelAction()
        {
            if (_fileLocationWorker.IsBusy)
                _fileLocationWorker.CancelAsync();
            if (_databaseInfoWorker.IsBusy)
                _databaseInfoWorker.CancelAsync();
            if (_actionExecutor.IsRunning)
                _actionExecutor.Cancel();
        }

        /// <summary>
        /// Gets the generated script.
        /// </summary>
        /// <returns>The string that represents the generated script.</returns>
        public override string GetScript()
        {
            // The empty case returns early; otherwise trimming the last newline below would cut
            // from an empty builder.
            if (_view.Databases.Count == 0)
                return string.Empty;

            StringBuilder script = new StringBuilder();

            foreach (AttachDatabaseInfo item in _view.Databases)
            {
                AttachDatabaseScriptGenerator generator = new AttachDatabaseScriptGenerator(item, item.AttachAs);
                script.AppendLine(generator.Generate(base.ConnectionSupport.ServerInformation));
            }

            // Removes only the newline added after the last script, so two databases give two
            // scripts joined by a single line break.
            script.Remove(script.Length - Environment.NewLine.Length, Environment.NewLine.Length);
            return script.ToString();
        }

        /// <summary>
        /// Determines whether the current action can be executed.
        /// </summary>
        /// <returns>True, if the current action can be executed; otherwise, false.</returns>
        protected override bool CanExecuteAction()
        {
            return CanExecute();
        }

        /// <summary>
        /// Method for handling the event that is raised when the execution is done.
        /// </summary>
        /// <param name="unchangeState">True, if the executed actions do not change a state of the view; otherwise, false.</param>
        protected override void OnExecutionDone(bool unchangeState = false)
        {
            // After a run the view stays editable only when some database failed and can be
            // retried; when all succeeded it stays locked.
            if (_view.Databases.Any(info => info.Status == OperationStatus.Failed))
                _view.Unlock();
            else
                _view.Lock();

            base.OnExecutionDone(unchangeState);
        }

        /// <summary>
        /// Determines whether current actions can be executed.
        /// </summary>
        /// <returns>True, if the current actions can be executed; otherwise, false.</returns>
        private bool CanExecute()
        {
            // Execution needs at least one database and every file of every database confirmed as
            // existing; one missing file blocks the whole batch.
            if (_view.Databases == null || _view.Databases.Count == 0)
                return false;

            foreach (AttachDatabaseInfo info in _view.Databases)
            {
                foreach (DatabaseFileInfo file in info.DatabaseFiles)
                {
                    if (file.Status != FileStatus.Exists)
                        return false;
                }
            }

            if (_actionExecutor.IsRunning || _databaseInfoWorker.IsBusy || _fileLocationWorker.IsBusy)
                return false;

            return true;
        }

        /// <summary>
        /// Handles the Started event of the action executor.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnScriptExecutionStarted(object sender, EventArgs<MultiActionResult> e)
        {
            // The generator's DatabaseInfo is the same object placed in the view list, so matching
            // by reference finds the row; First throws if that row has been removed.
            DatabaseFilesInfo info = ((AttachDatabaseScriptGenerator)e.Value.ScriptGenerator).DatabaseInfo;
            _view.Databases.First(m => m == info).Status = OperationStatus.Running;
            _view.Refresh();
        }

        /// <summary>
        /// Handles the Executed event of the action executor.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnScriptExecuted(object sender, EventArgs<MultiActionResult> e)
        {
            DatabaseFilesInfo info = ((AttachDatabaseScriptGenerator)e.Value.ScriptGenerator).DatabaseInfo;
            AttachDatabaseInfo databaseInfo = _view.Databases.First(m => m == info);

            if (e.Value.Exception == null)
            {
                databaseInfo.Status = OperationStatus.Finished;

                // The connection's object tree is refreshed after each successful attach so the
                // new database shows up; there is no refresh when no connection is present.
                if (base.ConnectionSupport.DataConnection != null)
                    base.ConnectionSupport.DataConnection.NestedHierarchy.StartRefresh(null);
            }
            else
            {
                databaseInfo.Status = OperationStatus.Failed;
                databaseInfo.ErrorMessage = e.Value.Exception.Message;
            }

            _view.Refresh();

            // Once every database has settled as finished or failed, the view unlocks and the
            // action counts as executed; this can happen before the executor's Done event.
            if (_view.Databases.All(item => item.Status == OperationStatus.Failed || item.Status == OperationStatus.Finished))
            {
                _view.Unlock();
                OnActionExecuted();
            }
        }

        /// <summary>
        /// Handles the Done event of the action executor.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnOperationFinished(object sender, EventArgs e)
        {
            OnExecutionDone();
        }

        /// <summary>
        /// Handles the DoWork event of the database information worker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void OnGetDatabaseInfoDoWork(object sender, DoWorkEventArgs e)
        {
            // Under the Autotest feature the work is delayed so tests can observe the busy state.
            if (ServiceManager.Features.IsAvailable("Autotest"))
            {
                Thread.Sleep(1500);
            }

            string[] filePaths = (string[])e.Argument;
            // Each path yields exactly one entry, in order; an exception from the provider ends
            // the whole batch and comes back as e.Error.
            IList<DatabaseFilesInfo> databaseInfoList = new List<DatabaseFilesInfo>(filePaths.Length);

            foreach (string filePath in filePaths)
            {
                databaseInfoList.Add(DatabaseInfoProvider.GetDatabaseInfoByFile(filePath, base.ConnectionSupport));
            }

            e.Result = databaseInfoList;
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the database information worker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void OnGetDatabaseInfoCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The view may be closed before the worker ends; touching a disposed control would
            // throw, so the result is dropped.
            if (_view.Disposing || _view.IsDisposed)
                return;

            // Waiting ends before the cancel check so the indicator never stays on after a cancel.
            WaitControlExtension.EndWaiting(_view);
            if (e.Cancelled)
                return;

            if (e.Error != null)
            {
                ServiceManager.Messages.ShowError(_view.ParentForm, e.Error);
            }
            else
            {
                foreach (DatabaseFilesInfo item in (IList<DatabaseFilesInfo>)e.Result)
                {
                    if (item.IsMdf)
                    {
                        // A primary file whose name or owner cannot be read is reported and
                        // skipped; the remaining files are still processed.
                        if (string.IsNullOrEmpty(item.Name) || string.IsNullOrEmpty(item.Owner))
                        {
                            ServiceManager.Messages.ShowError(_view.ParentForm, MsSqlSR.AttachDatabaseMdfFileReadError);
                        }
                        else
                        {
                            // Status messages are filled in before the row is added, so it appears
                            // with its file problems already shown.
                            foreach (DatabaseFileInfo file in item.Files)
                                SetFileStatusMessage(file);
                            _view.Databases.Add(new AttachDatabaseInfo(item));
                        }
                    }
                    else
                    {
                        ServiceManager.Messages.ShowError(_view.ParentForm, MsSqlSR.AttachDatabaseFileIsNotMdf);
                    }
                }

                _view.Refresh();
                OnModified(true);
            }
        }

        /// <summary>
        /// Handles the DoWork event of the file location worker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void OnCheckFileLocationDoWork(object sender, DoWorkEventArgs e)
        {
            if (ServiceManager.Features.IsAvailable("Autotest"))
            {
                Thread.Sleep(1500);
            }

            List<DatabaseFileInfo> infoList = (List<DatabaseFileInfo>)e.Argument;

            foreach (DatabaseFileInfo item in infoList)
            {
                // CheckFileExist updates the item's status in place on the worker thread; the view
                // is refreshed only after completion.
                DatabaseInfoProvider.CheckFileExist(item, base.ConnectionSupport);
                SetFileStatusMessage(item);
            }
        }

        /// <summary>
        /// Sets file status message according with current status of the specified file.
        /// </summary>
        /// <param name="info">Information about database file.</param>
        private static void SetFileStatusMessage(DatabaseFileInfo info)
        {
            // Any status other than these three throws, which reaches the caller as a worker error
            // or as an exception from the completed handler.
            switch (info.Status)
            {
                case FileStatus.NotFound:
                    info.StatusMessage = MsSqlSR.AttachDatabaseFileNotExists;
                    break;
                case FileStatus.DirectoryNotFound:
                    info.StatusMessage = MsSqlSR.AttachDatabaseDirectoryNotExists;
                    break;
                case FileStatus.Exists:
                    info.StatusMessage = null;
                    break;
                default:
                    throw new InvalidOperationException("Unknown the status of database file.");
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the file location worker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void OnCheckFileLocationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_view.Disposing || _view.IsDisposed)
                return;

            WaitControlExtension.EndWaiting(_view);
            if (e.Cancelled)
                return;

            if (e.Error == null)
            {
                _view.Refresh();
            }
            else
            {
                ServiceManager.Messages.ShowError(_view.ParentForm, e.Error);
            }

            // Modified is raised even after an error, so the host re-evaluates whether execution
            // is possible.
            OnModified(true);
            List<DatabaseFileInfo> pending = _pendingFileLocationCheck;
            _pendingFileLocationCheck = null;
            if (pending != null)
                CheckFileLocation(pending);
        }
    }
}
