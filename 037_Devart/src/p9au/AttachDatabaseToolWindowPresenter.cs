/*
 * Drives an attach-database page from a CopyDatabaseContext. It builds the control lazily, then
 * loads each transfer item on a background worker, resolving source and target database info and
 * file locations over the source and target connections, and shows the results as
 * AttachDatabaseInfo rows. Later checks of one database name or of file locations run on
 * background workers again, write statuses back onto the shared DatabaseTransferItem and file
 * objects, and then refresh the owning page. View must be read before LoadDatabases, CheckDatabase
 * or CheckFileLocation, because they all use the created control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.SqlServer.AttachDatabase;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.Shell;
using Devart.Shell.Controls;

namespace p9au {
  internal class AttachDatabaseToolWindowPresenter : IAttachDatabasePresenter, IDisposable {
    private AttachDatabaseControl view;

    private DatabaseFilesPage page;

    /// <summary>
    /// Shared by loading and by single-database checks. Its handlers are attached just before each
    /// run and detached in the matching completed handler, so only one job's pair is subscribed at
    /// a time. IsBusy guards against overlapping runs.
    /// </summary>
    private BackgroundWorker databaseWorker;

    /// <summary>
    /// Unlike databaseWorker, its handlers are attached once in the constructor and never swapped.
    /// </summary>
    private BackgroundWorker fileWorker;

    private CopyDatabaseContext context;

    /// <summary>
    /// Row under check, kept so the error branch of CheckDatabaseCompleted knows which row to mark.
    /// </summary>
    private AttachDatabaseInfo checkedDatabase;

    /// <summary>
    /// Files passed to the last CheckFileLocation call; CheckFilesCompleted updates these same
    /// objects.
    /// </summary>
    private List<DatabaseFileInfo> checkedFiles;

    public AttachDatabaseToolWindowPresenter(DatabaseFilesPage page) {
      Guard.ArgumentNotNull(page, "page");
      this.page = page;
      databaseWorker = new BackgroundWorker();
      fileWorker = new BackgroundWorker();
      fileWorker.DoWork += CheckFilesDoWork;
      fileWorker.RunWorkerCompleted += CheckFilesCompleted;
    }
    
    public CopyDatabaseContext Context {
      get { return context; }
      set { context = value; }
    }
    
    /// <summary>
    /// Created on first access and reused afterwards. The add, remove and change-location features
    /// are hidden, matching the NotSupportedException thrown by AddDatabaseInfo and
    /// ChangeFileLocation, and the toolbar bars are cleared.
    /// </summary>
    public Control View {
      get {
        if (view == null) {
          view = new AttachDatabaseControl();
          view.ShowAddButton = false;
          view.AllowChangeFileLocation = false;
          view.ShowRemoveButton = false;
          view.ShowAttachAs = true;
          (view.BarManager.Bars).Clear();
          view.Presenter = this;
          view.ShowStatus = true;
        }
        return view;
      }
    }
    
    /// <summary>
    /// Returns silently when the view has not been created or a database job is running. Existing
    /// rows are cleared first, so a reload replaces them instead of duplicating them. The context
    /// is passed as the worker argument and is read on the worker thread.
    /// </summary>
    public void LoadDatabases() {
      if (view == null || databaseWorker.IsBusy) {
        return;
      }
      if (view.Databases != null) {
        view.Databases.Clear();
        view.Refresh();
      }
      view.BeginWaiting();
      databaseWorker.DoWork += LoadDatabasesDoWork;
      databaseWorker.RunWorkerCompleted += LoadDatabasesCompleted;
      databaseWorker.RunWorkerAsync(Context);
    }
    
    /// <summary>
    /// Copies each row's AttachAs name back to the transfer item whose target database has the same
    /// name; rows without a match are skipped.
    /// </summary>
    public void ApplyAttachNames() {
      foreach (AttachDatabaseInfo di in view.Databases) {
        AttachDatabaseInfo info = di;
        DatabaseTransferItem itemInfo = Context.Databases.Find(o => o.TargetDatabaseInfo != null && info.Name == o.TargetDatabaseInfo.Name);
        if (itemInfo != null) {
          itemInfo.AttachAs = info.AttachAs;
        }
      }
    }
    
    public void AddDatabaseInfo() {
      throw new NotSupportedException();
    }
    
    public void ChangeFileLocation(DatabaseFileInfo fileInfo) {
      throw new NotSupportedException();
    }
    
    /// <summary>
    /// Unlike LoadDatabases, this throws when the database worker is busy. It rechecks whether the
    /// row's AttachAs name already exists on the target, and CheckDatabaseCompleted then recomputes
    /// the row's status.
    /// </summary>
    public void CheckDatabase(AttachDatabaseInfo databaseInfo) {
      if (databaseWorker.IsBusy) {
        throw new InvalidOperationException("An asynchronous operation is running.");
      }
      databaseWorker.DoWork += CheckDatabaseDoWork;
      databaseWorker.RunWorkerCompleted += CheckDatabaseCompleted;
      view.BeginWaiting();
      checkedDatabase = databaseInfo;
      databaseWorker.RunWorkerAsync(databaseInfo);
    }
    
    public void CheckFileLocation(DatabaseFileInfo fileInfo) {
      CheckFileLocation(new List<DatabaseFileInfo> {fileInfo});
    }
    
    /// <summary>
    /// Throws when a file check is already running. Each file's existence is rechecked on the
    /// target, and on completion its status is mapped by UpdateFileStatus.
    /// </summary>
    public void CheckFileLocation(List<DatabaseFileInfo> files) {
      if (fileWorker.IsBusy) {
        throw new InvalidOperationException("An asynchronous operation is running.");
      }
      view.BeginWaiting();
      checkedFiles = files;
      fileWorker.RunWorkerAsync(files);
    }
    
    public void FireModifiedEvent() {
    }
    
    /// <summary>
    /// Returns false for an empty context, for any item missing source or target info, and for an
    /// item set to override an existing target whose existing info was never loaded. After that,
    /// each view row must have status Success and at least one file, and each file must have status
    /// Exists. For example, a row with two files where one is DirectoryNotFound makes the page
    /// invalid.
    /// </summary>
    public bool IsValid() {
      if (Context.Databases.Count == 0) {
        return false;
      }
      foreach (DatabaseTransferItem info in Context.Databases) {
        if (info.SourceDatabaseInfo == null || info.TargetDatabaseInfo == null) {
          return false;
        }
        if (info.TargetExists == true && info.Override && info.ExistingTargetDatabaseInfo == null) {
          return false;
        }
      }
      foreach (AttachDatabaseInfo di in view.Databases) {
        if (di.Status != OperationStatus.Success) {
          return false;
        }
        // The cast throws for any row that is not a DatabaseFilesInfo.
        DatabaseFilesInfo filesInfo = (DatabaseFilesInfo) di;
        if (filesInfo.Files.Count == 0) {
          return false;
        }
        foreach (DatabaseFileInfo fileInfo in filesInfo.Files) {
          if (fileInfo.Status != FileStatus.Exists) {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Runs on the worker thread. For each transfer item it fills in missing info, wraps the target
    /// info in a row that carries the item's AttachAs name, maps each target file's status, and
    /// sets the row status. storageLocation is passed by ref so that, once fetched, the target's
    /// default data path is reused for later items.
    /// </summary>
    private void LoadDatabasesDoWork(object sender, DoWorkEventArgs e) {
      CopyDatabaseContext context = (CopyDatabaseContext) e.Argument;
      List<AttachDatabaseInfo> ret = new List<AttachDatabaseInfo>();
      string storageLocation = null;
      foreach (DatabaseTransferItem itemInfo in context.Databases) {
        PrepareDatabaseInfo(itemInfo, context.SourceConnection, context.TargetConnection, ref storageLocation);
        AttachDatabaseInfo info = new AttachDatabaseInfo(itemInfo.TargetDatabaseInfo) {
            AttachAs = itemInfo.AttachAs
        };
        foreach (DatabaseFileInfo fileInfo in itemInfo.TargetDatabaseInfo.Files) {
          UpdateFileStatus(fileInfo, itemInfo);
        }
        UpdateDatabaseStatus(info, itemInfo);
        ret.Add(info);
      }
      e.Result = ret;
    }
    
    /// <summary>
    /// Fetches the source info by name if it is absent. A missing target info is built by cloning
    /// the source and placing each file under the target's default data path, so a data path D and
    /// a file named N give Path.Combine(D, N). A target info that already exists keeps its
    /// locations. In both cases each file's existence on the target is checked. Finally
    /// TargetExists is set for the AttachAs name, and when an existing database will be overridden,
    /// its info is loaded if not already present.
    /// </summary>
    private void PrepareDatabaseInfo(DatabaseTransferItem itemInfo, IDataConnectionSupport sourceConnection, IDataConnectionSupport targetConnection, ref string dataStorageLocation) {
      if (itemInfo.SourceDatabaseInfo == null) {
        itemInfo.SourceDatabaseInfo = DatabaseInfoProvider.GetDatabaseInfoByName(itemInfo.DatabaseName, sourceConnection);
      }
      if (itemInfo.TargetDatabaseInfo == null) {
        if (dataStorageLocation == null) {
          dataStorageLocation = DatabaseStorageHelper.GetDefaultDataPath(targetConnection);
        }
        itemInfo.TargetDatabaseInfo = itemInfo.SourceDatabaseInfo.Clone();
        foreach (DatabaseFileInfo fileInfo in itemInfo.TargetDatabaseInfo.Files) {
          fileInfo.Location = Path.Combine(dataStorageLocation, fileInfo.Name);
          DatabaseInfoProvider.CheckFileExist(fileInfo, targetConnection);
        }
      } else {
        foreach (DatabaseFileInfo fileInfo in itemInfo.TargetDatabaseInfo.Files) {
          DatabaseInfoProvider.CheckFileExist(fileInfo, targetConnection);
        }
      }
      itemInfo.TargetExists = DatabaseInfoProvider.AlreadyExists(itemInfo.AttachAs, targetConnection);
      if (itemInfo.TargetExists == true && itemInfo.Override && itemInfo.ExistingTargetDatabaseInfo == null) {
        itemInfo.ExistingTargetDatabaseInfo = DatabaseInfoProvider.GetDatabaseInfoByName(itemInfo.AttachAs, targetConnection);
      }
    }
    
    /// <summary>
    /// Runs on the UI thread. The null check skips work after Dispose. Handlers are detached so
    /// that the next job on databaseWorker starts with only its own pair. On the first load the
    /// result list becomes the view's data; on later loads the results are appended to the cleared
    /// list, then the data source is refreshed and all rows are expanded. Errors go to
    /// ServiceManager.Messages, and the page is refreshed either way.
    /// </summary>
    private void LoadDatabasesCompleted(object sender, RunWorkerCompletedEventArgs e) {
      view.EndWaiting();
      if (databaseWorker == null) {
        return;
      }
      databaseWorker.DoWork -= LoadDatabasesDoWork;
      databaseWorker.RunWorkerCompleted -= LoadDatabasesCompleted;
      if (e.Error == null) {
        if (view.Databases == null) {
          view.Databases = (IList<AttachDatabaseInfo>) e.Result;
          view.Refresh();
        } else {
          IList<AttachDatabaseInfo> newDatabases = (IList<AttachDatabaseInfo>) e.Result;
          for (int i = 0; i < newDatabases.Count; i++) {
            view.Databases.Add(newDatabases[i]);
          }
          view.RefreshDataSource();
          view.Refresh();
          view.ExpandAll();
        }
      } else {
        ServiceManager.Messages.ShowError(null, e.Error.Message);
      }
      page.Refresh();
    }
    
    /// <summary>
    /// The order of checks matters. An existing name that is a system database is rejected even
    /// when Override is set. An existing non-system name is rejected only when Override is off.
    /// Otherwise the row succeeds and any old message is cleared.
    /// </summary>
    private static void UpdateDatabaseStatus(AttachDatabaseInfo databaseInfo, DatabaseTransferItem itemInfo) {
      // Any TargetExists value other than true is treated as a free name.
      bool nameExists = itemInfo.TargetExists == true;
      if (nameExists && SqlDatabase.IsSystemDatabase(databaseInfo.AttachAs)) {
        databaseInfo.Status = OperationStatus.Error;
        databaseInfo.ErrorMessage = string.Format(MsSqlSR.DatabaseTransferError_InvalidTargetSystemDatabaseName, databaseInfo.AttachAs);
      } else if (nameExists && !itemInfo.Override) {
        databaseInfo.Status = OperationStatus.Error;
        databaseInfo.ErrorMessage = string.Format(MsSqlSR.DatabaseTransferError_InvalidTargetDatabaseName, databaseInfo.AttachAs);
      } else {
        databaseInfo.Status = OperationStatus.Success;
        databaseInfo.ErrorMessage = null;
      }
    }

    private void CheckDatabaseDoWork(object sender, DoWorkEventArgs e) {
      AttachDatabaseInfo databaseInfo = (AttachDatabaseInfo) e.Argument;
      // Matched by target database name, because the view items wrap each item's
      // TargetDatabaseInfo; First throws when none matches.
      DatabaseTransferItem itemInfo = Context.Databases.Where(o => o.TargetDatabaseInfo != null && databaseInfo.Name == o.TargetDatabaseInfo.Name).First();
      itemInfo.TargetExists = DatabaseInfoProvider.AlreadyExists(databaseInfo.AttachAs, Context.TargetConnection);
      e.Result = itemInfo;
    }
    
    /// <summary>
    /// On failure the exception message goes onto the row saved in checkedDatabase. On success the
    /// row is found by target name and its status is recomputed from the refreshed TargetExists.
    /// </summary>
    private void CheckDatabaseCompleted(object sender, RunWorkerCompletedEventArgs e) {
      view.EndWaiting();
      if (databaseWorker == null) {
        return;
      }
      databaseWorker.DoWork -= CheckDatabaseDoWork;
      databaseWorker.RunWorkerCompleted -= CheckDatabaseCompleted;
      if (e.Error == null) {
        DatabaseTransferItem itemInfo = (DatabaseTransferItem) e.Result;
        AttachDatabaseInfo databaseInfo = view.Databases.Where(o => o.Name == itemInfo.TargetDatabaseInfo.Name).First();
        UpdateDatabaseStatus(databaseInfo, itemInfo);
      } else {
        checkedDatabase.Status = OperationStatus.Error;
        checkedDatabase.ErrorMessage = e.Error.Message;
      }
      page.Refresh();
    }
    
    /// <summary>
    /// Maps the raw result of an existence check into the status that IsValid accepts. A file
    /// missing on the target becomes Exists. A file already present becomes NotFound with an error
    /// message, unless its item overrides. DirectoryNotFound keeps its status and gets an
    /// explanatory message. When no item is given, as from CheckFilesCompleted, the owning item is
    /// found by the file's membership in a target file list; First throws when no item contains the
    /// file.
    /// </summary>
    private void UpdateFileStatus(DatabaseFileInfo fileInfo, DatabaseTransferItem itemInfo) {
      switch (fileInfo.Status) {
        case FileStatus.NotFound:
          fileInfo.Status = FileStatus.Exists;
          fileInfo.StatusMessage = null;
          break;
        case FileStatus.DirectoryNotFound:
          fileInfo.StatusMessage = MsSqlSR.AttachDatabaseDirectoryNotExists;
          break;
        case FileStatus.Exists:
          if (itemInfo == null) {
            itemInfo = Context.Databases.Where(o => o.TargetDatabaseInfo != null && o.TargetDatabaseInfo.Files.Contains(fileInfo)).First();
          }
          if (!itemInfo.Override) {
            fileInfo.Status = FileStatus.NotFound;
            fileInfo.StatusMessage = string.Format(MsSqlSR.DatabaseTransferError_InvalidTargetDatabaseFile, fileInfo.Name);
          } else {
            fileInfo.StatusMessage = null;
          }
          break;
        default:
          throw new InvalidOperationException("Unkonw the status of file.");
      }
    }
    
    /// <summary>
    /// Each file object itself is handed to CheckFileExist, and the completed handler reads the
    /// statuses from checkedFiles rather than from Result.
    /// </summary>
    private void CheckFilesDoWork(object sender, DoWorkEventArgs e) {
      List<DatabaseFileInfo> files = (List<DatabaseFileInfo>) e.Argument;
      e.Result = files;
      foreach (DatabaseFileInfo file in files) {
        DatabaseInfoProvider.CheckFileExist(file, Context.TargetConnection);
      }
    }
    
    /// <summary>
    /// Runs on the UI thread. On error every checked file is marked NotFound with the error
    /// message; otherwise each file's status is mapped by UpdateFileStatus.
    /// </summary>
    private void CheckFilesCompleted(object sender, RunWorkerCompletedEventArgs e) {
      view.EndWaiting();
      if (databaseWorker == null) {
        return;
      }
      foreach (DatabaseFileInfo file in checkedFiles) {
        if (e.Error == null) {
          UpdateFileStatus(file, null);
        } else {
          file.Status = FileStatus.NotFound;
          file.StatusMessage = e.Error.Message;
        }
      }
      page.Refresh();
    }
    
    /// <summary>
    /// Setting databaseWorker to null makes the completed handlers skip their work after disposal.
    /// </summary>
    public void Dispose() {
      if (databaseWorker != null) {
        databaseWorker.Dispose();
        databaseWorker = null;
      }
    }
  }
}
