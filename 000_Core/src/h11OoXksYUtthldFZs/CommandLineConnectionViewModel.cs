using ConnectionTesting;
using Devart.Shell;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;

namespace h11OoXksYUtthldFZs
{
  /// <summary>
  /// The view model of the command line repository editor: the configuration text that names the
  /// commands, the folder of the database scripts and the repository's name.
  /// </summary>
  internal class CommandLineConnectionViewModel : ConnectionViewModelBase
  {
    private CommandLineRepositoryInfo repositoryInfo;

    public CommandLineConnectionViewModel(IIocContainer container)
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
        repositoryInfo = (CommandLineRepositoryInfo)value;
        NameViewModel.RepositoryInfo = DatabaseFolderViewModel.RepositoryInfo = repositoryInfo;
        OnPropertyChanged(() => ConfigText);
      }
    }

    public string ConfigText
    {
      get { return repositoryInfo == null ? null : repositoryInfo.ConfigText; }
      set
      {
        repositoryInfo.ConfigText = value;
        OnPropertyChanged(() => ConfigText);
      }
    }

    public override bool Validate(ValidationType validationType)
    {
      bool valid = NameViewModel.Validate(validationType);
      return DatabaseFolderViewModel.Validate() & valid;
    }
  }
}
