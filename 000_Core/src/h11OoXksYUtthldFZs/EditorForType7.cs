using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;

namespace h11OoXksYUtthldFZs
{
  /// <summary>
  /// The command line repository editor of the repository dialog: the configuration that names
  /// the commands, the database scripts folder and the repository's name, bound to its view model.
  /// </summary>
  internal class EditorForType7 : ScalableControl, Nw43kaEU4kxEth0OvB.IViewModelHolder
  {
    private readonly CommandLineConnectionViewModel viewModel;

    public EditorForType7(IIocContainer container)
    {
      viewModel = new CommandLineConnectionViewModel(container);
      var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
      EditorForType5.AddRow(layout, "Configuration:", "configText", viewModel, "ConfigText").Multiline = true;
      EditorForType5.AddRow(layout, "Database folder:", "databaseFolder", viewModel.DatabaseFolderViewModel, "Folder");
      EditorForType5.AddRow(layout, "Repository name:", "repositoryName", viewModel.NameViewModel, "Name");
      Controls.Add(layout);
    }

    public ConnectionTesting.ConnectionViewModelBase ViewModel
    {
      get { return viewModel; }
    }
  }
}
