using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Form = System.Windows.Forms.Form;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    public class RepositoryEditorWorkingFolderViewModel : RepositoryEditorViewModel
    {
        private readonly IVersionControlPath repositoryPath;
        private readonly RepositoryDatabaseFolderViewModel databaseFolderViewModel;

        #region Constructors

        public RepositoryEditorWorkingFolderViewModel(IRepositoryInfo repositoryInfo)
            : base(null, repositoryInfo)
        {
            databaseFolderViewModel = new RepositoryDatabaseFolderViewModel(repositoryInfo);
            DatabaseFolderViewModel.PropertyChanged += OnWorkingFolderViewModelPropertyChanged;
            repositoryPath = VersionControlFactory.CreatePath(repositoryInfo);
        }

        #endregion

        public RepositoryDatabaseFolderViewModel DatabaseFolderViewModel => databaseFolderViewModel;

        protected override string DefaultRepositoryName => DatabaseFolderViewModel.Folder;

        public void BrowseDatabaseFolder(Form owner)
        {
            using (var dialog = new FolderBrowserDialogExtended { DirectoryPath = DatabaseFolderViewModel.Folder })
            {
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    DatabaseFolderViewModel.Folder = dialog.DirectoryPath;
                    // Validates right after picking, using Create rules, so folder and name errors
                    // appear at once.
                    Validate(ValidationType.Create);
                }
            }
        }

        public override bool Validate(ValidationType validationType)
        {
            var valid = NameViewModel.Validate(validationType);
            // Normalizes RemoteFolder to the OS path form even when the name is invalid.
            RepositoryInfo.RemoteFolder = repositoryPath.TranslatePath(RepositoryInfo.RemoteFolder, RepositoryPathType.OSPath);
            // Uses the non-short-circuit & so the folder check runs, and shows its error, even
            // when the name fails.
            return valid & DatabaseFolderViewModel.Validate();
        }

        private void OnWorkingFolderViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Folder" && needGenerateName)
            {
                NameViewModel.Name = DatabaseFolderViewModel.Folder;
            }
        }
    }
}
