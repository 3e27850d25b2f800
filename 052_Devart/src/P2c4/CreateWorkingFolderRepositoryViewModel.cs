/*
 * Drives the form for creating a working-folder repository link: it holds the repository info and
 * two child view models, one for the name and one for the folder. It keeps the name following the
 * chosen folder until the user types a different name. RepositoryInfo must be set before Browse or
 * Validate runs, because Validate rewrites the remote folder through a path object built when
 * RepositoryInfo is assigned. Browse lets the user pick a folder and then validates for creation.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell.Controls;

namespace P2c4
{
  internal class CreateWorkingFolderRepositoryViewModel : ReposityrViewModelBase
  {
    private CreateWorkingFolderRepositoryForm m_form;
    private WorkingFolderRepositoryInfo m_repositoryInfo;
    private IVersionControlPath m_versionControlPath;
    private LabelComponentViewModel m_labelComponentViewModel;
    private FolderComponentViewModel m_folderComponentViewModel;

    public LabelComponentViewModel LabelComponentViewModel
    {
      get => m_labelComponentViewModel;
      private set => m_labelComponentViewModel = value;
    }

    public FolderComponentViewModel FolderComponentViewModel
    {
      get => m_folderComponentViewModel;
      private set => m_folderComponentViewModel = value;
    }

    public override IRepositoryInfo RepositoryInfo
    {
      get => m_repositoryInfo;
      set
      {
        // The cast fails for any IRepositoryInfo that is not a WorkingFolderRepositoryInfo.
        m_repositoryInfo = (WorkingFolderRepositoryInfo)value;
        m_versionControlPath = VersionControlFactory.CreatePath(m_repositoryInfo);
        // Both child view models get the same instance, so an edit made through either one lands
        // in this object. The label view model also records the name at this moment as its old
        // name.
        LabelComponentViewModel.RepositoryInfo = FolderComponentViewModel.RepositoryInfo = m_repositoryInfo;
      }
    }

    /// <summary>
    /// Constructor for a CreateWorkingFolderRepositoryViewModel class.
    /// </summary>
    /// <param name="form">owner form</param>
    public CreateWorkingFolderRepositoryViewModel(CreateWorkingFolderRepositoryForm form)
      : base(null)
    {
      // The base receives a null container, so Container is null for this view model. The form is
      // kept only as the owner of the folder dialog.
      m_form = form;
      LabelComponentViewModel = new LabelComponentViewModel();
      FolderComponentViewModel = new FolderComponentViewModel();
      // These two handlers link the children: name edits update the follow flag, and folder edits
      // copy into the name while that flag is set.
      LabelComponentViewModel.PropertyChanged += LabelComponentViewModel_PropertyChanged;
      FolderComponentViewModel.PropertyChanged += FolderComponentViewModel_PropertyChanged;
    }

    private void FolderComponentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Example: the name is empty and the folder becomes C:\Work, so the name becomes C:\Work.
      // That raises Name, and the label handler keeps the flag true because Name equals Folder. If
      // the user then types Mine, the flag turns false and later folder changes leave the name
      // alone.
      if (e.PropertyName == nameof(FolderComponentViewModel.Folder) && m_isNeedUpdateName)
      {
        LabelComponentViewModel.Name = FolderComponentViewModel.Folder;
      }
    }

    private void LabelComponentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(LabelComponentViewModel.Name))
      {
        m_isNeedUpdateName = string.IsNullOrEmpty(LabelComponentViewModel.Name) ||
          LabelComponentViewModel.Name == FolderComponentViewModel.Folder;
      }
    }

    internal void Browse()
    {
      using (FolderBrowserDialogExtended dialog = new FolderBrowserDialogExtended())
      {
        // The dialog opens at the current folder. The folder changes only when the user confirms
        // with OK.
        dialog.DirectoryPath = FolderComponentViewModel.Folder;
        if (dialog.ShowDialog(m_form) == DialogResult.OK)
        {
          FolderComponentViewModel.Folder = dialog.DirectoryPath;
          // Create mode means the name is also checked against existing repositories.
          Validate(ValidationType.Create);
        }
      }
    }

    public override bool Validate(ValidationType validationType)
    {
      // The folder validation is joined with a non-short-circuit &, so it still runs and sets its
      // own errors even when the name fails.
      bool result = LabelComponentViewModel.Validate(validationType);
      // Runs on every validation whatever the result, normalising the remote folder through the
      // path created in the RepositoryInfo setter.
      m_repositoryInfo.RemoteFolder = m_versionControlPath.TranslatePath(m_repositoryInfo.RemoteFolder);
      return result & FolderComponentViewModel.Validate(validationType);
    }
  }
}
