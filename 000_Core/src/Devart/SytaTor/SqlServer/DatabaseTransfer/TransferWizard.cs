using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.Data.SqlServer;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Wizards;
using Devart.SytaTor.Wizards;
using Microsoft.Win32;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>
  /// The copy database wizard: the source and target connections, the databases to copy or move and their names on
  /// the target, the shared folder and proxies, the logins, the error options; then the copy task runs with progress.
  /// </summary>
  internal class TransferWizard : SytaTorWizard
  {
    private readonly StringBuilder finishMessage = new StringBuilder();
    private TransferDatabaseTask task;
    private MruList customTemplates;

    public TransferWizard()
    {
      TransferInfo = new TransferDatabasesInfo();
      Provider = Constants.SqlProviderId;
    }

    /// <summary>What the copy does: the connections, databases, proxies, logins and error handling.</summary>
    public TransferDatabasesInfo TransferInfo { get; private set; }

    /// <summary>The databases chosen before the wizard opened (from the database explorer), or null.</summary>
    public List<string> SelectedDatabases { get; set; }

    /// <summary>Whether source and target are the same server, so that no shared folder and no agent job are needed.</summary>
    public bool IsSameServer { get; set; }

    public IDataConnectionSupport SourceConnectionSupport
    {
      get { return TransferInfo.SourceConnection; }
      set { TransferInfo.SourceConnection = value; ConnectionSupport = value; }
    }

    public IDataConnectionSupport TargetConnectionSupport
    {
      get { return TransferInfo.TargetConnection; }
      set { TransferInfo.TargetConnection = value; }
    }

    /// <summary>The last templates the wizard loaded or saved, kept under the wizard's node of the user's registry.</summary>
    public MruList CustomTemplates
    {
      get
      {
        if (customTemplates == null)
        {
          customTemplates = new MruList { MaxCount = 4, ItemName = "File" };
          using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Dialogs\" + GetType().Name))
            if (key != null)
              customTemplates.LoadFromRegistry(key, "CustomTemplates");
        }
        return customTemplates;
      }
    }

    /// <summary>Whether the copy's settings came from a loaded project (its logins mode is then kept).</summary>
    public bool TransferInfoLoadedFromTemplate { get; private set; }

    /// <summary>Loads a saved copy database project into the copy's settings (the Load Project control's handler); false when it cannot be read.</summary>
    public bool LoadTemplate(string fileName)
    {
      try
      {
        new DbTransferTemplate(TransferInfo).LoadFromFile(fileName);
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Xml.XmlException || e is FormatException)
      {
        MessageBox.Show(e.Message, Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
      TransferInfoLoadedFromTemplate = true;
      CustomTemplates.AddItem(fileName);
      return true;
    }

    /// <summary>True when both connections name the same server (their data sources, whatever their case).</summary>
    public static bool CheckIsSameServer(IDataConnectionSupport source, IDataConnectionSupport target)
    {
      if (source == null || target == null)
        return false;
      return string.Equals(ServerName(source), ServerName(target), StringComparison.OrdinalIgnoreCase);
    }

    private static string ServerName(IDataConnectionSupport connectionSupport)
    {
      string server = new SqlConnectionStringBuilder(connectionSupport.ConnectionString).DataSource ?? string.Empty;
      server = server.Trim();
      if (server.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
        server = server.Substring(4);
      string host = server.Split('\\', ',')[0];
      if (host == "." || host == "(local)" || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) || host == "127.0.0.1")
        server = Environment.MachineName + server.Substring(host.Length);
      return server;
    }

    /// <summary>A shared folder is a network path (\\server\share...) whose characters a path may hold.</summary>
    public static bool ValidateSharedFolder(string path)
    {
      if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        return false;
      return path.StartsWith(@"\\", StringComparison.Ordinal);
    }

    protected override void RegisterPages()
    {
      RegisterPage(typeof(SelectConnectionsPage), "PageSelectConnections", "Select Connections", "Select the source and target connections.");
      RegisterPage(typeof(SelectDatabasesPage), "PageSelectDatabases", "Select Databases", "Select the databases to copy or move.");
      RegisterPage(typeof(TargetDatabasesPage), "PageTargetDatabases", "Target Databases", "Set the databases' names and files on the target server.");
      RegisterPage(typeof(TransferSettingsPage), "PageTransferSettings", "Transfer Settings", "Set the shared folder and the accounts the copy runs under.");
      RegisterPage(typeof(CopyLoginsPage), "PageCopyLogins", "Copy Logins", "Select the logins to copy to the target server.");
      RegisterPage(typeof(TransferErrorOptionsPage), "PageErrorOptions", "Error Options", "Set what happens on an error.");
      RegisterPage(typeof(ProgressPage), "PageProgress", "Copying Databases", "The databases are being copied.");
      RegisterPage(typeof(TransferFinishPage), "PageFinish", "Finish", "The copy has finished.");
    }

    /// <summary>The shared folder and proxies serve only a copy between two servers.</summary>
    protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
    {
      if (candidateId == "PageTransferSettings" && IsSameServer)
        return false;
      return base.CanShowPage(forward, currentPageId, candidateId);
    }

    protected override UISequenceSteps GetUISequenceStep(string pageId)
    {
      return pageId == "PageProgress" ? UISequenceSteps.NonCountablePage : base.GetUISequenceStep(pageId);
    }

    protected override bool IsAsynchronous
    {
      get { return true; }
    }

    /// <summary>Runs the copy task; each step's news goes to the progress page, each error is answered by the chosen error mode.</summary>
    protected override void DoExecuteInternal()
    {
      finishMessage.Length = 0;
      task = new TransferDatabaseTask(TransferInfo);
      task.ExecutionProgress += OnTaskProgress;
      task.ErrorOccured += OnTaskError;
      try
      {
        task.Run();
      }
      finally
      {
        task.ExecutionProgress -= OnTaskProgress;
        task.ErrorOccured -= OnTaskError;
      }
    }

    private void OnTaskProgress(object sender, TaskExecutionProgressEventArgs e)
    {
      var args = new WizardProgressEventArgs(e.TransferProgress, e.TransferDescription, e.OperationProgress, e.OperationDescription);
      ((ISynchronizeInvoke)ServiceManager.AsyncOperations.Target).Invoke(new MethodInvoker(delegate { OnProgress(args); }), null);
    }

    private void OnTaskError(object sender, TaskErrorOccurredEventArgs e)
    {
      finishMessage.AppendLine(e.Message);
      switch (TransferInfo.ErrorHandling.HandlingType)
      {
        case ErrorHandlingMode.Abort:
          e.UserAction = ErrorAction.Abort;
          break;
        case ErrorHandlingMode.Normal:
          DialogResult answer = DialogResult.Yes;
          ((ISynchronizeInvoke)ServiceManager.AsyncOperations.Target).Invoke(new MethodInvoker(delegate
          {
            answer = MessageBox.Show(e.Message + Environment.NewLine + Environment.NewLine + "Continue the copy?", Name, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
          }), null);
          e.UserAction = answer == DialogResult.Yes ? ErrorAction.Continue : ErrorAction.Abort;
          break;
        default:
          e.UserAction = ErrorAction.Continue;
          break;
      }
    }

    protected override void SetResultMessages()
    {
      wizardResult.Summary = task != null ? task.Status.ToString() : string.Empty;
      wizardResult.Description = finishMessage.ToString();
    }
  }
}
