using System.ComponentModel;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl.ViewModels
{
  /// <summary>
  /// The folder of a repository that holds the database scripts (the repository link's RemoteFolder), as the
  /// repository editors bind and check it. Made with a repository or given one later.
  /// </summary>
  public class RepositoryDatabaseFolderViewModel : ViewModelBase
  {
    private IRepositoryInfo repositoryInfo;
    private string folderErrorText;

    public RepositoryDatabaseFolderViewModel()
    {
    }

    public RepositoryDatabaseFolderViewModel(IRepositoryInfo repositoryInfo)
    {
      this.repositoryInfo = repositoryInfo;
    }

    public IRepositoryInfo RepositoryInfo
    {
      get { return repositoryInfo; }
      set
      {
        repositoryInfo = value;
        FolderErrorText = null;
        OnPropertyChanged("Folder");
      }
    }

    [Bindable(BindableSupport.Yes)]
    public string Folder
    {
      get { return repositoryInfo == null ? null : repositoryInfo.RemoteFolder; }
      set
      {
        if (repositoryInfo == null || repositoryInfo.RemoteFolder == value)
          return;
        repositoryInfo.RemoteFolder = value;
        FolderErrorText = null;
        OnPropertyChanged("Folder");
      }
    }

    [Bindable(BindableSupport.Yes)]
    public string FolderErrorText
    {
      get { return folderErrorText; }
      set
      {
        if (folderErrorText == value)
          return;
        folderErrorText = value;
        OnPropertyChanged("FolderErrorText");
      }
    }

    /// <summary>False, with the error text set, when no folder is given.</summary>
    public bool Validate()
    {
      FolderErrorText = string.IsNullOrWhiteSpace(Folder) ? VersionControlSR.EmptyFolderName : null;
      return FolderErrorText == null;
    }
  }
}
