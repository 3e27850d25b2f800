/*
 * Edits and validates the repository name, which is stored directly on the repository info, and
 * exposes an error text for the UI. Create requires a non-blank name that no registered repository
 * already uses. Edit also requires a non-blank name, but checks for duplicates only when the name
 * differs, ignoring case, from the name at construction. Other validation types pass after
 * clearing the error.
 */
using System;
using System.ComponentModel;
using Devart.Shell.Common;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    public partial class RepositoryNameViewModel : ViewModelBase
    {
        private string nameErrorText;
        private IRepositoryInfo repositoryInfo;
        private string defaultName;

        public RepositoryNameViewModel(IRepositoryInfo repositoryInfo)
        {
            this.repositoryInfo = repositoryInfo;
            // The name at construction, kept so that renaming an existing link back to its own
            // name is not reported as a duplicate.
            defaultName = repositoryInfo.Name;
        }

        [Bindable(BindableSupport.Yes)]
        public string Name
        {
            get => repositoryInfo?.Name;
            set
            {
                if (string.Equals(repositoryInfo.Name, value))
                    return;
                repositoryInfo.Name = value;
                // Any edit clears the previous error until the next validation.
                NameErrorText = null;
                OnPropertyChanged("Name");
            }
        }

        [Bindable(BindableSupport.Yes)]
        public string NameErrorText
        {
            get => nameErrorText;
            set
            {
                if (nameErrorText != value)
                {
                    nameErrorText = value;
                    OnPropertyChanged("NameErrorText");
                }
            }
        }

        internal bool Validate(ValidationType validationType)
        {
            var valid = true;
            // Cleared first so a stale error does not survive a passing check.
            NameErrorText = null;
            switch (validationType)
            {
                case ValidationType.Create:
                    valid &= CheckEmptyName() && !CheckDuplicateName();
                    break;
                case ValidationType.Edit:
                    valid &= CheckEmptyName();
                    if (valid && !string.Equals(defaultName, Name, StringComparison.OrdinalIgnoreCase))
                    {
                        valid &= !CheckDuplicateName();
                    }
                    break;
            }
            return valid;
        }

        private bool CheckEmptyName()
        {

            if (string.IsNullOrWhiteSpace(Name))
            {
                NameErrorText = SourceControlSR.ErrorNoRepositoryNameEntered;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true, and sets the error, when a repository with this name exists; callers
        /// negate the result.
        /// </summary>
        private bool CheckDuplicateName()
        {
            var repository = Shell.ServiceManager.Container.Resolve<IVersionControlService>().FindRepository(Name);
            if (repository != null)
            {
                NameErrorText = SourceControlSR.ErrorSameName;
                return true;
            }
            return false;
        }
    }
}
