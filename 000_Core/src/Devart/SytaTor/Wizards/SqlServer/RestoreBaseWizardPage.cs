using Devart.Shell;
using Devart.SytaTor.DbObjects.SqlServer;
using sytaTor.SqlServer.DatabaseManagement.RestoreDatabase;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>The base of the restore wizard's pages: a wizard page that reaches the connection its wizard restores on.</summary>
  public class RestoreBaseWizardPage : WizardPage
  {
    public RestoreBaseWizardPage()
    {
    }

    public RestoreBaseWizardPage(IWizard wizard) : base(wizard)
    {
    }

    /// <summary>The wizard's connection (the server the database is restored on).</summary>
    protected IDataConnectionSupport ConnectionSupport
    {
      get
      {
        SytaTorWizard wizard = Wizard as SytaTorWizard;
        return wizard != null ? wizard.ConnectionSupport : null;
      }
      set { ((SytaTorWizard)Wizard).ConnectionSupport = value; }
    }

    /// <summary>The database restored from (the restore settings' source).</summary>
    protected string SourceDatabaseName
    {
      get { return Settings.SourceDatabaseName; }
      set { Settings.SourceDatabaseName = value; }
    }

    /// <summary>The database restored to (the restore settings' target).</summary>
    protected string TargetDatabaseName
    {
      get { return Settings.TargetDatabaseName; }
      set { Settings.TargetDatabaseName = value; }
    }

    /// <summary>The source database as the server described it (the restore wizard keeps it).</summary>
    protected SqlDatabase SourceDatabase
    {
      get { return ((SqlRestoreWizard)Wizard).database; }
      set { ((SqlRestoreWizard)Wizard).database = value; }
    }

    /// <summary>The server's folder for new data files (the restore wizard keeps it).</summary>
    protected string DefaultDataFolder
    {
      get { return ((SqlRestoreWizard)Wizard).DefaultDataFolder; }
      set { ((SqlRestoreWizard)Wizard).DefaultDataFolder = value; }
    }

    /// <summary>The server's folder for new log files (the restore wizard keeps it).</summary>
    protected string DefaultLogFolder
    {
      get { return ((SqlRestoreWizard)Wizard).DefaultLogFolder; }
      set { ((SqlRestoreWizard)Wizard).DefaultLogFolder = value; }
    }

    /// <summary>Whether the page is shown again after the wizard has run its restore once.</summary>
    protected bool IsRepeating
    {
      get { return ((Wizard)Wizard).ExecutionStarted; }
    }

    /// <summary>The folder where a restored file of that kind goes: the log folder for logs, the data folder for the rest.</summary>
    internal string GetDefaultFolder(DatabaseFileType fileType)
    {
      return fileType == DatabaseFileType.LogFile ? DefaultLogFolder : DefaultDataFolder;
    }

    /// <summary>A tail-log backup can be taken when the database is restored over itself and is online on the server.</summary>
    protected bool CanTakeTailLog()
    {
      SqlDatabase database = SourceDatabase;
      return database != null && !database.IsOffline && !database.IsRestoring
        && string.Equals(SourceDatabaseName, TargetDatabaseName, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>What the restore wizard restores (its WizardPropertyRestoreSettings property), shared by its pages.</summary>
    internal SqlRestoreSettings Settings
    {
      get
      {
        Wizard wizard = Wizard as Wizard;
        return wizard != null ? wizard.GetProperty("WizardPropertyRestoreSettings") as SqlRestoreSettings : null;
      }
    }
  }
}
