/*
 * Abstract base for a dialog that edits one EditableProfile. It builds the window title, tracks an
 * unsaved-changes flag, applies edits through the profile and offers Save As. Derived classes
 * supply the Feature text shown in the title and may override ApplyChanges, SaveAs and Dispose.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.Utils.Profiles;
using Devart.Shell.Common;
using Devart.Shell.Core.Mvvm;

namespace Devart.SytaTor.UI.OptionsProfileDialog.ViewModel
{
    public abstract class EditProfileViewModel : ViewModelBase, IDisposable
    {
        private bool _modified;
        private readonly ProfilesViewModel _profilesModel;
        private readonly EditableProfile _profile;
        private readonly bool _isActive;
        private readonly bool _isReadOnly;

        public EditProfileViewModel(ProfilesViewModel profilesModel, EditableProfile profile, bool isActive, bool isReadOnly)
        {
            _profilesModel = profilesModel;
            _profile = profile;
            _isActive = isActive;
            _isReadOnly = isReadOnly;
        }

        protected abstract string Feature { get; }

        public bool HasChanges
        {
            get { return _modified; }
            // Raises Title as well, because the title ends in '*' while the flag is set.
            set { if (SetPropertyValue(ref _modified, value)) OnPropertyChanged("Title"); }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public string Title
        {
            get
            {
                var sb = new StringBuilder();

                // The title is the quoted profile name, then the configure title (read-only) or
                // the edit title, each formatted with Feature. The active marker is appended in
                // parentheses if the profile is active, then '*' if modified.
                sb.AppendFormat("'{0}' - ", _profile.ProfileName);
                sb.AppendFormat(IsReadOnly ? UIRes.OptionsProfileConfigureDialog_Title : UIRes.OptionsProfileEditDialog_Title, Feature);

                if (_isActive)
                    sb.AppendFormat(" ({0})", UIRes.OptionsProfileDialog_Active);
                if (_modified)
                    sb.Append("*");
                return sb.ToString();
            }
        }

        public virtual void ApplyChanges()
        {
            _profile.ApplyChanges();
        }

        public virtual void Dispose()
        {}

        public virtual void SaveAs(Form editProfileDialog)
        {
            using (var dlg = new SaveProfileAsDialog(new ViewModelInfo<SaveProfileAsViewModel>(_profilesModel, _profile.Editable)))
            {
                // A confirmed Save As also closes the editor with OK. A cancelled one leaves the
                // editor open.
                if (dlg.ShowDialog(editProfileDialog) == DialogResult.OK)
                    editProfileDialog.DialogResult = DialogResult.OK;
            }
        }

        public T GetProfile<T>() where T : OptionProfile
        {
            // Throws InvalidCastException when T does not match. Returns null when there is no
            // working copy, as for a removed profile or an existing non-user profile.
            return (T)_profile.Editable;
        }
    }
}
