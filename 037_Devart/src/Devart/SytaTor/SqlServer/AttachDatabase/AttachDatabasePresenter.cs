/*
 * Drives an attach-database page. The user picks .mdf files, and a background worker reads each
 * one into an AttachDatabaseInfo that is added to the view model. A second worker checks whether
 * each database file exists on the server, and one check at a time runs while later requests
 * queue. When every file is marked Exists and nothing is busy, ExecuteActions hands one script
 * generator per pending database to a MultiActionExecutor. Its Started, Executed and Done events
 * move each entry through Active, Success or Error and lock or unlock editing. The view field is
 * set only by the View getter, so other members assume View was read first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.Shell;
using Devart.Shell.Controls;
using DevControls = Devart.Shell.Controls;

namespace Devart.SytaTor.SqlServer.AttachDatabase
{
  internal class AttachDatabasePresenter : DatabaseActionPresenter, IAttachDatabasePresenter
  {
    private AttachDatabaseView view;
    /// <summary>
    /// Null until the first folder is picked; it is used as the starting folder of later browse
    /// dialogs.
    /// </summary>
    private string lastSelectedPath = null;
    private MultiActionExecutor actionExecutor;
    private BackgroundWorker databaseInfoBackgroundWorker = null;
    private BackgroundWorker fileLocationBackgroundWorker = null;
    /// <summary>
    /// Null when no file check is queued; otherwise it holds files whose check arrived while the
    /// file-location worker was busy.
    /// </summary>
    private List<DatabaseFileInfo> pendingFileLocationCheck = null;

    public AttachDatabasePresenter() : base()
    {
      // The executor runs against the SQL provider service, and its three events drive
      // per-database status and the end-of-run state.
      this.actionExecutor = new MultiActionExecutor(ServiceManager.Container[Devart.Shell.Constants.SqlProviderId]);
      this.actionExecutor.Started += new EventHandler<Shell.EventArgs<MultiActionResult>>(actionExecutor_Started);
      this.actionExecutor.Executed += new EventHandler<Shell.EventArgs<MultiActionResult>>(actionExecutor_Executed);
      this.actionExecutor.Done += new EventHandler(actionExecutor_Done);

      this.databaseInfoBackgroundWorker = new BackgroundWorker();
      // Cancellation support lets CancelAction call CancelAsync on both workers.
      this.databaseInfoBackgroundWorker.WorkerSupportsCancellation = true;
      this.databaseInfoBackgroundWorker.DoWork += new DoWorkEventHandler(databaseInfoBackgroundWorker_DoWork);
      this.databaseInfoBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(databaseInfoBackgroundWorker_RunWorkerCompleted);

      this.fileLocationBackgroundWorker = new BackgroundWorker();
      this.fileLocationBackgroundWorker.WorkerSupportsCancellation = true;
      this.fileLocationBackgroundWorker.DoWork += new DoWorkEventHandler(fileLocationBackgroundWorker_DoWork);
      this.fileLocationBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fileLocationBackgroundWorker_RunWorkerCompleted);
    }

    public override System.Windows.Forms.Control View
    {
      get
      {
        // The view is created once and linked back to this presenter so it can call into it.
        if (this.view == null)
        {
          this.view = new AttachDatabaseView();
          this.view.Presenter = this;
        }

        return this.view;
      }
    }

    public void FireModifiedEvent()
    {
      // The page counts as modified exactly when at least one database is listed.
      if (this.view.ViewModel.Count > 0)
        OnModified(true);
      else
        OnModified(false);
    }

    public void ChangeFileLocation(DatabaseFileInfo fileInfo)
    {
      // Changing a path while any run or check is in progress is ignored, so a running worker
      // never sees its file list change.
      if (this.actionExecutor.IsRunning || this.databaseInfoBackgroundWorker.IsBusy || this.fileLocationBackgroundWorker.IsBusy)
        return;

      // The dialog starts in the folder of the file's current location, or in the last picked
      // folder when the location is empty.
      var browser = new DevControls.FolderBrowserForm(new SqlFolderBrowserProvider(this.ConnectionSupport), String.IsNullOrEmpty(fileInfo.Location) ?
        this.lastSelectedPath : System.IO.Path.GetDirectoryName(fileInfo.Location));
      browser.ShowFiles = true;
      // Data files are limited to .mdf, while other file types may pick .ldf, .ndf or any file.
      if (fileInfo.Type == DatabaseFileTypes.Data)
      {
        browser.Filter = "Database Files (*.mdf)|*.mdf";
      }
      else
      {
        browser.Filter = "Log Files (*.ldf)|*.ldf|Secondary Database Files (*.ndf)|*.ndf|All files (*.*)|*.*";
      }
      if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        fileInfo.Location = browser.SelectedFile;
        // A file picked in the browser is marked Exists directly, with no background check, and
        // its status message is cleared to match.
        fileInfo.Status = FileStatus.Exists;
        InitializeStatusMessage(fileInfo);
        OnModified(true);
      }
    }

    public void CheckDatabase(AttachDatabaseInfo databaseInfo)
    {
    }

    public void CheckFileLocation(DatabaseFileInfo fileInfo)
    {
      CheckFileLocation(new List<DatabaseFileInfo> { fileInfo });
    }

    public void CheckFileLocation(List<DatabaseFileInfo> fileInfo)
    {
      // The wait indicator is ended in fileLocationBackgroundWorker_RunWorkerCompleted, so it is
      // shown on every path, including cancellation.
      // RunWorkerAsync throws if the worker is already busy, so a request made while a check runs
      // waits and is started when that check completes.
      if (this.fileLocationBackgroundWorker.IsBusy)
      {
        if (this.pendingFileLocationCheck == null)
          this.pendingFileLocationCheck = new List<DatabaseFileInfo>();
        if (fileInfo != null)
          this.pendingFileLocationCheck.AddRange(fileInfo);
        return;
      }
      WaitControlExtension.BeginWaiting(this.view);
      this.fileLocationBackgroundWorker.RunWorkerAsync(fileInfo);
      OnModified(true);
    }

    public void AddDatabaseInfo()
    {
      // Picking files is refused while an attach run or a file read is in progress, because the
      // read worker cannot start twice.
      if (this.actionExecutor.IsRunning || this.databaseInfoBackgroundWorker.IsBusy)
        return;

      var browser = new DevControls.FolderBrowserForm(new SqlFolderBrowserProvider(this.ConnectionSupport) { DefaultIsDataDirectory = true },
        this.lastSelectedPath);
      browser.AllowCreate = true;
      browser.ShowFiles = true;
      browser.Filter = "Database Files (*.mdf)|*.mdf|All files (*.*)|*.*";
      if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        string[] databaseFiles = null;
        if (!String.IsNullOrEmpty(browser.SelectedPath))
        {
          this.lastSelectedPath = browser.SelectedPath;
        }
        // A multi-selection wins over a single SelectedFile; with neither, nothing is read.
        if (browser.SelectedFiles != null)
        {
          databaseFiles = browser.SelectedFiles;
        }
        else if (!String.IsNullOrEmpty(browser.SelectedFile))
        {
          databaseFiles = new string[] { browser.SelectedFile };
        }

        if (databaseFiles != null)
        {
          // The wait indicator started here is ended in
          // databaseInfoBackgroundWorker_RunWorkerCompleted.
          this.view.BeginWaiting();
          this.databaseInfoBackgroundWorker.RunWorkerAsync(databaseFiles);
        }
      }
    }

    public override void ExecuteActions()
    {
      if (!this.CanExecute())
        return;

      base.ExecuteActions();
      ICollection<IScriptGenerator> scriptGenerators = new List<IScriptGenerator>();
      foreach (AttachDatabaseInfo info in this.view.ViewModel)
      {
        // Only Waiting or Error entries are queued, so databases already attached with Success are
        // not attached again on a rerun.
        if (info.Status == OperationStatus.Waiting || info.Status == OperationStatus.Error)
        {
          info.Status = OperationStatus.Executing;
          scriptGenerators.Add(new AttachDatabaseScriptGenerator(info, info.AttachAs));
        }
      }

      if (scriptGenerators.Count > 0)
      {
        // The view is refreshed so the Executing status is shown before the executor starts.
        this.view.Refresh();
        this.view.DisableEditable();

        this.actionExecutor.Execute(scriptGenerators, this.ConnectionSupport);
      }
    }

    public override void CancelAction()
    {
      // Each running job only gets a cancel request, and this returns at once; results arrive
      // later through the completion handlers.
      if (this.fileLocationBackgroundWorker.IsBusy)
      {
        this.fileLocationBackgroundWorker.CancelAsync();
      }
      if (this.databaseInfoBackgroundWorker.IsBusy)
      {
        this.databaseInfoBackgroundWorker.CancelAsync();
      }
      if (this.actionExecutor.IsRunning)
      {
        this.actionExecutor.Cancel();
      }
    }

    public override string GetScript()
    {
      // This guard also keeps the trailing-newline trim below from running on an empty builder,
      // where the length would go negative.
      if (this.view.ViewModel.Count == 0)
        return String.Empty;

      StringBuilder builder = new StringBuilder();
      foreach (AttachDatabaseInfo info in this.view.ViewModel)
      {
        AttachDatabaseScriptGenerator generator = new AttachDatabaseScriptGenerator(info, info.AttachAs);
        builder.AppendLine(generator.Generate(this.ConnectionSupport.ServerInformation));
      }
      // AppendLine leaves a newline after the last script, and this strips it. For example,
      // "A\r\nB\r\n" becomes "A\r\nB".
      builder.Remove(builder.Length - Environment.NewLine.Length, Environment.NewLine.Length);
      return builder.ToString();
    }

    protected override bool CanExecuteAction()
    {
      return this.CanExecute();
    }

    protected override void OnExecutionDone(bool hasObjectsToAction = false)
    {
      // After a run, editing stays open only if some database failed, so the user can change its
      // files and retry; otherwise the page stays locked.
      if (this.view.ViewModel.Any(info => info.Status == OperationStatus.Error))
        this.view.EnableEditable();
      else
        this.view.DisableEditable();

      base.OnExecutionDone(hasObjectsToAction);
    }

    private bool CanExecute()
    {
      // Execution needs every file of every listed database to be Exists, no job running, and at
      // least one database; an empty list returns false.
      foreach (AttachDatabaseInfo databaseInfo in this.view.ViewModel)
      {
        foreach (DatabaseFileInfo fileInfo in databaseInfo.DatabaseFiles)
        {
          if (fileInfo.Status != FileStatus.Exists)
            return false;
        }
      }

      if (this.actionExecutor.IsRunning || this.databaseInfoBackgroundWorker.IsBusy || this.fileLocationBackgroundWorker.IsBusy)
        return false;

      return this.view.ViewModel.Count > 0;
    }

    private void actionExecutor_Started(object sender, Shell.EventArgs<MultiActionResult> e)
    {
      AttachDatabaseScriptGenerator generator = (AttachDatabaseScriptGenerator)e.Value.ScriptGenerator;
      DatabaseFilesInfo dbInfo = generator.DatabaseInfo;
      // The generator was built from the view-model entry itself, so reference equality finds it.
      this.view.ViewModel.First(m => m == dbInfo).Status = OperationStatus.Active;
      this.view.Refresh();
    }

    private void actionExecutor_Executed(object sender, Shell.EventArgs<MultiActionResult> e)
    {
      AttachDatabaseScriptGenerator generator = (AttachDatabaseScriptGenerator)e.Value.ScriptGenerator;
      DatabaseFilesInfo dbInfo = generator.DatabaseInfo;
      AttachDatabaseInfo info = this.view.ViewModel.First(m => m == dbInfo);
      if (e.Value.Exception == null)
      {
        info.Status = OperationStatus.Success;
        // Each successful attach starts a refresh of the connection's object tree when a data
        // connection exists.
        if (this.ConnectionSupport.DataConnection != null)
          this.ConnectionSupport.DataConnection.NestedHierarchy.StartRefresh(null);
      }
      else
      {
        info.Status = OperationStatus.Error;
        info.ErrorMessage = e.Value.Exception.Message;
      }

      this.view.Refresh();
      // Once every entry has finished with Success or Error, editing is re-enabled and the
      // executed event is raised; OnExecutionDone may lock it again afterwards.
      if (this.view.ViewModel.All(info1 => info1.Status == OperationStatus.Error || info1.Status == OperationStatus.Success))
      {
        this.view.EnableEditable();
        OnActionExecuted();
      }
    }

    private void actionExecutor_Done(object sender, System.EventArgs e)
    {
      this.OnExecutionDone();
    }

    private void databaseInfoBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      String[] databaseFiles = (String[])e.Argument;
      IList<DatabaseFilesInfo> databaseFilesInfos = new List<DatabaseFilesInfo>(databaseFiles.Length);
      foreach (String databaseFile in databaseFiles)
      {
        // Cancellation is checked before each file and again after the loop, so a cancel between
        // reads stops before the next file is read.
        if (this.databaseInfoBackgroundWorker.CancellationPending)
        {
          e.Cancel = true;
          return;
        }
        databaseFilesInfos.Add(DatabaseInfoProvider.GetDatabaseInfoByFile(databaseFile, this.ConnectionSupport));
      }
      if (this.databaseInfoBackgroundWorker.CancellationPending)
      {
        e.Cancel = true;
        return;
      }
      // The result holds one entry per selected file, in selection order.
      e.Result = databaseFilesInfos;
    }

    private void databaseInfoBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // A closed view is not touched at all.
      if (this.view.Disposing || this.view.IsDisposed)
        return;

      this.view.EndWaiting();
      if (e.Cancelled)
        return;

      if (e.Error != null)
      {
        Shell.ServiceManager.Messages.ShowError(this.view.ParentForm, e.Error);
        return;
      }
      foreach (DatabaseFilesInfo databaseFilesInfo in (IList<DatabaseFilesInfo>)e.Result)
      {
        // Non-.mdf files, and .mdf files whose name or owner came back empty, are reported one by
        // one and skipped, while the other files are still added.
        if (databaseFilesInfo.IsMdf)
        {
          if (String.IsNullOrEmpty(databaseFilesInfo.Name) || String.IsNullOrEmpty(databaseFilesInfo.Owner))
          {
            Shell.ServiceManager.Messages.ShowError(this.view.ParentForm, MsSqlSR.AttachDatabaseMdfFileReadError);
            continue;
          }
          foreach (DatabaseFileInfo fileInfo in databaseFilesInfo.Files)
          {
            // Status messages are set before the entry is added, so the files show their existence
            // state at once.
            InitializeStatusMessage(fileInfo);
          }
          this.view.ViewModel.Add(new AttachDatabaseInfo(databaseFilesInfo));
        }
        else
        {
          Shell.ServiceManager.Messages.ShowError(this.view.ParentForm, MsSqlSR.AttachDatabaseFileIsNotMdf);
        }
      }

      this.view.Refresh();
      // Modified is raised even when every file was rejected.
      OnModified(true);
    }

    private void fileLocationBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      List<DatabaseFileInfo> dbInfo = (List<DatabaseFileInfo>)e.Argument;
      foreach (var info in dbInfo)
      {
        // CheckFileExist updates each file's Status, and the message is derived from it on this
        // background thread; no cancellation check happens between files.
        DatabaseInfoProvider.CheckFileExist(info, this.ConnectionSupport);
        InitializeStatusMessage(info);
      }
    }

    private static void InitializeStatusMessage(DatabaseFileInfo fileInfo)
    {
      switch (fileInfo.Status)
      {
        // NotFound and DirectoryNotFound get their own messages, and Exists clears the message.
        case FileStatus.NotFound:
          fileInfo.StatusMessage = MsSqlSR.AttachDatabaseFileNotExists;
          break;
        case FileStatus.DirectoryNotFound:
          fileInfo.StatusMessage = MsSqlSR.AttachDatabaseDirectoryNotExists;
          break;
        case FileStatus.Exists:
          fileInfo.StatusMessage = null;
          break;
        default:
          // Any other status throws; inside the worker this surfaces as e.Error and is shown to
          // the user.
          throw new InvalidOperationException("Unknown the status of database file.");
      }
    }

    private void fileLocationBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (this.view.Disposing || this.view.IsDisposed)
        return;

      this.view.EndWaiting();
      if (e.Cancelled)
        return;

      // On success the view is refreshed to show the updated statuses, and on failure the error is
      // shown.
      if (e.Error == null)
        this.view.Refresh();
      else
        Shell.ServiceManager.Messages.ShowError(this.view.ParentForm, e.Error);

      OnModified(true);
      // The queue is detached before the restart so that requests arriving during the restarted
      // check go into a fresh list. The worker is no longer busy here, so the queued batch starts
      // at once, and a file queued twice is checked twice.
      List<DatabaseFileInfo> pending = this.pendingFileLocationCheck;
      this.pendingFileLocationCheck = null;
      if (pending != null)
        CheckFileLocation(pending);
    }
  }
}
