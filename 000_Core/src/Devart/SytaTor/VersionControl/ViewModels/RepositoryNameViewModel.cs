namespace Devart.SytaTor.VersionControl.ViewModels
{
  /// <summary>
  /// What 053's repository editors call on 052's repository name model: made before its repository is known, given
  /// the repository later, checked as the editor's check of the whole connection asks.
  /// </summary>
  public partial class RepositoryNameViewModel
  {
    public RepositoryNameViewModel()
    {
    }

    public IRepositoryInfo RepositoryInfo
    {
      get { return repositoryInfo; }
      set
      {
        repositoryInfo = value;
        defaultName = value == null ? null : value.Name;
        NameErrorText = null;
        OnPropertyChanged("Name");
      }
    }

    public bool ValidateConnection(ValidationType validationType)
    {
      return Validate(validationType);
    }
  }
}
