namespace Devart.SytaTor.VersionControl.ViewModels
{
  /// <summary>
  /// One stored repository as the repository lists show it: its name, the name with its version control system, and
  /// the index of its icon in the manager's image list.
  /// </summary>
  public class RepositoryViewModel
  {
    public RepositoryViewModel(IRepositoryInfo repositoryInfo, int imageIndex)
    {
      RepositoryInfo = repositoryInfo;
      ImageIndex = imageIndex;
    }

    public IRepositoryInfo RepositoryInfo { get; private set; }

    public int ImageIndex { get; private set; }

    public string Name { get { return RepositoryInfo.Name; } }

    public string FullName
    {
      get { return string.Format("{0} ({1})", RepositoryInfo.Name, VersionControlUtils.GetVersionControlTypeNameFromRepositoryInfo(RepositoryInfo)); }
    }

    public override string ToString()
    {
      return FullName;
    }
  }
}
