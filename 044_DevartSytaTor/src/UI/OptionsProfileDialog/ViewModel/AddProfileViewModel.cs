/*
 * Backs a dialog that adds an existing profile file to the profile list. It holds the chosen
 * OptionProfile, a proposed name, an activate flag and an error text for each field. Path and name
 * are checked through the shared ProfilesViewModel, and each error setter also raises IsValid so
 * the dialog can react. Until the user types a name, changing the path regenerates the name from
 * the file name. ApplyChanges loads the profile if it is not already OK, and only after a
 * successful load passes it, with the name and flag, to ProfilesViewModel.AddProfile.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.Utils.Profiles;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using static Devart.Shell.ServiceManager;
using Devart.Shell.Core.Utils;
using Devart.Shell.Core.Runtime;

namespace Devart.SytaTor.UI.OptionsProfileDialog.ViewModel
{
    public class AddProfileViewModel : ViewModelBase
    {
        private readonly ProfilesViewModel _profilesModel;
        private bool _activate;
        private OptionProfile _originalProfile;
        private string _profileName;
        private string _profileNameError;
        private string _filePathError;
        /// <summary>
        /// Stays true while the name is still the generated one. The ProfileName setter clears it,
        /// so later path changes no longer overwrite a typed name.
        /// </summary>
        private bool _isUniauePromt;

        public AddProfileViewModel(ProfilesViewModel profilesModel, OptionProfile profile)
        {
            _profilesModel = profilesModel;
            _originalProfile = profile;

            // The initial path error is computed before the first name is generated. The name is
            // built from the file name without extension and made distinct from the profiles not
            // marked removed.
            var errorMsg = _profilesModel.ValidatePath(null, FilePath);
            FilePathError = errorMsg.Severity.IsError() ? errorMsg.Description : null;
            _profileName = NameGenerator.CreateNextName(Path.GetFileNameWithoutExtension(FilePath), _profilesModel.Data.Where(val => !val.IsRemoved), null);
            _isUniauePromt = true;
        }

        public bool Activate
        {
            get { return _activate; }
            set { SetPropertyValue(ref _activate, value); }
        }

        public string FilePath
        {
            get { return _originalProfile.FilePath; }
            set 
            {
                // The rest of the setter runs only when SetPropertyValue reports a change. The new
                // value is written through to _originalProfile.FilePath, which the getter reads.
                if (SetPropertyValue(() => _originalProfile.FilePath, value))
                {
                    var errorMsg = _profilesModel.ValidatePath(null, FilePath);
                    FilePathError = errorMsg.Severity.IsError() ? errorMsg.Description : null;
                    if (!errorMsg.Severity.IsError() && _isUniauePromt)
                    {
                        // Writes the field rather than the property, so _isUniauePromt stays true
                        // and the name is not validated here. Only the change notification is
                        // raised.
                        _profileName = NameGenerator.CreateNextName(Path.GetFileNameWithoutExtension(_originalProfile.FilePath), _profilesModel.Data.Where(val => !val.IsRemoved), null);
                        RaisePropertyChanged("ProfileName");
                    }
                }
            }
        }

        public string FilePathError
        {
            get { return _filePathError; }
            set { if (SetPropertyValue(ref _filePathError, value)) OnPropertyChanged("IsValid"); }
        }

        /// <summary>
        /// An empty string counts as no error, the same as null. Both fields must be clear for the
        /// dialog to be valid.
        /// </summary>
        public bool IsValid { get { return string.IsNullOrEmpty(_profileNameError) && string.IsNullOrEmpty(_filePathError); } }

        public string ProfileName
        {
            get { return _profileName; }
            set 
            {
                if (SetPropertyValue(ref _profileName, value))
                {
                    // Any accepted edit stops automatic renaming, even one that restores the
                    // generated text.
                    _isUniauePromt = false;
                    // Only validation uses the trimmed text. The untrimmed _profileName is what
                    // ApplyChanges passes to AddProfile.
                    var newName = _profileName?.Trim();
                    var errorMsg = _profilesModel.ValidateName(null, newName);
                    ProfileNameError = errorMsg.Severity.IsError() ? errorMsg.Description : null;
                }
            }
        }

        public string ProfileNameError
        {
            get { return _profileNameError; }
            set { if (SetPropertyValue(ref _profileNameError, value)) OnPropertyChanged("IsValid"); }
        }

        public void ApplyChanges(Form addProfileDialog)
        {
            var status = _originalProfile.Status;
            // A null status counts as not OK, so the profile is loaded first.
            if (!(status?.IsOK == true))
            {
                status = _originalProfile.Load();
                if (!status.IsOK)
                {
                    // On a failed load the error is shown and the method returns before
                    // DialogResult is set, so the dialog stays open.
                    Messages.ShowMessage(addProfileDialog, UIRes.ProfileOptionPage_ProfileLoadingError + " " + status.Description,
                        UIRes.AddProfileDialog_this_Text, new[] { GlossaryRes.OkButton }, 0, 0, MessageIcon.Error);
                    return;
                }
            }

            addProfileDialog.DialogResult = DialogResult.OK;
            _profilesModel.AddProfile(_originalProfile, _profileName, _activate);
        }

        public void SelectFilePath(Form addProfileDialog)
        {
            string initialDirectory;
            // With no path, the start folder is the default profiles location. Otherwise it is the
            // folder of the path, and a relative path is resolved against the default location
            // first. Any exception from a malformed path falls back to the default location.
            try { initialDirectory = string.IsNullOrEmpty(_originalProfile.FilePath) ? _profilesModel.DefaultProfilesLocation :
                                                Path.GetDirectoryName(Path.IsPathRooted(_originalProfile.FilePath) ?
                                                _originalProfile.FilePath : Path.Combine(_profilesModel.DefaultProfilesLocation, _originalProfile.FilePath)); }
            catch { initialDirectory = _profilesModel.DefaultProfilesLocation; }

            var profile = _profilesModel.SelectProfile(addProfileDialog, initialDirectory);
            // A cancelled selection (null) or the same file keeps the current profile. Otherwise
            // the selected profile replaces _originalProfile, which FilePath reads from.
            if (profile != null && !FileUtils.ArePathsEqual(_originalProfile.FilePath, profile.FilePath))
            {
                _originalProfile = profile;

                OnPropertyChanged("FilePath");
                var errorMsg = _profilesModel.ValidatePath(null, FilePath);
                FilePathError = errorMsg.Severity.IsError() ? errorMsg.Description : null;

                if (_isUniauePromt)
                {
                    _profileName = NameGenerator.CreateNextName(Path.GetFileNameWithoutExtension(FilePath), _profilesModel.Data.Where(val => !val.IsRemoved), null);
                    RaisePropertyChanged("ProfileName");

                    // Unlike the FilePath setter, this branch also validates the regenerated name.
                    errorMsg = _profilesModel.ValidateName(null, _profileName);
                    ProfileNameError = errorMsg.Severity.IsError() ? errorMsg.Description : null;
                }
            }
        } 
    }
}
