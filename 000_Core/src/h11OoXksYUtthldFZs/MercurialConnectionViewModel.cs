using ConnectionTesting;
using Devart.Shell;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;

namespace h11OoXksYUtthldFZs
{
  /// <summary>
  /// The view model of the Mercurial repository editor: the remote repository's address, the
  /// folder of the database scripts in it and the repository's name.
  /// </summary>
  internal class MercurialConnectionViewModel : ConnectionViewModelBase
  {
    private MercurialRepositoryInfo repositoryInfo;
    private string serverUriErrorText;

    public MercurialConnectionViewModel(IIocContainer container)
      : base(container)
    {
      NameViewModel = new RepositoryNameViewModel();
      DatabaseFolderViewModel = new RepositoryDatabaseFolderViewModel();
    }

    public RepositoryNameViewModel NameViewModel { get; private set; }

    public RepositoryDatabaseFolderViewModel DatabaseFolderViewModel { get; private set; }

    public override IRepositoryInfo RepositoryInfo
    {
      get { return repositoryInfo; }
      set
      {
        repositoryInfo = (MercurialRepositoryInfo)value;
        NameViewModel.RepositoryInfo = DatabaseFolderViewModel.RepositoryInfo = repositoryInfo;
        OnPropertyChanged(() => ServerUri);
      }
    }

    public string ServerUri
    {
      get { return repositoryInfo == null ? null : repositoryInfo.ServerUri; }
      set
      {
        repositoryInfo.ServerUri = value;
        OnPropertyChanged(() => ServerUri);
      }
    }

    public string ServerUriErrorText
    {
      get { return serverUriErrorText; }
      set
      {
        serverUriErrorText = value;
        OnPropertyChanged(() => ServerUriErrorText);
      }
    }

    public override bool Validate(ValidationType validationType)
    {
      ServerUriErrorText = string.IsNullOrWhiteSpace(ServerUri) ? Devart.SytaTor.SourceControlSR.ErrorNoValidUrlEntered : null;
      bool valid = NameViewModel.Validate(validationType);
      return DatabaseFolderViewModel.Validate() & valid & ServerUriErrorText == null;
    }
  }
}
