using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;

namespace h11OoXksYUtthldFZs
{
  /// <summary>
  /// The Mercurial repository editor of the repository dialog: the remote repository's address,
  /// the database scripts folder and the repository's name, bound to its view model.
  /// </summary>
  internal class EditorForType5 : ScalableControl, Nw43kaEU4kxEth0OvB.IViewModelHolder
  {
    private readonly MercurialConnectionViewModel viewModel;

    public EditorForType5(IIocContainer container)
    {
      viewModel = new MercurialConnectionViewModel(container);
      var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
      AddRow(layout, "Server URI:", "serverUri", viewModel, "ServerUri");
      AddRow(layout, "Database folder:", "databaseFolder", viewModel.DatabaseFolderViewModel, "Folder");
      AddRow(layout, "Repository name:", "repositoryName", viewModel.NameViewModel, "Name");
      Controls.Add(layout);
    }

    public ConnectionTesting.ConnectionViewModelBase ViewModel
    {
      get { return viewModel; }
    }

    /// <summary>Adds a captioned text box whose text is bound to the source's property.</summary>
    internal static TextBox AddRow(TableLayoutPanel layout, string caption, string name, object source, string property)
    {
      var box = new TextBox { Name = name, Dock = DockStyle.Fill };
      box.DataBindings.Add("Text", source, property, true, DataSourceUpdateMode.OnPropertyChanged);
      layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
      layout.Controls.Add(box);
      return box;
    }
  }
}
