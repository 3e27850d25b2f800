/*
 * Backs the dialog that creates a profile from a template. It proposes a name and a unique .xml
 * path in the default profiles location, keeps an error text for each, and raises IsValid when
 * either changes. Until the user edits the path, each valid name change rebuilds the file path
 * from the name; editing the path ends that link. The template list is a snapshot of the
 * non-removed profiles taken at construction. ApplyChanges asks before overwriting an existing
 * file, then passes the template's profile, name, path and flag to
 * ProfilesViewModel.CreateProfile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Devart.SytaTor.Utils.Profiles;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Utils;
using Devart.Shell.Core.Runtime;
using static Devart.Shell.ServiceManager;

namespace Devart.SytaTor.UI.OptionsProfileDialog.ViewModel
{
    public class NewProfileViewModel : ViewModelBase
    {
        private readonly ProfilesViewModel _profilesModel;
        private bool _activate;
        private string _filePath;
        private EditableProfile _template;
        private string _profileName;
        private string _profileNameError;
        private string _filePathError;
        /// <summary>
        /// Stays true while the path is still derived from the name.
        /// </summary>
        private bool _isUniqueFilePath;
        private readonly IList<EditableProfile> _templates;

        public NewProfileViewModel(ProfilesViewModel profilesModel, EditableProfile template)
        {
            _profilesModel = profilesModel;
            _template = template;
            _templates = new List<EditableProfile>(_profilesModel.Data.Where(val => !val.IsRemoved));
            // The name comes from a template text and the snapshot of existing profiles. The path
            // is that name passed through ValidateDocumentName, placed in the default location and
            // made unique with an .xml extension.
            _profileName = NameGenerator.GenerateName(UIRes.NewProfileDialog_NameTemplate, Templates, null, null);
            _filePath = FileUtils.GetUniqueFileName(Path.Combine(_profilesModel.DefaultProfilesLocation, FileUtils.ValidateDocumentName(_profileName)), ".xml");
            _isUniqueFilePath = true;
            // New profiles are activated by default.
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
                    // Any accepted path edit stops the name from driving the path, including one
                    // made from SelectFilePath.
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
                    var newName = _profileName?.Trim();
                    var result = _profilesModel.ValidateName(null, newName);
                    ProfileNameError = result.Severity.IsError() ? result.Description : null;
                    if (!result.Severity.IsError() && _isUniqueFilePath)
                    {
                        // Keeps the current folder and replaces only the file name. With a folder
                        // D and the name 'Dev', the path becomes a unique .xml name built from
                        // 'Dev' inside D. The rebuild is skipped while the name is invalid, so the
                        // path keeps its last value.
                        _filePath = FileUtils.GetUniqueFileName(Path.Combine(Path.GetDirectoryName(_filePath), FileUtils.ValidateDocumentName(newName)), ".xml");
                        RaisePropertyChanged("FilePath");

                        result = _profilesModel.ValidatePath(null, _filePath);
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

        public EditableProfile Template
        {
            get { return _template; }
            set { SetPropertyValue(ref _template, value); }
        }
        public IList<EditableProfile> Templates { get { return _templates; } }

        public void ApplyChanges(Form newProfileDialog)
        {
            // A relative path is resolved against the default location only for the existence
            // check. The stored _filePath is passed on unchanged.
            var filePath = System.IO.Path.IsPathRooted(_filePath) ? _filePath : Path.Combine(_profilesModel.DefaultProfilesLocation, _filePath);
            // Proceeds when no file exists or the user confirms overwriting it. Declining leaves
            // the dialog open with DialogResult unset.
            if (!File.Exists(filePath) || Messages.AskQuestion(newProfileDialog, string.Format(UISR.OptionsProfileNewDialog_ErrorMsg_FileExists, filePath)))
            {
                newProfileDialog.DialogResult = DialogResult.OK;
                // When the template has no working copy, its Original is used as the source.
                _profilesModel.CreateProfile(_template.Editable ?? _template.Original, _profileName, _filePath, _activate);
            }
        }

        public void SelectFilePath(Form newProfileDialog)
        {
            using (var dlg = new SaveFileDialog())
            {
                dlg.Title = UIRes.ProfileOptionPage_FileDialog_Title;
                dlg.Filter = GlossaryRes.XmlFileFilter + "|" + GlossaryRes.AnyFileFilter;
                dlg.RestoreDirectory = true;
                // The file dialog's own overwrite prompt is off. ApplyChanges asks about an
                // existing file instead.
                dlg.OverwritePrompt = false;
                // Same start-folder rule as elsewhere: default location when the path is empty,
                // otherwise the path's folder resolved against it. Any exception falls back to the
                // default location.
                try { dlg.InitialDirectory = string.IsNullOrEmpty(FilePath) ? _profilesModel.DefaultProfilesLocation : Path.GetDirectoryName(Path.IsPathRooted(FilePath) ? FilePath : Path.Combine(_profilesModel.DefaultProfilesLocation, FilePath)); }
                catch { dlg.InitialDirectory = _profilesModel.DefaultProfilesLocation; }
                if (dlg.ShowDialog(newProfileDialog) == DialogResult.OK)
                {
                    // Assigned through the property, so the path is validated and no longer
                    // follows the name.
                    FilePath = dlg.FileName;
                }
            }
        }
    }
}
