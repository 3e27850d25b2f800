using System;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The window that saves a database's schema as a scripts folder or a snapshot (IDataSourceExportForm), which 002's
  /// provider module resolves from the provider's comparison container for its NewSchemaSnapshot and
  /// CreateScriptsFolderOrSnapshot commands (registered by Compare.IocModuleRegistration). No file held it: a plain
  /// Windows Forms window. Create reads the kinds a scripts folder side is read back as through the provider's object
  /// describer (IDbObjectDescriber, as 001's backup reads a database) and writes one create script an object. The
  /// snapshot's file format is in no file, so a snapshot is refused.
  /// </summary>
  public class DataSourceExportForm : Form, IDataSourceExportForm
  {
    private static readonly string[] Kinds = { "Table", "View", "Procedure", "Function", "Trigger" };

    private readonly IIocContainer container;
    private readonly Label source = new Label { Dock = DockStyle.Top, Height = 40 };
    private readonly RadioButton scriptsFolder = new RadioButton { Text = "Scripts folder", Dock = DockStyle.Top, Checked = true };
    private readonly RadioButton snapshot = new RadioButton { Text = "Snapshot", Dock = DockStyle.Top };
    private readonly TextBox path = new TextBox { Name = "path", Dock = DockStyle.Top };
    private IDataConnection connection;
    private string database;

    public DataSourceExportForm(IIocContainer container)
    {
      this.container = container;
      Size = new System.Drawing.Size(460, 220);
      StartPosition = FormStartPosition.CenterScreen;
      var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
      var close = new Button { Text = "Close" };
      var create = new Button { Name = "create", Text = "Create" };
      close.Click += (s, e) => Close();
      create.Click += (s, e) => Create();
      buttons.Controls.AddRange(new Control[] { close, create });
      Controls.AddRange(new Control[] { path, new Label { Text = "Path:", Dock = DockStyle.Top }, snapshot, scriptsFolder, source, buttons });
    }

    public IHelpContext HelpContext { get; set; }

    public string Caption
    {
      get { return Text; }
      set { Text = value; }
    }

    public StorageTypes Type
    {
      get { return snapshot.Checked ? StorageTypes.SchemaSnapshot : StorageTypes.ScriptsFolder; }
    }

    public void InitFromDb(IDataConnection connection, string database, StorageTypes type)
    {
      this.connection = connection;
      this.database = database;
      Caption = type == StorageTypes.SchemaSnapshot ? SR.NewSchemaSnapshotCmdText : SR.CreateScriptsFolderOrSnapshotCmdText;
      source.Text = "Source: " + (connection == null ? "(no connection)" : connection.Name) + Environment.NewLine + "Database: " + database;
      snapshot.Checked = type == StorageTypes.SchemaSnapshot;
    }

    void IWindow.Activate()
    {
      Show();
      Activate();
    }

    public void ShowNoActivate()
    {
      Show();
    }

    bool IWindow.Close()
    {
      Close();
      return IsDisposed || !Visible;
    }

    /// <summary>Writes the database's objects into the folder, one create script an object.</summary>
    private void Create()
    {
      if (connection == null)
      {
        ServiceManager.Messages.ShowWarning(this, ProviderSR.ErrorWizardNoConnection, DbStringsRes.ManageConnectionsItem);
        return;
      }
      try
      {
        if (Type != StorageTypes.ScriptsFolder)
          throw new NotSupportedException("The schema snapshot's file format is in no file of the tree.");
        Directory.CreateDirectory(path.Text);
        IDbObjectDescriber describer = container.Resolve<IDbObjectDescriber>();
        describer.ConnectionSupport = connection.ConnectionSupport;
        describer.DatabaseName = database;
        describer.ForceRefresh = true;
        IOptionGroup options = container.Resolve<ISchemaComparisonOptions>();
        foreach (string kind in Kinds)
        {
          describer.GroupName = kind;
          describer.Invoke();
          foreach (IDbObject dbObject in describer.DescribedObjects)
            File.WriteAllText(Path.Combine(path.Text, dbObject.SchemaName + "." + dbObject.Name + "." + kind + ".sql"), dbObject.GetDdlText(options));
        }
      }
      catch (Exception e)
      {
        ServiceManager.Messages.ShowError(this, e);
      }
    }
  }
}
