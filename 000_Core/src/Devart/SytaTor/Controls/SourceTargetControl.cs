using System;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// The source and target of a comparison (001's data compare connections page): for each side a connection of the
  /// studio's connection list and a database, which the connection's database list offers once it is open (a
  /// connection that does not open is reported and offers none). A side is valid with a connection and a database;
  /// PropertyChanged follows each change. No projects pane is shown.
  /// </summary>
  public class SourceTargetControl : UserControl
  {
    private readonly GroupBox source = new GroupBox { Name = "source", Bounds = new System.Drawing.Rectangle(0, 0, 240, 150) };
    private readonly GroupBox target = new GroupBox { Name = "target", Bounds = new System.Drawing.Rectangle(245, 0, 240, 150) };
    private readonly ComboBox sourceConnection = new ComboBox { Name = "sourceConnection", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Dock = DockStyle.Top };
    private readonly ComboBox targetConnection = new ComboBox { Name = "targetConnection", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Dock = DockStyle.Top };
    private readonly ComboBox sourceSchema = new ComboBox { Name = "sourceSchema", Dock = DockStyle.Top };
    private readonly ComboBox targetSchema = new ComboBox { Name = "targetSchema", Dock = DockStyle.Top };

    public SourceTargetControl()
    {
      foreach (var side in new[] { Tuple.Create(source, sourceConnection, sourceSchema), Tuple.Create(target, targetConnection, targetSchema) })
      {
        side.Item1.Controls.AddRange(new Control[] { side.Item3, new Label { Text = "Database:", Dock = DockStyle.Top, Height = 18 }, side.Item2, new Label { Text = "Connection:", Dock = DockStyle.Top, Height = 18 } });
        ComboBox connection = side.Item2, schema = side.Item3;
        connection.SelectedIndexChanged += (s, e) => ConnectionChanged(connection, schema);
        schema.TextChanged += (s, e) => OnPropertyChanged();
      }
      Controls.AddRange(new Control[] { target, source });
      MinimumSize = new System.Drawing.Size(target.Right, target.Bottom);
      var connections = ServiceManager.GetService<IDataConnectionService>();
      if (connections != null)
        foreach (IDataConnection connection in connections.GetConnections())
        {
          sourceConnection.Items.Add(connection);
          targetConnection.Items.Add(connection);
        }
    }

    public event EventHandler PropertyChanged;

    public string SourceCaption
    {
      get { return source.Text; }
      set { source.Text = value; }
    }

    public string TargetCaption
    {
      get { return target.Text; }
      set { target.Text = value; }
    }

    public bool ShowProjectsPane { get; set; }

    public IDataConnection SourceConnection
    {
      get { return (IDataConnection)sourceConnection.SelectedItem; }
      set { Select(sourceConnection, value); }
    }

    public IDataConnection TargetConnection
    {
      get { return (IDataConnection)targetConnection.SelectedItem; }
      set { Select(targetConnection, value); }
    }

    public string SourceSchema
    {
      get { return sourceSchema.Text; }
      set { sourceSchema.Text = value; }
    }

    public string TargetSchema
    {
      get { return targetSchema.Text; }
      set { targetSchema.Text = value; }
    }

    public bool SourceValid
    {
      get { return SourceConnection != null && !string.IsNullOrEmpty(SourceSchema); }
    }

    public bool TargetValid
    {
      get { return TargetConnection != null && !string.IsNullOrEmpty(TargetSchema); }
    }

    private static void Select(ComboBox list, IDataConnection connection)
    {
      if (connection != null && !list.Items.Contains(connection))
        list.Items.Add(connection);
      list.SelectedItem = connection;
    }

    /// <summary>Opens the side's connection and offers its databases, its own database first taken where none is typed.</summary>
    private void ConnectionChanged(ComboBox connection, ComboBox schema)
    {
      schema.Items.Clear();
      var selected = (IDataConnection)connection.SelectedItem;
      if (selected != null)
        try
        {
          selected.ConnectionSupport.Open();
          schema.Items.AddRange(selected.ConnectionSupport.GetDatabaseNames(false).Cast<object>().ToArray());
          if (string.IsNullOrEmpty(schema.Text))
            schema.Text = selected.ConnectionSupport.Database;
        }
        catch (Exception ex)
        {
          ServiceManager.Messages.ShowError(this, ex);
        }
      OnPropertyChanged();
    }

    private void OnPropertyChanged()
    {
      EventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
