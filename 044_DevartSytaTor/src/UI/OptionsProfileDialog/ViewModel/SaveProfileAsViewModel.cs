/*
 * Backs the Save As dialog, which stores a copy of an existing profile under a new name and file.
 * The name is derived from the source profile's name and made distinct from the non-removed
 * profiles. The path is a unique .xml file named after it in the default profiles location. Valid
 * name edits rebuild the file name until the user sets the path directly, and both error texts
 * feed IsValid. ApplyChanges confirms overwriting an existing file before handing the source
 * profile, name, path and activate flag to ProfilesViewModel.CreateProfile.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.Utils.Profiles;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Utils;
using Devart.Shell.Core.Runtime;
using static Devart.Shell.ServiceManager;

namespace Devart.SytaTor.UI.OptionsProfileDialog.ViewModel
{
    public class SaveProfileAsViewModel : ViewModelBase
    {
        private readonly ProfilesViewModel _profilesModel;
        private readonly OptionProfile _profile;
        private bool _activate;
        private string _filePath;
        private string _profileName;
        private string _profileNameError;
        private string _filePathError;
        /// <summary>
        /// Stays true while the file name still follows the profile name.
        /// </summary>
        private bool _isUniqueFilePath;

        public SaveProfileAsViewModel(ProfilesViewModel profilesModel, OptionProfile template)
        {
            _profilesModel = profilesModel;
            _profile = template;
            // The source profile is kept as is and never cloned here. The new name is derived from
            // its name.
            _profileName = NameGenerator.CreateNextName(template.ProfileName, _profilesModel.Data.Where(val => !val.IsRemoved), null);
            _filePath = FileUtils.GetUniqueFileName(Path.Combine(_profilesModel.DefaultProfilesLocation, FileUtils.ValidateDocumentName(_profileName)), ".xml");
            _isUniqueFilePath = true;
            // The copy is activated by default.
            _activate = true;

            var errorMsg = _profilesModel.ValidatePath(null, FilePath);
            FilePathError = errorMsg.Severity.IsError() ? errorMsg.Description : null;
        }

        public bool Activate
        {
            get { return _activate; }
            set { SetPropertyValue(ref _activate, value); }
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (SetPropertyValue(ref _filePath, value))
                {
                    // An accepted path edit ends the link between name and file name for the rest
                    // of this dialog.
                    _isUniqueFilePath = false;
                    var errorMsg = _profilesModel.ValidatePath(null, _filePath);
                    FilePathError = errorMsg.Severity.IsError() ? errorMsg.Description : null;
                }
            }
        }

        public string FilePathError
        {
            get { return _filePathError; }
            set { if (SetPropertyValue(ref _filePathError, value)) OnPropertyChanged("IsValid"); }
        }

        public bool IsValid { get { return string.IsNullOrEmpty(_profileNameError) && string.IsNullOrEmpty(_filePathError); } }

        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                if (SetPropertyValue(ref _profileName, value))
                {
                    // Validation and the file name use the trimmed text. CreateProfile receives
                    // the untrimmed _profileName.
                    var newName = _profileName?.Trim();
                    var result = _profilesModel.ValidateName(null, newName);
                    ProfileNameError = result.Severity.IsError() ? result.Description : null;
                    if (!result.Severity.IsError() && _isUniqueFilePath)
                    {
                        // Only the file name changes; the current folder is kept, and an .xml name
                        // is made unique there. An invalid name skips this step, so the path keeps
                        // its last value.
                        _filePath = FileUtils.GetUniqueFileName(Path.Combine(Path.GetDirectoryName(_filePath), FileUtils.ValidateDocumentName(newName)), ".xml");
                        RaisePropertyChanged("FilePath");

                        result = _profilesModel.ValidatePath(null, _filePath);
                        // The regenerated path is checked again, because a unique local file name
                        // can still fail the profile model's path rules.
                        FilePathError = result.Severity.IsError() ? result.Description : null;
                    }
                }
            }
        }

        public string ProfileNameError
        {
            get { return _profileNameError; }
            set { if (SetPropertyValue(ref _profileNameError, value)) OnPropertyChanged("IsValid"); }
        }

        public void ApplyChanges(Form saveProfileAsDialog)
        {
            // A relative path is resolved against the default location only to test for an
            // existing file.
            var filePath = Path.IsPathRooted(_filePath) ? _filePath : Path.Combine(_profilesModel.DefaultProfilesLocation, _filePath);
            if (!File.Exists(filePath) || Messages.AskQuestion(saveProfileAsDialog, string.Format(UISR.OptionsProfileNewDialog_ErrorMsg_FileExists, filePath)))
            {
                saveProfileAsDialog.DialogResult = DialogResult.OK;
                // DialogResult is set before CreateProfile is called. The original profile object
                // is passed together with the new name and path.
                _profilesModel.CreateProfile(_profile, _profileName, _filePath, _activate);
            }
        }

        public void SelectFilePath(Form saveProfileAsDialog)
        {
            using (var dlg = new SaveFileDialog())
            {
                dlg.Title = UIRes.ProfileOptionPage_FileDialog_Title;
                dlg.Filter = GlossaryRes.XmlFileFilter + "|" + GlossaryRes.AnyFileFilter;
                dlg.RestoreDirectory = true;
                // The dialog's own overwrite prompt is off, because ApplyChanges asks about an
                // existing file.
                dlg.OverwritePrompt = false;
                // Starts in the folder of the current path, with a relative path resolved against
                // the default location. An empty path or any exception from a malformed path uses
                // the default location.
                try { dlg.InitialDirectory = string.IsNullOrEmpty(FilePath) ? _profilesModel.DefaultProfilesLocation : Path.GetDirectoryName(Path.IsPathRooted(FilePath) ? FilePath : Path.Combine(_profilesModel.DefaultProfilesLocation, FilePath)); }
                catch { dlg.InitialDirectory = _profilesModel.DefaultProfilesLocation; }
                if (dlg.ShowDialog(saveProfileAsDialog) == DialogResult.OK)
                {
                    // Assigned through the property so the path is validated and automatic file
                    // naming stops.
                    FilePath = dlg.FileName;
                }
            }
        }
    }
}
