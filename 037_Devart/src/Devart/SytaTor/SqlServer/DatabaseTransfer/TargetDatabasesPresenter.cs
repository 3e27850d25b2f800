/*
 * Fills an attach-database grid with one entry per transfer operation and checks whether each
 * target database name and file location can be used. Loading and single-database checks share one
 * background worker, whose handlers are attached before each run and removed when it completes.
 * File location checks run on a second worker that is wired once in the constructor. Each
 * background pass updates the shared TransferDatabasesInfo operations and their file records in
 * place, and each completion handler ends the view's wait state and refreshes the page. The page's
 * CanGoToNextPage then reads the resulting statuses. View must be read before loading, since
 * LoadViewModel does nothing while the view is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.SqlServer.AttachDatabase;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.Shell.Controls;
using static Devart.Shell.ServiceManager;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal class TargetDatabasesPresenter : IAttachDatabasePresenter, IDisposable
    {
        private AttachDatabaseView view;
        /// <summary>
        /// Shared by loading and single-database checks, so only one of those jobs can run at a
        /// time.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Dedicated to file checks, so a file check can run while the shared worker is busy.
        /// </summary>
        private BackgroundWorker fileLocationBackgroundWorker;
        private TargetDatabasesPage page;
        /// <summary>
        /// Kept so that a failed check, which returns no result, can still mark the entry as
        /// failed.
        /// </summary>
        private AttachDatabaseInfo checkedDatabaseInfo;
        private List<DatabaseFileInfo> checkedFilesInfo;

        public TargetDatabasesPresenter(TargetDatabasesPage page)
        {
            Guard.ArgumentNotNull(page, "page");

            this.page = page;
            backgroundWorker = new BackgroundWorker();
            fileLocationBackgroundWorker = new BackgroundWorker();
            fileLocationBackgroundWorker.DoWork += CheckFileLocation;
            fileLocationBackgroundWorker.RunWorkerCompleted += CheckFileLocationCompleted;
        }

        /// <summary>
        /// Must be set before loading or checking: the background handlers dereference it. A
        /// failure inside loading is shown through Messages.ShowError.
        /// </summary>
        public TransferDatabasesInfo TransferInfo { get; set; }

        public Control View
        {
            get
            {
                // The view is built once, with toolbars cleared and the delete and browse columns
                // hidden. Later reads return the same instance.
                if (view == null)
                {
                    view = new AttachDatabaseView();
                    view.AllowBarCommands = false;
                    view.ShowDeleteFileColumn = false;
                    view.ShowColumnBrowseButton = false;
                    view.ShowSizeColumn = true;
                    view.BarManager.Bars.Clear();
                    view.Presenter = this;
                    view.NeedRenameFiles = true;
                }

                return view;
            }
        }

        public void LoadViewModel()
        {
            // Returns silently rather than throwing, unlike CheckDatabase, so a reload request
            // during a running job is dropped.
            if (view == null || backgroundWorker.IsBusy) return;
            if (view.ViewModel != null)
            {
                // The existing list is emptied rather than replaced. The completion handler then
                // refills this same instance.
                view.ViewModel.Clear();
                view.Refresh();
            }
            view.BeginWaiting();
            // Handlers are attached per run because the shared worker also serves CheckDatabase.
            // LoadViewModelCompleted removes them so they do not fire on the next job.
            backgroundWorker.DoWork += LoadViewModelDoWork;
            backgroundWorker.RunWorkerCompleted += LoadViewModelCompleted;
            backgroundWorker.RunWorkerAsync(TransferInfo);
        }

        public void UpdateViewModel()
        {
            // Copies edited AttachAs names from the grid back to the operations, matched by target
            // database name. Grid entries with no matching operation are skipped.
            foreach (AttachDatabaseInfo databaseInfo in view.ViewModel)
            {
                DatabaseOperationInfo operationInfo = TransferInfo.Databases.Find(o => o.TargetDatabaseInfo != null &&
                    databaseInfo.Name == o.TargetDatabaseInfo.Name);
                if (operationInfo != null)
                    operationInfo.AttachAs = databaseInfo.AttachAs;
            }
        }

        public void AddDatabaseInfo()
        {
            throw new NotSupportedException();
        }

        public void ChangeFileLocation(DatabaseFileInfo fileInfo)
        {
            throw new NotSupportedException();
        }

        public void CheckDatabase(AttachDatabaseInfo databaseInfo)
        {
            // Throws because attaching a second handler set to the shared worker would make both
            // jobs' handlers run.
            if (backgroundWorker.IsBusy)
                throw new InvalidOperationException("An asynchronous operation is running.");
            checkedDatabaseInfo = databaseInfo;
            backgroundWorker.DoWork += CheckDatabase;
            backgroundWorker.RunWorkerCompleted += CheckDatabaseCompleted;
            view.BeginWaiting();
            backgroundWorker.RunWorkerAsync(databaseInfo);
        }

        public void CheckFileLocation(DatabaseFileInfo fileInfo)
        {
            CheckFileLocation(new List<DatabaseFileInfo>() { fileInfo });
        }

        public void CheckFileLocation(List<DatabaseFileInfo> filesInfo)
        {
            if (fileLocationBackgroundWorker.IsBusy)
                throw new InvalidOperationException("An asynchronous operation is running.");
            // Saved for CheckFileLocationCompleted, which falls back to this list when the worker
            // reports an error.
            checkedFilesInfo = filesInfo;
            view.BeginWaiting();
            fileLocationBackgroundWorker.RunWorkerAsync(filesInfo);
        }

        public void FireModifiedEvent()
        {
        }

        public bool CanGoToNextPage()
        {
            // An empty transfer list blocks the next page.
            if (TransferInfo.Databases.Count == 0)
                return false;

            foreach (DatabaseOperationInfo operationInfo in TransferInfo.Databases)
            {
                if (operationInfo.SourceDatabaseInfo == null || operationInfo.TargetDatabaseInfo == null)
                    return false;
                // Example: a target that already exists with Override set passes only once its
                // existing details have been read into RedefinedDatabaseInfo.
                if (operationInfo.TargetDatabaseExists == true && operationInfo.Override
                    && operationInfo.RedefinedDatabaseInfo == null)
                    return false;
            }

            foreach (AttachDatabaseInfo databaseInfo in view.ViewModel)
            {
                if (databaseInfo.Status != OperationStatus.OK)
                    return false;
                // Each grid entry is cast to DatabaseFilesInfo; an entry of another type throws
                // InvalidCastException.
                DatabaseFilesInfo filesInfo = (DatabaseFilesInfo)databaseInfo;
                if (filesInfo.Files.Count == 0)
                    return false;
                foreach (DatabaseFileInfo fileInfo in filesInfo.Files)
                {
                    // Only Exists passes. In this presenter, CheckFileLocation assigns Exists to a
                    // usable location, so a free path or an overridable existing file both pass.
                    if (fileInfo.Status != FileStatus.Exists)
                        return false;
                }
            }
            return true;
        }

        private void LoadViewModelDoWork(object sender, DoWorkEventArgs e)
        {
            TransferDatabasesInfo info = (TransferDatabasesInfo)e.Argument;
            List<AttachDatabaseInfo> list = new List<AttachDatabaseInfo>();
            // Starts as null so that the first operation lacking target details fetches the data
            // directory. PrepareDatabaseOperation then reuses it for the rest of the loop.
            string dataDirectory = null;

            foreach (DatabaseOperationInfo operationInfo in info.Databases)
            {
                PrepareDatabaseOperation(operationInfo, info.SourceConnection, info.TargetConnection, ref dataDirectory);

                // The grid gets its own entry built from the target details. Later checks find it
                // again by name.
                AttachDatabaseInfo databaseInfo = new AttachDatabaseInfo(operationInfo.TargetDatabaseInfo);
                databaseInfo.AttachAs = operationInfo.AttachAs;

                // check files
                foreach (DatabaseFileInfo fileInfo in operationInfo.TargetDatabaseInfo.Files)
                    CheckFileLocation(fileInfo, operationInfo);

                // check database
                CheckDatabase(databaseInfo, operationInfo);
                
                list.Add(databaseInfo);
            }
            e.Result = list;
        }

        private void PrepareDatabaseOperation(DatabaseOperationInfo operationInfo, IDataConnectionSupport sourceConnection, IDataConnectionSupport targetConnection, ref string dataDirectory)
        {
            // only on source
            if (operationInfo.SourceDatabaseInfo == null)
                operationInfo.SourceDatabaseInfo = DatabaseInfoProvider.GetDatabaseInfoByName(operationInfo.DatabaseName, sourceConnection);

            if (operationInfo.TargetDatabaseInfo == null)
            {
                // data directory
                if (dataDirectory == null)
                    dataDirectory = SqlFolderBrowserProvider.GetDataDirectory(targetConnection);

                // A clone is made so that rewriting the file locations leaves the source details
                // unchanged.
                operationInfo.TargetDatabaseInfo = operationInfo.SourceDatabaseInfo.Clone();
                foreach (DatabaseFileInfo fileInfo in operationInfo.TargetDatabaseInfo.Files)
                {
                    // Example: a source file named Sales.mdf is placed at
                    // Path.Combine(dataDirectory, "Sales.mdf") on the target.
                    fileInfo.Location = Path.Combine(dataDirectory, fileInfo.Name);
                    DatabaseInfoProvider.CheckFileExist(fileInfo, targetConnection);
                }
            }
            else
            {
                // Targets that were prepared earlier keep their locations, and only their file
                // status is refreshed.
                foreach (DatabaseFileInfo fileInfo in operationInfo.TargetDatabaseInfo.Files)
                    DatabaseInfoProvider.CheckFileExist(fileInfo, targetConnection);
            }

            // on target
            operationInfo.TargetDatabaseExists = DatabaseInfoProvider.AlreadyExists(operationInfo.AttachAs, targetConnection);
            // The existing target's details are fetched only once, when it exists, Override is set
            // and nothing was stored before.
            if (operationInfo.TargetDatabaseExists == true && operationInfo.Override &&
                operationInfo.RedefinedDatabaseInfo == null)
                operationInfo.RedefinedDatabaseInfo = DatabaseInfoProvider.GetDatabaseInfoByName(
                    operationInfo.AttachAs, targetConnection);
        }

        private void LoadViewModelCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Ends waiting before the disposal check, so the wait indicator is cleared even after
            // Dispose.
            view.EndWaiting();

            if (backgroundWorker == null)
                return; // Dispose already called
            backgroundWorker.DoWork -= LoadViewModelDoWork;
            backgroundWorker.RunWorkerCompleted -= LoadViewModelCompleted;
            if (e.Error == null)
            {
                // On the first load, the worker's list becomes the model. On later loads, its
                // entries are appended to the model cleared in LoadViewModel, and the detail rows
                // are collapsed and re-expanded.
                if (view.ViewModel == null)
                {
                    view.ViewModel = (IList<AttachDatabaseInfo>)e.Result;
                    view.Refresh();
                }
                else
                {
                    IList<AttachDatabaseInfo> list = (IList<AttachDatabaseInfo>)e.Result;
                    for (int i = 0; i < list.Count; i++)
                    {
                        view.ViewModel.Add(list[i]);
                    }
                    view.CollapseAllDetails();
                    view.Refresh();
                    view.ExpandAllMasterRows();
                }
            }
            else
            {
                // On error the model is left as it is, which after a reload is the emptied list.
                Messages.ShowError(null, e.Error.Message);
            }
            // Refreshing the page lets it re-evaluate CanGoToNextPage with the new statuses.
            page.Refresh();
        }

        private static void CheckDatabase(AttachDatabaseInfo databaseInfo, DatabaseOperationInfo operationInfo)
        {
            // Only a target that exists (a value of true) without Override is an error. Example:
            // name Sales already on the target and Override off gives an error message built with
            // Sales.
            if (operationInfo.TargetDatabaseExists == true && !operationInfo.Override)
            {
                databaseInfo.Status = OperationStatus.Error;
                databaseInfo.ErrorMessage = string.Format(MsSqlSR.DatabaseTransferError_InvalidTargetDatabaseName,
                    operationInfo.AttachAs);
            }
            else
            {
                databaseInfo.Status = OperationStatus.OK;
                databaseInfo.ErrorMessage = null;
            }
        }

        private void CheckDatabase(object sender, DoWorkEventArgs e)
        {
            AttachDatabaseInfo databaseInfo = (AttachDatabaseInfo)e.Argument;
            // Matching is by the target database name, because the view holds its own copies of
            // the target details. First throws if no name matches, and the error is reported on
            // checkedDatabaseInfo.
            DatabaseOperationInfo operationInfo = TransferInfo.Databases.Where(o => o.TargetDatabaseInfo != null &&
                databaseInfo.Name == o.TargetDatabaseInfo.Name).First();
            // Existence is re-read using the grid entry's current AttachAs, so an edited name is
            // checked against the target connection.
            operationInfo.TargetDatabaseExists = DatabaseInfoProvider.AlreadyExists(databaseInfo.AttachAs, 
                TransferInfo.TargetConnection);
            e.Result = operationInfo;
        }

        private void CheckDatabaseCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            view.EndWaiting();
            if (backgroundWorker == null)
                return; // Dispose already called
            // Removes this job's handlers so the shared worker can be started for another job.
            backgroundWorker.DoWork -= CheckDatabase;
            backgroundWorker.RunWorkerCompleted -= CheckDatabaseCompleted;
            if (e.Error == null)
            {
                DatabaseOperationInfo operationInfo = (DatabaseOperationInfo)e.Result;
                // The view model entry is looked up by the name of the target details of the
                // returned operation.
                AttachDatabaseInfo databaseInfo = view.ViewModel.Where(o => o.Name == operationInfo.TargetDatabaseInfo.Name).First();
                CheckDatabase(databaseInfo, operationInfo);
            }
            else if (checkedDatabaseInfo != null)
            {
                checkedDatabaseInfo.Status = OperationStatus.Error;
                checkedDatabaseInfo.ErrorMessage = e.Error.Message;
            }
            page.Refresh();
        }

        private void CheckFileLocation(DatabaseFileInfo fileInfo, DatabaseOperationInfo operationInfo)
        {
            // The status comes from CheckFileExist on the target. NotFound means the path is free
            // and becomes Exists. DirectoryNotFound keeps its status, so the next page stays
            // blocked. Exists is a conflict unless the owning operation has Override.
            switch (fileInfo.Status)
            {
                case FileStatus.NotFound:
                    fileInfo.Status = FileStatus.Exists;
                    fileInfo.StatusMessage = null;
                    break;
                case FileStatus.DirectoryNotFound:
                    fileInfo.StatusMessage = MsSqlSR.AttachDatabaseDirectoryNotExists;
                    break;
                case FileStatus.Exists:
                    // Without a given operation, the owner is the one whose target files contain
                    // this record; First throws if none does.
                    if (operationInfo == null)
                        operationInfo = TransferInfo.Databases.
                            Where(o => o.TargetDatabaseInfo != null &&
                                o.TargetDatabaseInfo.Files.Contains(fileInfo)).
                            First();
                    if (!operationInfo.Override)
                    {
                        // A conflicting file without Override is set to NotFound, which
                        // CanGoToNextPage rejects, along with a message naming the file.
                        fileInfo.Status = FileStatus.NotFound;
                        fileInfo.StatusMessage = string.Format(MsSqlSR.DatabaseTransferError_InvalidTargetDatabaseFile,
                            fileInfo.Name);
                    }
                    else
                    {
                        fileInfo.StatusMessage = null;
                    }
                    break;
                default:
                    // Any other status throws. On the worker path this surfaces as the load error.
                    throw new InvalidOperationException("Unkonw the status of file.");
            }
        }

        private void CheckFileLocation(object sender, DoWorkEventArgs e)
        {
            List<DatabaseFileInfo> fileInfoList = (List<DatabaseFileInfo>)e.Argument;
            // The same list is returned because CheckFileExist updates its records in place.
            e.Result = fileInfoList;
            foreach (DatabaseFileInfo fileInfo in fileInfoList)
                DatabaseInfoProvider.CheckFileExist(fileInfo, TransferInfo.TargetConnection);
        }

        private void CheckFileLocationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            view.EndWaiting();
            if (backgroundWorker == null)
                return; // Dispose already called
            // The file location worker keeps its handlers, attached once in the constructor.
            // On failure the worker returns no result, so the list saved when the check started is
            // marked failed instead.
            List<DatabaseFileInfo> fileInfoList = e.Error == null ? (List<DatabaseFileInfo>)e.Result : checkedFilesInfo;
            // A null list is treated as empty, so no file is touched.
            foreach (DatabaseFileInfo fileInfo in fileInfoList ?? new List<DatabaseFileInfo>())
            {
                if (e.Error == null)
                {
                    // Passes no operation, so the owning operation is looked up from TransferInfo
                    // for each file.
                    CheckFileLocation(fileInfo, null);
                }
                else
                {
                    fileInfo.Status = FileStatus.NotFound;
                    fileInfo.StatusMessage = e.Error.Message;
                }
            }
            page.Refresh();
        }

        public void Dispose()
        {
            // Setting the field to null is what makes the completion handlers return early after
            // Dispose.
            if (backgroundWorker != null)
            {
                backgroundWorker.Dispose();
                backgroundWorker = null;
            }
        }
    }
}
