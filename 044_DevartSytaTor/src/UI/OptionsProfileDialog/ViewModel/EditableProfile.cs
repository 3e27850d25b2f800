/*
 * Pairs a stored profile (Original) with a working copy (Editable) so that edits can be compared,
 * applied back or reverted. Which of the two is null sets the state: no Original, or an Original
 * without a name, means new. A null Editable on a user profile means removed, and existing
 * non-user profiles get no copy at all. Name and path reads fall back to Original when Editable is
 * null, and writes are then ignored. Instances come only from the static factories.
 */
using Devart.SytaTor.Utils.Profiles;

namespace Devart.SytaTor.UI.OptionsProfileDialog.ViewModel
{
    public class EditableProfile
    {
        public const int MaxNameLength = 80;

        private readonly OptionProfile _original;
        private OptionProfile _editable;
        private bool _optionsModified;

        private EditableProfile(OptionProfile original, OptionProfile editable)
        {
            _original = original;
            Editable = editable;
        }

        public OptionProfile Original
        {
            get { return _original; }
        }

        public OptionProfile Editable
        {
            get { return _editable; }
            private set { _editable = value; }
        }

        public ProfileKind Kind
        {
            // A missing Original counts as a user profile, and its status as OK.
            get { return _original?.Kind ?? ProfileKind.User; }
        }

        public ProfileStatus Status
        {
            get { return _original?.Status ?? ProfileStatus.OK; }
        }

        public string ProfileName
        {
            get { return (_editable ?? _original).ProfileName; }
            set { if (_editable != null) _editable.ProfileName = value; }
        }

        public string FilePath
        {
            get { return (_editable ?? _original).FilePath; }
            set { if (_editable != null) _editable.FilePath = value; }
        }

        public string AbsoluteFilePath
        {
            get { return (_editable ?? _original).AbsoluteFilePath; }
        }

        public bool IsAdded
        {
            // Added means new but backed by an Original whose name is null. Created means there is
            // no Original at all, as with CreateForNew.
            get { return IsNew && _original != null; }
        }

        public bool IsCreated
        {
            get { return IsNew && _original == null; }
        }

        public bool IsNew
        {
            get { return _original?.ProfileName == null; }
        }

        public bool IsModified
        {
            // Applies only to user profiles that are neither new nor removed. The options part
            // uses the flag last set by CheckOptionsModified and is not recomputed here; the name
            // part compares names ordinally.
            get { return Kind == ProfileKind.User && !IsNew && !IsRemoved && (IsOptionsModified || !string.Equals(_original.ProfileName, _editable.ProfileName)); }
        }

        public bool IsOptionsModified
        {
            get { return _optionsModified; }
            private set { _optionsModified = value; }
        }

        public bool IsRemoved
        {
            get { return Kind == ProfileKind.User && _editable == null; }
        }

        public void ApplyChanges()
        {
            // Non-user, new and removed profiles are skipped, so Original is written only for
            // existing user profiles that still have a working copy.
            if (Kind == ProfileKind.User && !IsNew && !IsRemoved)
                _editable.CopyOptionsTo(_original);
        }

        public void CheckOptionsModified()
        {
            // Must be called again after options change, or IsOptionsModified and IsModified keep
            // the old result.
            IsOptionsModified = !IsNew && !IsRemoved && !_editable.IsOptionsEqual(_original);
        }

        public void InitOptionsFrom(OptionProfile profile)
        {
            if (_editable != null)
                profile.CopyOptionsTo(_editable);
        }

        public void MarkRemoved()
        {
            // For an existing user profile this is undone by RevertChanges, which clones Original
            // again and clears the options flag.
            _editable = null;
        }

        public void RevertChanges()
        {
            if (Kind == ProfileKind.User && !IsNew)
            {
                _editable = (OptionProfile)_original.Clone();
                IsOptionsModified = false;
            }
        }

        public override string ToString()
        {
            return ProfileName;
        }

        #region static methods
        public static EditableProfile CreateForNew(OptionProfile original, string name, string filePath)
        {
            // Original stays null, so the result reports IsNew and IsCreated. The name and path
            // are set on the clone only.
            var res = new EditableProfile(null, (OptionProfile)original.Clone());
            res.Editable.ProfileName = name;
            res.Editable.FilePath = filePath;
            return res;
        }

        public static EditableProfile CreateForAdd(OptionProfile original)
        {
            return new EditableProfile(original, (OptionProfile)original.Clone());
        }

        public static EditableProfile CreateForExisting(OptionProfile original)
        {
            // Non-user profiles get a null working copy, so their name and path cannot be changed.
            // IsRemoved stays false for them because it checks Kind.
            return new EditableProfile(original, original.Kind == ProfileKind.User ? (OptionProfile)original.Clone() : null);
        }

        public static EditableProfile CreateForReadOnly(OptionProfile original)
        {
            return new EditableProfile(original, (OptionProfile)original.Clone());
        }
        #endregion
    }
}
