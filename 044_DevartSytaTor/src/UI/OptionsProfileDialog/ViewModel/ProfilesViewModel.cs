/*
 * Holds an editable copy of an option group's profiles and lets a dialog add, create, remove,
 * rename, reset and activate them before committing. Each OptionProfile from the group is wrapped
 * in an EditableProfile. Edits stay in that wrapper list until ApplyChanges writes files and hands
 * the surviving set and the chosen active profile back to the group. BeforeApplyChanges has to run
 * before ApplyChanges: it checks that each file to be written can be written and asks whether
 * removed profiles' files should be deleted, then stores that answer for ApplyChanges. Each
 * list-changing action ends by raising DataSetChanged, refreshing the command properties and
 * recomputing HasChanges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.SytaTor.Utils.Profiles;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Mvvm;
using System.Windows.Forms;
using Devart.SytaTor.UI.OptionsProfileDialog;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.Shell.Common;
using Devart.Shell.Core.Runtime;
using Devart.SytaTor.UI.Dialogs.Options.ProfileDialogs;

namespace Devart.SytaTor.UI.OptionsProfileDialog.ViewModel
{
  /// <summary>
  /// View model for editing option profiles.
  /// </summary>
  public abstract class ProfilesViewModel : ViewModelBase
  {
    #region Private fields

    /// <summary>
    /// The profile that becomes the group's active one on apply. It can differ from the group's
    /// current active profile.
    /// </summary>
    private EditableProfile activeProfile;
    private readonly ProfileOptionGroup optionGroup;
    private EditableProfile focusedProfile;
    private bool hasChanges;
    private readonly List<EditableProfile> profiles;
    /// <summary>
    /// Set by BeforeApplyChanges from the user's answer and read by ApplyChanges. When false,
    /// removed profiles are left out of the group but their files stay on disk.
    /// </summary>
    private bool removeRemovedFiles;
    private EventHandler dataChanged;
    private EventHandler dataSetChanged;
    #endregion

    #region Constructor

    public ProfilesViewModel(ProfileOptionGroup group)
    {
      this.optionGroup = group;
      this.profiles = new List<EditableProfile>();
      // User profiles are loaded from their files here so their options can be edited. Other kinds
      // are wrapped as they are.
      foreach (OptionProfile loaded in group)
      {
        if (loaded.Kind == ProfileKind.UserProfile)
          loaded.Load();
        var profile = EditableProfile.CreateForExisting(loaded);
        this.profiles.Add(profile);
        if (profile.Original == group.ActiveProfile)
          this.activeProfile = profile;
      }
      // If no wrapper matches the group's active profile, the first entry is used. An empty group
      // makes this index throw ArgumentOutOfRangeException.
      if (this.activeProfile == null)
        this.activeProfile = this.profiles[0];
      this.focusedProfile = this.ActiveProfile;
    }
    #endregion

    #region Protected methods

    protected virtual bool CheckForChanges()
    {
      // Switching the active profile counts as a change even when no profile was edited.
      if (this.ActiveProfile.Original != this.optionGroup.ActiveProfile)
        return true;
      return this.profiles.Find(val => val.IsModified || val.IsNew || val.IsRemoved) != null;
    }

    protected void OnDataChanged()
    {
      this.dataChanged?.Invoke(this, EventArgs.Empty);
    }

    protected void OnDataSetChanged()
    {
      this.dataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    protected void UpdateCommands()
    {
      // All of these properties derive from the focused and active profiles, so they are raised
      // together whenever either may have moved.
      OnPropertyChanged(
        "IsProfileFocused",
        "IsUserProfileFocused",
        "IsValidProfileFocused",
        "IsValidUserProfileFocused",
        "CanActivateProfile");
    }

    protected void UpdateHasChanges()
    {
      this.HasChanges = CheckForChanges();
    }

    #endregion

    #region Public methods

    public void ActivateProfile()
    {
      if (!CanActivateProfile)
        return;
      this.ActiveProfile = this.FocusedProfile;
      UpdateHasChanges();
    }

    public void AddProfile(Form parentForm)
    {
      // The file picker starts in the default profiles folder. Cancelling it or a failed load ends
      // here without opening the add dialog.
      var profile = SelectProfile(parentForm, DefaultProfilesLocation);
      if (profile == null)
        return;

      using (var dlg = new AddProfileDialog(new ViewModelInfo<AddProfileViewModel>(this, profile), NewProfileDialogHelpKeyword))
        dlg.ShowDialog(parentForm);
    }

    public void AddProfile(OptionProfile loaded, string name, bool activate)
    {
      // Only an existing entry for the same file with an OK status is reused. An entry with a bad
      // status at that path leads to a second entry.
      var profile = profiles.Find(val => FileUtils.ArePathsEqual(loaded.AbsoluteFilePath, val.AbsoluteFilePath) && val.Status.IsOK);
      if (profile == null)
      {
        // This variable first holds the full path. It becomes relative only when the path lies
        // under DefaultProfilesLocation: for example, C:\Profiles\ and C:\Profiles\a.xml give
        // a.xml.
        string relativePath = Path.GetFullPath(loaded.AbsoluteFilePath);
        if (relativePath.StartsWith(DefaultProfilesLocation))
        {
          relativePath = relativePath.Substring(DefaultProfilesLocation.Length);
        }
        profile = EditableProfile.CreateForAdd(loaded);
        profile.ProfileName = name;
        profile.FilePath = relativePath;
        this.profiles.Add(profile);
      }
      else
      {
        // A reused entry first loses its pending edits. Its options are then overwritten with the
        // loaded ones and its modified flag is rechecked.
        profile.RevertChanges();
        loaded.CopyOptionsTo(profile.Editable);
        profile.ProfileName = name;
        profile.CheckOptionsModified();
      }
      // The field is set directly and bypasses the ActiveProfile setter, so DataChanged is not
      // raised here. DataSetChanged below signals the refresh instead.
      if (activate)
        this.activeProfile = profile;
      OnDataSetChanged();
      UpdateCommands();
      UpdateHasChanges();
    }

    public virtual void ApplyChanges()
    {
      var savedFiles = new HashSet<OptionProfile>();
      foreach (EditableProfile profile in this.profiles)
      {
        // Default profiles are never saved, deleted or passed back in the set.
        if (profile.Kind == ProfileKind.DefaultProfile)
          continue;

        if (profile.IsRemoved)
        {
          if (this.removeRemovedFiles)
          {
            try
            {
              // Deletion failures are ignored, and the removed profile is still left out of the
              // set given to the group.
              File.Delete(profile.AbsoluteFilePath);
            }
            catch { }
          }
        }
        else if (profile.IsCreated || profile.IsModified || (profile.IsAdded && profile.IsOptionsModified))
        {
          // New or edited profiles, and added ones whose options changed, are written to disk, and
          // their editable copy joins the set.
          profile.Editable.Save();
          savedFiles.Add(profile.Editable);
        }
        else
          savedFiles.Add(profile.IsAdded ? profile.Editable : profile.Original);
      }
      // The editable copy is passed as active only if it was put in the set. Otherwise the
      // original object is passed, as for an untouched existing profile.
      this.optionGroup.ApplyChanges(savedFiles,
        this.activeProfile.Editable != null && savedFiles.Contains(this.activeProfile.Editable)
        ? this.activeProfile.Editable
        : this.activeProfile.Original);
    }

    public bool BeforeApplyChanges(Form parentForm)
    {
      var deleteErrors = new System.Text.StringBuilder();
      // Reset on every call, so a cancelled earlier prompt cannot leave deletion switched on.
      this.removeRemovedFiles = false;
      foreach (EditableProfile profile in this.profiles)
      {
        if (profile.Kind == ProfileKind.DefaultProfile)
          continue;

        string path = profile.AbsoluteFilePath;

        // This is the same condition ApplyChanges uses to choose which profiles to save, so each
        // file that will be written is probed here first.
        if (profile.IsCreated || profile.IsModified || (profile.IsAdded && profile.IsOptionsModified))
        {
          try
          {
            bool fileExists = File.Exists(path);
            if (fileExists && File.GetAttributes(path).HasFlag(FileAttributes.ReadOnly))
            {
              ServiceManager.Messages.ShowError(parentForm, string.Format(UIRes.ProfileOptionsPage_FileReadOnly_Msg, path));
              return false;
            }
            if (!fileExists)
            {
              if (System.IO.Directory.Exists(path))
              {
                ServiceManager.Messages.ShowError(parentForm, string.Format(UIRes.ProfileOptionsPage_FileIsFolder_Msg, path));
                return false;
              }
              // Create directory.
              string directory = System.IO.Path.GetDirectoryName(path);
              string newDirectory = null;
              // Walks up to the topmost missing ancestor. For C:\A\B\c.xml with only C:\A present,
              // newDirectory ends as C:\A\B.
              while (directory != null && !System.IO.Directory.Exists(directory))
              {
                newDirectory = directory;
                directory = System.IO.Path.GetDirectoryName(directory);
              }
              if (!string.IsNullOrEmpty(newDirectory))
              {
                // Creating and then removing that folder tests that it can be made. The profile
                // then skips the file probe below, since its file cannot exist yet.
                System.IO.Directory.CreateDirectory(newDirectory);
                try
                {
                  System.IO.Directory.Delete(newDirectory);
                }
                catch { }
                continue;
              }
            }
            // Opening the file read-write, creating it if needed, tests write access. A file that
            // only this probe created is deleted afterwards.
            using (var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite)) { }
            if (!fileExists)
            {
              try
              {
                System.IO.File.Delete(path);
              }
              catch { }
            }
          }
          catch (Exception ex)
          {
            // Any IO or access error stops the apply and shows the exception's message.
            ServiceManager.Messages.ShowError(parentForm, ex.Message);
            return false;
          }
        }
        else if (profile.IsRemoved && File.Exists(path))
        {
          // The warning heading is added once, before the first listed path.
          if (deleteErrors.Length == 0)
          {
            deleteErrors.AppendLine(UIRes.ProfileOptionsPage_DeleteProfileWarning_Msg);
            deleteErrors.AppendLine();
          }
          deleteErrors.AppendFormat("    -  {0}", path);
          deleteErrors.AppendLine();
        }
      }
      if (deleteErrors.Length > 0)
      {
        int result = ServiceManager.Messages.ShowMessage(parentForm,
          deleteErrors.ToString().Trim(),
          UIRes.ProfileOptionsPage_DeleteProfileWarning_Title,
          new[] {GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton},
          0, 2, MessageIcon.Question);
        // The answer is a button index: 2 (Cancel) aborts, 0 (Yes) turns on deletion, and 1 (No)
        // keeps the files but lets the apply continue.
        if (result == 2)
          return false;
        this.removeRemovedFiles = result == 0;
      }
      return true;
    }

    public bool BeforeDiscardChanges(Form parentForm)
    {
      // Returns true without asking when nothing changed. Otherwise only the first button (Yes)
      // allows discarding.
      return !this.HasChanges
        || ServiceManager.Messages.ShowMessage(parentForm,
            UIRes.ProfileOptionsPage_CancelWarning_Msg,
            null,
            new[] { GlossaryRes.YesButton, GlossaryRes.NoButton },
            0, 1, MessageIcon.Question) == 0;
    }

    public void CreateProfile(OptionProfile template, string name, string filePath, bool activate)
    {
      // As in AddProfile, an OK entry for the same file is reset and reused rather than
      // duplicated, and a path under the default folder is stored relative to it.
      var existing = profiles.Find(val => FileUtils.ArePathsEqual(filePath, val.AbsoluteFilePath) && val.Status.IsOK);
      if (existing == null)
      {
        filePath = Path.GetFullPath(filePath);
        if (filePath.StartsWith(DefaultProfilesLocation))
        {
          filePath = filePath.Substring(DefaultProfilesLocation.Length);
        }
        existing = EditableProfile.CreateForNew(template, name, filePath);
        this.profiles.Add(existing);
      }
      else
      {
        existing.RevertChanges();
        template.CopyOptionsTo(existing.Editable);
        existing.ProfileName = name;
        existing.CheckOptionsModified();
      }
      if (activate)
        this.activeProfile = existing;
      OnDataSetChanged();
      UpdateCommands();
      UpdateHasChanges();
    }

    public void CopyProfilePath()
    {
      if(IsUserProfileFocused)
        Clipboard.SetText(FocusedProfile.AbsoluteFilePath);
    }

    public virtual void DiscardChanges()
    {
      // Entries that exist only in this session are dropped first, so only wrappers of the group's
      // own profiles are reverted.
      this.profiles.RemoveAll(val => val.IsNew);
      this.profiles.ForEach(val => val.RevertChanges());
      // Active falls back to the wrapper of the group's active profile, or to the first entry if
      // none matches.
      this.ActiveProfile = this.profiles.Find(val => val.Original == this.optionGroup.ActiveProfile) ?? this.profiles[0];
      OnDataSetChanged();
      UpdateCommands();
      UpdateHasChanges();
    }
    
    public void NewProfile(Form parentForm)
    {
      // The template is the focused profile, or else the first profile not marked removed.
      using (var dlg = new NewProfileDialog(new ViewModelInfo<NewProfileViewModel>(this, this.FocusedProfile ?? profiles.Find(val => !val.IsRemoved)), NewProfileDialogHelpKeyword))
        dlg.ShowDialog(parentForm);
    }

    public abstract void OpenProfile(Form parentForm);

    public void RemoveProfile()
    {
      if (!IsUserProfileFocused)
        return;

      // Profiles never saved are dropped outright. Saved ones stay in the list marked removed, so
      // ApplyChanges can leave them out and optionally delete their files.
      if (FocusedProfile.IsNew)
        this.profiles.Remove(FocusedProfile);
      else
        FocusedProfile.MarkRemoved();
      // When the active profile is removed, activation passes to the first entry in list order
      // that is not marked removed.
      if (this.ActiveProfile == FocusedProfile)
        this.ActiveProfile = this.profiles.Find(val => !val.IsRemoved);
      OnDataSetChanged();
      UpdateCommands();
      UpdateHasChanges();
    }

    public void ProfileRenamed()
    {
      UpdateHasChanges();
    }

    public void ResetProfileToDefaults()
    {
      if (!IsValidUserProfileFocused)
        return;
      FocusedProfile.Editable.SetDefaults();
      FocusedProfile.CheckOptionsModified();
      UpdateHasChanges();
    }

    public OptionProfile SelectProfile(Form parentForm, string initialPath)
    {
      using (var dlg = new OpenFileDialog())
      {
        dlg.Title = UIRes.ProfileOptionPage_FileDialog_Title;
        dlg.Filter = GlossaryRes.XmlFileFilter + "|" + GlossaryRes.AnyFileFilter;
        dlg.RestoreDirectory = true;
        try
        {
          // If assigning the initial path throws, the default profiles folder is used instead.
          dlg.InitialDirectory = initialPath;
        }
        catch
        {
          dlg.InitialDirectory = DefaultProfilesLocation;
        }
        if (dlg.ShowDialog(parentForm) == DialogResult.OK)
        {
          // The option group creates the profile, which is then loaded from the chosen file. Only
          // a successful load is returned; otherwise the error is shown and null is returned, as
          // it is on cancel.
          var profile = this.optionGroup.CreateProfile();
          profile.FilePath = dlg.FileName; // Absolute path.
          var status = profile.Load();
          if (status.IsOK)
            return profile;
          ServiceManager.Messages.ShowMessage(parentForm,
            UIRes.ProfileOptionPage_ProfileLoadingError + " " + status.Description,
            UIRes.ProfileOptionPage_FileDialog_Title,
            new[] { GlossaryRes.OkButton }, 0, 0, MessageIcon.Error);
        }
        return null;
      }
    }

    protected virtual string NewProfileDialogHelpKeyword { get { return string.Empty; } }

    public bool ShouldMarkAsChanged(EditableProfile profile)
    {
      return profile.IsNew || profile.IsModified;
    }
    
    public void ShowProfileInExplorer(Form parentForm)
    {
      // explorer.exe with "/select,path" opens the containing folder with the file selected. A
      // missing file gets a warning instead.
      if (File.Exists(FocusedProfile.AbsoluteFilePath))
        System.Diagnostics.Process.Start("explorer.exe", string.Format("{0},{1}", "/select", FocusedProfile.AbsoluteFilePath));
      else
        ServiceManager.Messages.ShowMessage(parentForm,
          UIRes.ProfileOptionsPage_ShowInFolderWarning_Msg,
          UIRes.ProfileOptionsPage_ShowInFolderWarning_Title,
          new[] { GlossaryRes.OkButton }, 0, 0, MessageIcon.Warning);
    }

    public ValidationResult ValidateName(EditableProfile profile, string name)
    {
      if (string.IsNullOrEmpty(name))
        return ValidationResult.CreateError(string.Format(UIRes.NonEmptyFieldValidationError, UIRes.ProfileOptionPage_colName_Caption));
      // Names are compared case-sensitively and skip the profile itself and removed ones, so a
      // removed profile's name can be used again.
      if (this.profiles.Find(val => val != profile && !val.IsRemoved && val.ProfileName.Equals(name)) != null)
        return ValidationResult.CreateError(string.Format(UISR.OptionsProfileNewDialog_ErrorMsg_ProfileAlreadyExists, name));
      return ValidationResult.OKResult;
    }

    public ValidationResult ValidatePath(EditableProfile profile, string path)
    {
      if (string.IsNullOrEmpty(path))
        return ValidationResult.CreateError(string.Format(UIRes.NonEmptyFieldValidationError, UIRes.ProfileOptionPage_colFilePath_Caption));
      try
      {
        // A path ending in a directory separator has no file name and is rejected.
        if (String.IsNullOrEmpty(Path.GetFileName(path)))
          return ValidationResult.CreateError(UIRes.NonEmptyFileNameValidationError);
        // Relative paths are resolved against the default profiles folder, which is the same base
        // that AddProfile and CreateProfile strip.
        var fullPath = Path.IsPathRooted(path) ? path : Path.Combine(DefaultProfilesLocation, path);
        if (this.profiles.Find(val => val != profile && !val.IsRemoved && FileUtils.ArePathsEqual(val.AbsoluteFilePath, fullPath)) != null)
        {
          return ValidationResult.CreateError(string.Format(UISR.OptionsProfileNewDialog_ErrorMsg_ProfilePathExist, fullPath));
        }
      }
      catch(Exception ex)
      {
        // Path helpers can throw on malformed paths, and the exception message becomes the
        // validation error.
        return ValidationResult.CreateError(ex.Message);
      }
      return ValidationResult.OKResult;
    }
    #endregion


    #region Properties

    /// <summary>
    /// Gets or sets active option profile.
    /// </summary>
    public EditableProfile ActiveProfile
    {
      get { return this.activeProfile; }
      private set
      {
        // Only an actual change of value raises DataChanged and refreshes CanActivateProfile.
        if (SetPropertyValue(ref this.activeProfile, value))
        {
          OnDataChanged();
          OnPropertyChanged("CanActivateProfile");
        }
      }
    }

    /// <summary>
    /// True when a valid profile is focused and it is not already the active one.
    /// </summary>
    public bool CanActivateProfile => IsValidProfileFocused && this.focusedProfile != this.activeProfile;

    /// <summary>
    /// Exposes the live list, not a copy. Changes made through it raise no events and do not update
    /// HasChanges.
    /// </summary>
    public IList<EditableProfile> Data => this.profiles;

    public string DefaultProfilesLocation { get { return this.optionGroup.DefaultProfilesLocation; } }

    /// <summary>
    /// Gets or sets focused option profile.
    /// </summary>
    public EditableProfile FocusedProfile
    {
      get { return this.focusedProfile; }
      set
      {
        // A new focus refreshes the command properties, since all of them depend on the focused
        // profile.
        if (SetPropertyValue(ref this.focusedProfile, value))
          UpdateCommands();
      }
    }

    /// <summary>
    /// Gets a value indicating whether view model has changes.
    /// </summary>
    public bool HasChanges
    {
      get { return this.hasChanges; }
      private set { SetPropertyValue(ref this.hasChanges, value); }
    }

    /// <summary>
    /// Gets a value indicating whether a profile is focused.
    /// </summary>
    public bool IsProfileFocused => this.focusedProfile != null;

    /// <summary>
    /// Gets a value indicating whether a user profile is focused.
    /// </summary>
    public bool IsUserProfileFocused => this.focusedProfile?.Kind == ProfileKind.UserProfile;

    /// <summary>
    /// Gets a value indicating whether profile is focused and this profile is valid.
    /// </summary>
    public bool IsValidProfileFocused =>
     this.IsProfileFocused && this.focusedProfile.Status?.IsOK != false;

    /// <summary>
    /// Gets a value indicating whether user profile is focused and this profile is valid.
    /// </summary>
    public bool IsValidUserProfileFocused =>
      this.IsUserProfileFocused && this.focusedProfile.Status?.IsOK != false;
    #endregion

    #region Events

    /// <summary>
    /// Occurs when <see cref="Data"/> contents have changed.
    /// </summary>
    /// <remarks>
    /// This event may be used to re-bind a grid.
    /// </remarks>
    public event EventHandler DataChanged
    {
      // Handlers are stored in the private delegate that OnDataChanged invokes.
      add { this.dataChanged += value; }
      remove { this.dataChanged -= value; }
    }

    /// <summary>
    /// Occurs when <see cref="Data"/> has changed (a new collection has been assigned, or the <see cref="Data"/>
    /// property has changed).
    /// </summary>
    /// <remarks>
    /// <para>This event may be used to bind the <see cref="Data"/> collection to a grid.</para>
    /// <para>This event is quite different from the <see cref="DataChanged"/> event; use this event when you
    /// change the <see cref="Data"/> collection itself or the grid (the view).</para>
    /// </remarks>
    public event EventHandler DataSetChanged
    {
      // Handlers are stored in the private delegate that OnDataSetChanged invokes.
      add { this.dataSetChanged += value; }
      remove { this.dataSetChanged -= value; }
    }
    #endregion
  }
}
