using System.ComponentModel;
using System.Windows.Forms;
using ConnectionTesting;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;

namespace RepositoryEditors2
{
  /// <summary>
  /// The view model of the working folder repository editor: the shared folder that holds the database scripts and
  /// the repository's name, which follows the folder until the user names the repository.
  /// </summary>
  internal class WorkingFolderViewModelProvider : ConnectionViewModelBase
  {
    private readonly WorkingFolderEditor editor;
    private IRepositoryInfo repositoryInfo;

    public WorkingFolderViewModelProvider(WorkingFolderEditor editor)
      : base(ServiceManager.Container)
    {
      this.editor = editor;
      DatabaseFolderViewModel = new RepositoryDatabaseFolderViewModel();
      NameViewModel = new RepositoryNameViewModel();
      DatabaseFolderViewModel.PropertyChanged += OnDatabaseFolderPropertyChanged;
    }

    public RepositoryDatabaseFolderViewModel DatabaseFolderViewModel { get; private set; }

    public RepositoryNameViewModel NameViewModel { get; private set; }

    public override IRepositoryInfo RepositoryInfo
    {
      get { return repositoryInfo; }
      set
      {
        repositoryInfo = value;
        IsNameSynced = value == null || string.IsNullOrEmpty(value.Name) || value.Name == value.RemoteFolder;
        NameViewModel.RepositoryInfo = value;
        DatabaseFolderViewModel.RepositoryInfo = value;
      }
    }

    /// <summary>Lets the user pick the folder; the name follows it while the repository has no name of its own.</summary>
    public void SelectDatabaseFolderAndSetName()
    {
      using (var dialog = new FolderBrowserDialogExtended { DirectoryPath = DatabaseFolderViewModel.Folder })
        if (dialog.ShowDialog(editor.FindForm()) == DialogResult.OK)
          DatabaseFolderViewModel.Folder = dialog.DirectoryPath;
    }

    public override bool Validate(ValidationType validationType)
    {
      bool valid = NameViewModel.ValidateConnection(validationType);
      if (!string.IsNullOrEmpty(repositoryInfo.RemoteFolder))
        repositoryInfo.RemoteFolder = VersionControlFactory.CreatePath(repositoryInfo, repositoryInfo.RemoteFolder).TranslatePath(repositoryInfo.RemoteFolder, RepositoryPathType.OSPath);
      return DatabaseFolderViewModel.Validate() & valid;
    }

    private void OnDatabaseFolderPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Folder" && IsNameSynced)
        NameViewModel.Name = DatabaseFolderViewModel.Folder;
    }
  }
}
