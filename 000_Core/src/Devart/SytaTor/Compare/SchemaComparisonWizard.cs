using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.Comparison.Data;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// The schema comparison wizard of a provider's comparison container (ISchemaComparisonWizard, made by the comparison
  /// service's "SchemaComparisonWizard" too): 054's package command sets its Comparison, it and 001's project command
  /// the source connection and database (SourceDataConnectionSupport, SourceSchema). No file held it: a plain Windows
  /// Forms window. Its sides are scripts folders (ScriptFolderMetadataProvider), read under the database named and the
  /// source connection's default schema; a database side needs a reader of a database into objects, which is in no file. Compare lists the compared objects
  /// with their states and shows the synchronization script that brings the target to the source.
  /// </summary>
  public class SchemaComparisonWizard : Form, ISchemaComparisonWizard
  {
    private readonly IIocContainer container;
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
    private readonly TextBox source = new TextBox { Name = "source", Dock = DockStyle.Top };
    private readonly TextBox target = new TextBox { Name = "target", Dock = DockStyle.Top };
    private readonly TextBox database = new TextBox { Name = "database", Dock = DockStyle.Top };
    private readonly ListView objects = new ListView { Name = "objects", View = View.Details, Dock = DockStyle.Fill, FullRowSelect = true };
    private readonly TextBox script = new TextBox { Name = "script", Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Bottom, Height = 220, ReadOnly = true };
    private bool compared;

    public SchemaComparisonWizard(IIocContainer container)
    {
      this.container = container;
      Name = "SchemaComparisonWizard";
      Text = "Schema Comparison";
      Size = new System.Drawing.Size(720, 600);
      StartPosition = FormStartPosition.CenterScreen;
      script.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9);
      objects.Columns.Add("Type", 100);
      objects.Columns.Add("Object", 300);
      objects.Columns.Add("State", 120);
      var compare = new Button { Name = "compare", Text = "Compare", Dock = DockStyle.Top };
      compare.Click += (s, e) =>
      {
        try { Compare(); }
        catch (System.Exception ex) { ServiceManager.Messages.ShowError(this, ex); }
      };
      var sides = new Panel { Dock = DockStyle.Top, Height = 150 };
      sides.Controls.AddRange(new Control[] { compare, database, new Label { Text = "Database:", Dock = DockStyle.Top, Height = 18 }, target,
        new Label { Text = "Target scripts folder:", Dock = DockStyle.Top, Height = 18 }, source, new Label { Text = "Source scripts folder:", Dock = DockStyle.Top, Height = 18 } });
      Controls.AddRange(new Control[] { objects, script, sides });
    }

    public string Caption
    {
      get { return Text; }
    }

    public IWizardPage CurrentPage
    {
      get { return null; }
    }

    public void SetButtonsState(WizardButtons buttons, bool enabled)
    {
    }

    public WizardResult Execute()
    {
      ShowDialog();
      return new WizardResult { State = compared ? WizardResultState.Finish : WizardResultState.Canceled };
    }

    public bool IsPropertySupported(string propertyName)
    {
      return propertyName == "Comparison" || propertyName == "SourceDataConnectionSupport" || propertyName == "SourceSchema" || propertyName == "Project";
    }

    public object GetProperty(string propertyName)
    {
      object value;
      return properties.TryGetValue(propertyName, out value) ? value : null;
    }

    public void SetProperty(string propertyName, object value)
    {
      properties[propertyName] = value;
      if (propertyName == "SourceSchema")
        database.Text = (string)value;
    }

    /// <summary>Compares the target folder with the source folder, lists the pairs and writes the synchronization script.</summary>
    private void Compare()
    {
      var comparison = (ISchemaComparison)GetProperty("Comparison") ?? container.Resolve<ISchemaComparison>();
      if (comparison.Options == null)
        comparison.Options = container.Resolve<ISchemaComparisonOptions>();
      comparison.SourceProvider = Folder(source.Text);
      comparison.TargetProvider = Folder(target.Text);
      IComparisonResult result = comparison.Compare(CancellationToken.None);
      objects.Items.Clear();
      foreach (IComparisonObject pair in result.ComparisonObjects)
      {
        IDbObject dbObject = pair.Source ?? pair.Target;
        objects.Items.Add(new ListViewItem(new[] { dbObject.ObjectType, dbObject.SchemaName + "." + dbObject.Name, pair.State.ToString() }));
      }
      var writer = new StringWriter();
      ComparisonService.WriteScript(writer, result.ComparisonObjects, comparison.Options, false);
      script.Text = writer.ToString();
      compared = true;
    }

    private IMetadataProvider Folder(string path)
    {
      var side = container.Resolve<IScriptFolderMetadataProvider>();
      side.FolderPath = path;
      side.SchemaName = database.Text;
      var connectionSupport = GetProperty("SourceDataConnectionSupport") as IDataConnectionSupport;
      if (connectionSupport != null)
        side.SetServerInformation(connectionSupport.ServerInformation);
      return side;
    }
  }
}
