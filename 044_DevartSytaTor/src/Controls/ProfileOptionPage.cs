/*
 * Shows the options profiles in a grid and lets the user edit, create, rename, activate, reset and
 * delete them. All changes are held in a working list of ProfileItem wrappers until ApplyChanges
 * writes them back to the profile group. LoadToControls builds profilesList from the group, binds
 * it to the grid and focuses the active profile. Menu and button handlers then change items,
 * ActiveProfile and deletedProfiles, and set IsProfilesChanged, which shows the warning label.
 * BeforeApplyChanges runs ahead of ApplyChanges to decide whether files of deleted profiles are
 * also removed from disk, and DiscardChanges rebuilds the list and resets the pending state.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using Wintellect.PowerCollections;

using DevExpress.Utils;
using DevExpress.Data;
using DevExpress.Utils.Text;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common.OptionGroup.Profiles;
using Devart.Shell.Common.Utils;

#endregion

namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// Options Profile Page
    /// </summary>
    public abstract class ProfileOptionPage : BaseOptionsControl
    {
        /// <summary>
        /// Grid column field names; the grid binds each column to the ProfileItem property of this
        /// name, and the draw, tooltip and editor handlers test columns against these constants.
        /// </summary>
        public const String FieldProfileName = "ProfileName";
        public const String FieldFilePath = "FilePath";

        protected IIocContainer container;
        /// <summary>
        /// Filled lazily by the ProfileOptionGroup property. CreateNewProfileDialog reads this
        /// field directly, so it depends on the property having been read first, which
        /// LoadToControls does through CreateProfileList.
        /// </summary>
        private ProfileOptionGroup profileManager;

        /// <summary>
        /// Working copy bound as the grid's data source; CustomRowFilter indexes it by list source
        /// row, and ApplyChanges empties it after saving.
        /// </summary>
        private List<ProfileItem> profilesList;

        /// <summary>
        /// Original profiles the user deleted in this session, created on the first delete;
        /// ApplyChanges removes them from the group and then clears the list.
        /// </summary>
        private List<IOptionProfile> deletedProfiles = null;
        /// <summary>
        /// Set by BeforeApplyChanges only when the user answers Yes to deleting profile files;
        /// reset by DiscardChanges.
        /// </summary>
        private Boolean deleteFiles = false;

        private bool isProfilesChanged = false;
        /// <summary>
        /// Set while a cell editor is open and pushed into IsProfilesChanged when the editor
        /// closes.
        /// </summary>
        private bool hasCellValueChanges = false;

        private IContainer components;
        private TableLayoutPanel tlpMainPanel;
        private LabelControl ohProfiles;
        private CustomGridControl gcProfiles;
        private CustomGridView gvProfiles;
        private GridColumn colName;
        private GridColumn colFilePath;
        private SimpleButton btEditOptions;
        private SimpleButton btNewProfile;
        private SimpleButton btActivate;
        private SimpleButton btShowInFolder;
        private BarManager barManager;
        private PopupMenu popupMenu;
        private BarButtonItem miEditOptions;
        private BarButtonItem miResetToDefaults;
        private BarButtonItem miActivate;
        private BarButtonItem miRename;
        private BarButtonItem miShowInFolder;
        private BarButtonItem miCopyFilePath;
        private BarButtonItem miDelete;
        private LabelControl lbWarning;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;

        /// <summary>
        /// The item that will become the group's active profile on apply; drawn in bold and
        /// compared by reference throughout.
        /// </summary>
        private ProfileItem ActiveProfile { get; set; }
        /// <summary>
        /// Null when the focused row is not a ProfileItem, for example when no row is focused;
        /// RefreshControls disables most commands in that case.
        /// </summary>
        private ProfileItem FocusedProfile { get { return gvProfiles.GetFocusedRow() as ProfileItem; } }

        /// <summary>
        /// Receives a clone of the profile's options, so the edit dialog can change it freely;
        /// EditOptions copies the clone back only on OK.
        /// </summary>
        protected abstract SizeableDialog CreateEditProfileDialog(IOptionProfile profile, Boolean isActive);
        protected abstract ProfileOptionGroup GetProfileOptionGroup();

        /// <summary>
        /// InitializeComponent must run first because it creates every control that the following
        /// lines touch. The columns get their field names before being added to the view, and the
        /// tooltip controller shows the full file path that CustomDrawCell may shorten.
        /// </summary>
        public ProfileOptionPage(IIocContainer container)
            : base()
        {
            this.container = container;

            InitializeComponent();
            InitializeStrings();

            miEditOptions.Glyph = ServiceManager.Images.GetImage(18);
            miShowInFolder.Glyph = ServiceManager.Images.GetImage(32);
            miDelete.Glyph = ServiceManager.Images.GetImage(8);

            colName.FieldName = FieldProfileName;
            colFilePath.FieldName = FieldFilePath;

            gvProfiles.Columns.Add(colName);
            gvProfiles.Columns.Add(colFilePath);

            gcProfiles.ToolTipController = new ToolTipController();
            gcProfiles.ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
        }

        // Parent dialog help keyword for new profile dialog.
        // Override when inherits from ProfileOptionPage class.
        protected virtual string NewProfileDialogHelpKeyword { get { return String.Empty; } }

        #region Protected Properties

        /// <summary>
        /// The setter ORs the new value into the flag, so once true it stays true: setting true and
        /// then false still reads true. Only DiscardChanges clears the backing field.
        /// </summary>
        protected Boolean IsProfilesChanged
        {
            get
            {
                return isProfilesChanged;
            }
            set
            {
                // The warning label follows the accumulated flag, not the value just assigned.
                lbWarning.Visible = isProfilesChanged |= value;
            }
        }

        /// <summary>
        /// Asks the subclass for the group once and reuses the cached result on later reads.
        /// </summary>
        protected ProfileOptionGroup ProfileOptionGroup
        {
            get
            {
                if (profileManager == null)
                    profileManager = GetProfileOptionGroup();
                return profileManager;
            }
        }

        #endregion Protected Properties

        #region Create Dialogs Methods

        /// <summary>
        /// Hands the dialog a read-only view of the working list, the active profile's name and the
        /// default folder; ActiveProfile must be set here or the call throws. When the user picks
        /// an existing file, its profile is loaded into a throwaway instance and its name is copied
        /// into the dialog; if the load fails, the name is left as it was.
        /// </summary>
        private OptionsProfileNewDialog CreateNewProfileDialog()
        {
            OptionsProfileNewDialog dialog = new OptionsProfileNewDialog(profilesList.AsReadOnly(), ActiveProfile.ProfileName,
                                                                       profileManager.DefaulProfileFolder, NewProfileDialogHelpKeyword);
            dialog.ProfilePathChanged += (s, a) =>
            {
                if (!String.IsNullOrEmpty(dialog.ProfilePath) && File.Exists(dialog.ProfilePath))
                {
                    IOptionProfile loadingProfile = ProfileOptionGroup.CreateProfile<IOptionProfile>();
                    loadingProfile.FilePath = dialog.ProfilePath;
                    if (loadingProfile.Load())
                        dialog.ProfileName = loadingProfile.ProfileName;
                }
            };
            return dialog;
        }

        #endregion Create Dialogs Methods

        /// <summary>
        /// Lets subclasses replace the header label text.
        /// </summary>
        protected void SetHeaderText(String text)
        {
            ohProfiles.Text = text;
        }

        #region BaseOptionsControl Members

        /// <summary>
        /// Order matters: the list must exist before it is bound, and rows must be bound before the
        /// active one can be found and focused.
        /// </summary>
        public override void LoadToControls()
        {
            CreateProfileList();

            InitGrid();

            FocusActiveProfile();
        }

        /// <summary>
        /// Wraps each group profile in a ProfileItem and remembers the one matching the group's
        /// active profile by reference. The stable sort groups items by Status while keeping the
        /// group's order within each status.
        /// </summary>
        private void CreateProfileList()
        {
            profilesList = new List<ProfileItem>();
            foreach (IOptionProfile profile in ProfileOptionGroup.Profiles)
            {
                var item = new ProfileItem(profile);
                profilesList.Add(item);

                if (ProfileOptionGroup.ActiveProfile == profile)
                    ActiveProfile = item;
            }

            // order profile list by status
            Algorithms.StableSortInPlace(profilesList, (p1, p2) => p1.Status.CompareTo(p2.Status));
        }

        /// <summary>
        /// Gives the name column a quarter of both columns' combined width. Division happens first,
        /// so 150 + 250 = 400 gives 400 / 100 * 25 = 100, while 399 gives 3 * 25 = 75.
        /// </summary>
        private void InitGrid()
        {
            gcProfiles.DataSource = profilesList;
            gvProfiles.Columns[ProfileOptionPage.FieldProfileName].Width = (gvProfiles.Columns[ProfileOptionPage.FieldProfileName].Width +
                gvProfiles.Columns[ProfileOptionPage.FieldFilePath].Width) / 100 * 25;
        }

        /// <summary>
        /// Every item's ModifiedProfile is added to the group, and the item held as ActiveProfile
        /// becomes the group's active profile. Queued deletions follow: each file is deleted only
        /// if deleteFiles was set and the file still exists, and the profile is then removed from
        /// the group.
        /// </summary>
        public override void ApplyChanges()
        {
            foreach (ProfileItem item in profilesList)
            {
                ProfileOptionGroup.AddProfile(item.ModifiedProfile);

                if (ActiveProfile == item)
                    ProfileOptionGroup.ActiveProfile = item.ModifiedProfile;
            }

            if (deletedProfiles != null && deletedProfiles.Count > 0)
            {
                foreach (IOptionProfile profile in deletedProfiles)
                {
                    if (deleteFiles && File.Exists(profile.FilePath))
                        File.Delete(profile.FilePath);

                    ProfileOptionGroup.RemoveProfile(profile);
                }
                deletedProfiles.Clear();
            }

            // Empties the working list, so the grid holds no rows until LoadToControls builds them
            // again.
            profilesList.Clear();
        }

        /// <summary>
        /// Rebuilds the working list from the group, which drops all unsaved edits. The flags are
        /// reset through their fields because the IsProfilesChanged setter cannot turn the flag
        /// off.
        /// </summary>
        public override void DiscardChanges()
        {
            CreateProfileList();

            if (deletedProfiles != null)
                deletedProfiles.Clear();

            deleteFiles = false;
            hasCellValueChanges = false;
            isProfilesChanged = false;
            lbWarning.Visible = false;
        }

        #region BeforeDiscardChanges

        /// <summary>
        /// Returns true without asking when nothing changed. Otherwise the result is the index of
        /// the button chosen: 0 (Yes) lets the discard proceed, and 1 (No) stops it.
        /// </summary>
        public override bool BeforeDiscardChanges(IWin32Window owner)
        {
            if (!IsProfilesChanged)
                return true;

            return ServiceManager.Messages.ShowCustomMessage(owner, ControlsSR.ProfileOptionsPage_CancelWarning_Msg, null,
                new[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 0, 1, MessageBoxIcon.Question) < 1;
        }

        #endregion BeforeDiscardChanges

        #region BeforeApplyChanges

        /// <summary>
        /// Only deleted profiles whose files still exist are listed for the user. The answer is Yes
        /// (0) to delete the files, No (1) to keep them but still apply, or Cancel (2) to stop the
        /// apply. If none of the files exist, no question is asked and deleteFiles keeps its value.
        /// </summary>
        public override bool BeforeApplyChanges(IWin32Window owner)
        {
            if (deletedProfiles == null || deletedProfiles.Count == 0)
                return true;

            var deletedNotEmptyFiled = deletedProfiles.Where(i => i != null && File.Exists(i.FilePath)).ToList();
            if (deletedNotEmptyFiled.Count > 0)
            {
                StringBuilder buffer = new StringBuilder();
                buffer.AppendLine(ControlsSR.ProfileOptionsPage_DeleteProfileWarning_Msg);
                buffer.AppendLine();

                foreach (IOptionProfile profile in deletedNotEmptyFiled)
                {
                    String message = String.Format("    {0}", profile.FilePath);
                    // The last path is appended without a line break so the message does not end
                    // with an empty line.
                    if (profile == deletedNotEmptyFiled.Last())
                        buffer.Append(message);
                    else
                        buffer.AppendLine(message);
                }

                int dialogResult = ServiceManager.Messages.ShowCustomMessage(owner, buffer.ToString(),
                    ControlsSR.ProfileOptionsPage_DeleteProfileWarning_Title, new[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0,
                    2, MessageBoxIcon.Question);

                if (dialogResult == 2)
                    return false;

                deleteFiles = dialogResult == 0;
            }
            return true;
        }

        #endregion BeforeApplyChanges

        #endregion BaseOptionsControl

        /// <summary>
        /// Starts with the warning hidden, whatever the designer state.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            lbWarning.Visible = false;
        }

        #region Menu Events

        /// <summary>
        /// While a cell editor is open, the F2 and Delete shortcuts are cancelled so the keys reach
        /// the editor instead of renaming or deleting the row.
        /// </summary>
        private void barManager_ShortcutItemClick(object sender, ShortcutItemClickEventArgs e)
        {
            e.Cancel = gvProfiles.ActiveEditor != null;
        }

        #region Cell events

        /// <summary>
        /// Records only that an edit produced a different value; the change is reported to
        /// IsProfilesChanged when the editor hides.
        /// </summary>
        private void gvProfiles_CellValueChanged(Object sender, CellValueChangedEventArgs e)
        {
            GridView view = sender as GridView;

            if (view.ActiveEditor.EditValue != view.ActiveEditor.OldEditValue)
                hasCellValueChanges = true;
        }

        private void gvProfiles_HiddenEditor(Object sender, EventArgs e)
        {
            // Because the setter ORs the value in, a false flag here leaves an earlier change
            // marked.
            IsProfilesChanged = hasCellValueChanges;
        }

        /// <summary>
        /// A blank or whitespace-only name is replaced by the old value, so a profile can never be
        /// renamed to an empty name.
        /// </summary>
        private void gvProfiles_ValidatingEditor(System.Object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            var activeEditor = gvProfiles.ActiveEditor;

            if (activeEditor == null)
                return;

            if (String.IsNullOrEmpty(activeEditor.Text.Trim()))
                e.Value = (String)activeEditor.OldEditValue;
        }

        #region Custom Display

        /// <summary>
        /// Row visibility comes only from ProfileItem.Visible. Marking the event handled keeps the
        /// grid's own filtering from overriding it.
        /// </summary>
        private void gvProfiles_CustomRowFilter(Object sender, RowFilterEventArgs e)
        {
            ProfileItem item = profilesList[e.ListSourceRow];
            if (item != null)
                e.Visible = item.Visible;
            e.Handled = true;
        }

        /// <summary>
        /// The grid reports the point in its own coordinates, so it is converted to screen
        /// coordinates before showing the menu.
        /// </summary>
        private void gvProfiles_PopupMenuShowing(System.Object sender, PopupMenuShowingEventArgs e)
        {
            this.popupMenu.ShowPopup(barManager, gcProfiles.PointToScreen(e.Point));
        }

        /// <summary>
        /// A double click opens the editor only when the Edit button is enabled, that is, for a
        /// profile whose status is Normal.
        /// </summary>
        private void gvProfiles_RowClick(Object sender, RowClickEventArgs e)
        {
            if (e.Clicks > 1 && btEditOptions.Enabled) // double click
                EditOptions(sender, e);
        }

        /// <summary>
        /// Only the Name cell can be edited, and never for a system profile.
        /// </summary>
        private void gvProfiles_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GridView view = sender as GridView;

            if (view.FocusedColumn != view.Columns[FieldProfileName])
                e.Cancel = true;

            e.Cancel = e.Cancel || FocusedProfile.IsSystem;
        }

        /// <summary>
        /// Re-evaluates which commands are enabled for the newly focused profile.
        /// </summary>
        private void gvProfiles_FocusedRowChanged(Object sender, FocusedRowChangedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Negative handles are not data rows and have no ProfileItem. The active profile is drawn
        /// bold, and any profile whose status is not Normal is grayed.
        /// </summary>
        private void gvProfiles_RowStyle(Object sender, RowStyleEventArgs e)
        {
            if (e.RowHandle < 0)
                return;

            ProfileItem item = (ProfileItem)gvProfiles.GetRow(e.RowHandle);

            // active
            if (ActiveProfile == item)
                e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);

            if (item.Status != ProfileStatus.Normal)
                e.Appearance.ForeColor = Color.Gray;
        }

        #region Custom Draw Cell - cut FilePath

        /// <summary>
        /// Sums the per-character widths that TextUtils returns for the text in the cell's font and
        /// format, giving its total drawn width.
        /// </summary>
        protected int GetTextWidth(RowCellCustomDrawEventArgs e, string text)
        {
            int[] measureString = TextUtils.GetMeasureString(e.Graphics, text, e.Appearance.Font, e.Appearance.GetStringFormat());
            int l = 0;

            for (int i = 0; i < measureString.Length; i++)
            {
                l += measureString[i];
            }

            return l;
        }

        /// <summary>
        /// For the file column, a path in the default profile folder (compared case-insensitively)
        /// shows only the file name. Any other path that is too wide for the cell is shortened by
        /// the search below.
        /// </summary>
        private void gvProfiles_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e.Column.FieldName == FieldFilePath)
            {
                if (String.Compare(Path.GetDirectoryName((String)e.CellValue), ProfileOptionGroup.DefaulProfileFolder, true) == 0)
                {
                    e.DisplayText = Path.GetFileName((String)e.CellValue);
                    return;
                }

                // Leaves 4 pixels of the cell bounds as padding around the text.
                int textBoundsWidth = e.Bounds.Width - 4;
                int textMeasuredWidth = GetTextWidth(e, e.DisplayText);

                if (textBoundsWidth < textMeasuredWidth)
                {
                    String displayText = e.DisplayText;
                    // A binary search over the length passed to GetShortPath looks for the longest
                    // shortened path that fits. When the midpoint equals a bound, the search steps
                    // past it so the loop always ends. For example, with 40 characters: try 20
                    // (fits), then 30 (too wide), then 25, and so on. displayText keeps the last
                    // candidate that fit.
                    int iMin = 0, iMax = e.DisplayText.Length;
                    while (iMin < iMax)
                    {
                        int i = (iMin + iMax) / 2;
                        String shortText = FileUtils.GetShortPath(e.DisplayText, i);
                        int shortTextMeasuredWidth = GetTextWidth(e, shortText);

                        if (textBoundsWidth < shortTextMeasuredWidth)
                            iMax = iMax == i ? i - 1 : i;
                        else
                        {
                            iMin = iMin == i ? i + 1 : i;
                            displayText = shortText;
                        }
                    }
                    // If no shortened candidate fits, displayText still holds the full text, and
                    // that is what gets drawn.
                    e.DisplayText = displayText;
                }
            }
        }

        #endregion Custom Draw Cell - cut FilePath

        #region Tooltip events

        /// <summary>
        /// Shows the full, unshortened file path as the tooltip when the mouse is over a file cell.
        /// </summary>
        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            GridHitInfo info = gvProfiles.CalcHitInfo(e.ControlMousePosition);
            if (info.HitTest == GridHitTest.RowCell
                && info.Column.FieldName == FieldFilePath)
            {
                Object value = gvProfiles.GetRowCellValue(info.RowHandle, info.Column);
                e.Info = new ToolTipControlInfo(value, value as String);
            }
        }

        #endregion Tooltip events

        #endregion Custom Display

        #endregion Cell events

        #endregion Menu Events

        /// <summary>
        /// Reports a read-only file to the user and returns true. A file that does not exist counts
        /// as writable, so profiles not yet saved pass.
        /// </summary>
        protected Boolean IsFileReadOnly(String filePath)
        {
            if (File.Exists(filePath) && (File.GetAttributes(filePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                ServiceManager.Messages.ShowError(this, String.Format(ControlsSR.ProfileOptionsPage_FileReadOnly_Msg, filePath));
                return true;
            }
            return false;
        }

        #region EditOptions

        /// <summary>
        /// Edits a clone, so cancelling the dialog leaves ModifiedProfile untouched; on OK the
        /// clone's options are copied back. The single | evaluates both operands, so
        /// CheckChangesAfterEdit runs even when the item already reports a change. Any exception
        /// goes to the shell's exception handler.
        /// </summary>
        private void EditOptions(System.Object sender, EventArgs e)
        {
            ProfileItem profileItem = FocusedProfile;
            if (profileItem == null || IsFileReadOnly(profileItem.FilePath))
                return;

            try
            {
                DialogResult dialogResult;
                SizeableDialog dialog = null;

                IOptionProfile cloneModifiedProfile = (IOptionProfile)profileItem.ModifiedProfile.Clone();
                using (dialog = CreateEditProfileDialog(cloneModifiedProfile, ActiveProfile == profileItem))
                    dialogResult = dialog.ShowDialog();

                if (dialogResult == DialogResult.OK)
                {
                    cloneModifiedProfile.CopyOptionsTo(profileItem.ModifiedProfile);
                    
                    IsProfilesChanged = profileItem.IsChanged | CheckChangesAfterEdit(dialog);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
        }


        /// <summary>
        /// Default reports no extra changes; subclasses can report dialog changes that live outside
        /// the profile's options.
        /// </summary>
        protected virtual Boolean CheckChangesAfterEdit(SizeableDialog dialog)
        {
            return false;
        }

        #endregion EditOptions

        /// <summary>
        /// Scans the data rows for the active item and selects and focuses it, using the loop index
        /// both as the data row index and as the row handle.
        /// </summary>
        protected void FocusActiveProfile()
        {
            if (ActiveProfile == null)
                return;

            for (int i = 0; i < gvProfiles.DataRowCount; i++)
                if (ActiveProfile.Equals(gvProfiles.GetRow(i)))
                {
                    gvProfiles.SelectRow(i);
                    gvProfiles.FocusedRowHandle = i;
                    break;
                }
        }

        #region ResetProfileOptions

        /// <summary>
        /// Resets the working ModifiedProfile, not the group's copy, so DiscardChanges can still
        /// undo it.
        /// </summary>
        protected void ResetProfileOptions(System.Object sender, EventArgs e)
        {
            ProfileItem profileItem = FocusedProfile;
            if (IsFileReadOnly(profileItem.FilePath))
                return;

            ProfileOptionGroup.ResetProfileToDefaults(profileItem.ModifiedProfile);
            IsProfilesChanged = profileItem.IsChanged;
        }

        #endregion ResetProfileOptions

        #region ShowInFolder

        /// <summary>
        /// The file may have been removed since the controls were refreshed, so its existence is
        /// checked again before opening the folder.
        /// </summary>
        private void ShowInFolder(System.Object sender, EventArgs e)
        {
            String filePath = FocusedProfile.FilePath;
            if (File.Exists(filePath))
                FocusInFolder(filePath);
            else
                ShowProfileNotFoundMessage();
        }

        private void FocusInFolder(string path)
        {
            // Explorer's /select option opens the containing folder with the file highlighted; the
            // path is quoted so spaces do not split it.
            Process.Start("explorer.exe", String.Format("{0},\"{1}\"", "/select", path));
        }

        #endregion ShowInFolder

        #region DeleteProfile

        /// <summary>
        /// Only items that have an OriginalProfile are queued for removal from the group, while the
        /// grid row is deleted either way. If the deleted item was active, the first item in
        /// profilesList whose Visible is true becomes active.
        /// </summary>
        private void DeleteProfile(System.Object sender, EventArgs e)
        {
            ProfileItem profileItem = FocusedProfile;

            if (deletedProfiles == null)
                deletedProfiles = new List<IOptionProfile>(profilesList.Count);

            if (profileItem.OriginalProfile != null)
                deletedProfiles.Add(profileItem.OriginalProfile);

            gvProfiles.DeleteRow(gvProfiles.FocusedRowHandle);

            // was deleted active profile
            if (ActiveProfile == profileItem)
            {
                foreach (ProfileItem item in profilesList)
                    if (item.Visible)
                    {
                        ActiveProfile = item;
                        break;
                    }
            }

            IsProfilesChanged = true;
            Refresh();
        }

        /// <summary>
        /// Shown when the profile's file is not on disk.
        /// </summary>
        private void ShowProfileNotFoundMessage()
        {
            ServiceManager.Messages.ShowCustomMessage(this, ControlsSR.ProfileOptionsPage_ShowInFolderWarning_Msg,
                ControlsSR.ProfileOptionsPage_ShowInFolderWarning_Title, new[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Exclamation);
        }

        #endregion DeleteProfile

        #region RenameProfile

        /// <summary>
        /// Moves focus to the Name column first, since ShowingEditor cancels the editor on any
        /// other column.
        /// </summary>
        private void RenameProfile(System.Object sender, EventArgs e)
        {
            if (gvProfiles.FocusedColumn.FieldName != FieldProfileName)
                gvProfiles.FocusedColumn = gvProfiles.Columns[FieldProfileName];
            gvProfiles.ShowEditor();
        }

        #endregion RenameProfile

        #region CopyFilePath

        /// <summary>
        /// Copies the focused profile's full path, not the shortened display text.
        /// </summary>
        private void CopyFilePath(System.Object sender, EventArgs e)
        {
            Clipboard.SetText(FocusedProfile.FilePath);
        }

        #endregion CopyFilePath

        #region NewProfile

        /// <summary>
        /// The using statement wraps the whole if block, so the dialog is disposed after the new
        /// profile is built. An existing file is loaded, and a load failure raises a
        /// MessageException out of the handler. Otherwise, when a base profile other than the
        /// default options is named, its options are copied from the matching item's
        /// ModifiedProfile, and the last name match wins.
        /// </summary>
        private void NewProfile(System.Object sender, EventArgs e)
        {
            using (OptionsProfileNewDialog dlg = CreateNewProfileDialog())

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                IOptionProfile profile = ProfileOptionGroup.CreateProfile<IOptionProfile>();
                profile.ProfileName = dlg.ProfileName;
                profile.FilePath = dlg.ProfilePath;

                // load exists profile
                if (File.Exists(profile.FilePath))
                {
                    if (!profile.Load())
                        throw new MessageException(ControlsSR.OptionsProfileNewDialog_ExceptionMsg_InvalidProfile);
                }
                // create new
                else if (!String.IsNullOrEmpty(dlg.BaseProfile) && dlg.BaseProfile != ControlsSR.OptionsProfileNewDialog_DefaultOptions_Text)
                {
                    IOptionProfile baseProfile = null;

                    // can be changed/renamed
                    foreach (ProfileItem item in this.profilesList)
                    {
                        if (item.ProfileName == dlg.BaseProfile)
                            baseProfile = item.ModifiedProfile;
                    }

                    baseProfile.CopyOptionsTo(profile);
                }

                // The new item is appended at the end of the list and is not re-sorted by status.
                var newItem = new ProfileItem(profile);
                profilesList.Add(newItem);

                if (dlg.IsActive)
                    ActiveProfile = newItem;

                IsProfilesChanged = true;
                Refresh();
            }
        }

        #endregion NewProfile

        #region Refresh Controls And Actions On Click

        /// <summary>
        /// Rebinds the grid to pick up list changes, then updates which commands are enabled.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            this.gcProfiles.RefreshDataSource();
            this.RefreshControls();
        }

        /// <summary>
        /// With no focused profile every command is disabled. System profiles cannot be renamed or
        /// deleted, and editing and activation require Normal status. Reset is also allowed when
        /// IsInvisible has a value, and Show In Folder requires the file to exist.
        /// </summary>
        protected virtual void RefreshControls()
        {
            if (FocusedProfile == null)
            {
                miRename.Enabled = miDelete.Enabled = miEditOptions.Enabled = btEditOptions.Enabled = miActivate.Enabled =
                    btActivate.Enabled = miResetToDefaults.Enabled = miShowInFolder.Enabled = btShowInFolder.Enabled = false;
                return;
            }

            miRename.Enabled = miDelete.Enabled = !FocusedProfile.IsSystem;

            miEditOptions.Enabled = btEditOptions.Enabled = miActivate.Enabled = btActivate.Enabled =
                FocusedProfile.Status == ProfileStatus.Normal;

            miResetToDefaults.Enabled = FocusedProfile.Status == ProfileStatus.Normal || FocusedProfile.ModifiedProfile.IsInvisible.HasValue;

            miShowInFolder.Enabled = btShowInFolder.Enabled = File.Exists(FocusedProfile.FilePath);
        }

        #region ActivateProfile

        /// <summary>
        /// Marks a change only when the focused profile is not already the active one.
        /// </summary>
        private void ActivateProfileHandler(System.Object sender, EventArgs e)
        {
            if (ActiveProfile != FocusedProfile)
            {
                ActiveProfile = FocusedProfile;
                IsProfilesChanged = true;

                Refresh();
            }
        }

        #endregion ActivateProfile

        #endregion Refresh Controls And Actions On Click

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Lays out four equal columns and four rows: the header, a grid that takes the remaining
        /// height, the buttons, and the warning label. The bar manager supplies the context menu
        /// and the F2 and Delete shortcuts.
        /// </summary>
        private void InitializeComponent()
        {
            this.tlpMainPanel = new TableLayoutPanel();
            this.ohProfiles = new LabelControl();
            this.gcProfiles = new CustomGridControl();
            this.gvProfiles = new CustomGridView();
            this.barManager = new BarManager();
            this.miEditOptions = new BarButtonItem();
            this.miResetToDefaults = new BarButtonItem();
            this.miActivate = new BarButtonItem();
            this.miRename = new BarButtonItem();
            this.miShowInFolder = new BarButtonItem();
            this.miCopyFilePath = new BarButtonItem();
            this.miDelete = new BarButtonItem();
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.btEditOptions = new SimpleButton();
            this.btNewProfile = new SimpleButton();
            this.btActivate = new SimpleButton();
            this.btShowInFolder = new SimpleButton();
            this.lbWarning = new LabelControl();
            this.colName = new GridColumn();
            this.colFilePath = new GridColumn();
            this.popupMenu = new PopupMenu();
            this.tlpMainPanel.SuspendLayout();
            ((ISupportInitialize)(this.gcProfiles)).BeginInit();
            ((ISupportInitialize)(this.gvProfiles)).BeginInit();
            ((ISupportInitialize)(this.barManager)).BeginInit();
            ((ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMainPanel
            // 
            this.tlpMainPanel.ColumnCount = 4;
            this.tlpMainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tlpMainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tlpMainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tlpMainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tlpMainPanel.Controls.Add(this.ohProfiles, 0, 0);
            this.tlpMainPanel.Controls.Add(this.gcProfiles, 0, 1);
            this.tlpMainPanel.Controls.Add(this.btEditOptions, 0, 2);
            this.tlpMainPanel.Controls.Add(this.btNewProfile, 1, 2);
            this.tlpMainPanel.Controls.Add(this.btActivate, 2, 2);
            this.tlpMainPanel.Controls.Add(this.btShowInFolder, 3, 2);
            this.tlpMainPanel.Controls.Add(this.lbWarning, 0, 3);
            this.tlpMainPanel.Dock = DockStyle.Fill;
            this.tlpMainPanel.Location = new Point(0, 0);
            this.tlpMainPanel.Margin = new Padding(0);
            this.tlpMainPanel.Name = "tlpMainPanel";
            this.tlpMainPanel.RowCount = 4;
            this.tlpMainPanel.RowStyles.Add(new RowStyle());
            this.tlpMainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpMainPanel.RowStyles.Add(new RowStyle());
            this.tlpMainPanel.RowStyles.Add(new RowStyle());
            this.tlpMainPanel.Size = new Size(471, 314);
            this.tlpMainPanel.TabIndex = 0;
            // 
            // ohProfiles
            // 
            this.ohProfiles.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.tlpMainPanel.SetColumnSpan(this.ohProfiles, 4);
            this.ohProfiles.AutoSize = true;
            this.ohProfiles.TabStop = false;
            this.ohProfiles.LineVisible = true;
            this.ohProfiles.Dock = DockStyle.Top;
            this.ohProfiles.LineLocation = LineLocation.Top;
            this.ohProfiles.Location = new Point(4, 0);
            this.ohProfiles.Margin = new Padding(4, 0, 0, 4);
            this.ohProfiles.Name = "ohProfiles";
            this.ohProfiles.Size = new Size(467, 13);
            this.ohProfiles.TabIndex = 0;
            this.ohProfiles.Text = "Options Profiles";
            // 
            // gcProfiles
            // 
            this.tlpMainPanel.SetColumnSpan(this.gcProfiles, 4);
            this.gcProfiles.CurrentPageOffset = 0;
            this.gcProfiles.Dock = DockStyle.Fill;
            this.gcProfiles.EditImmediatelly = false;
            this.gcProfiles.Location = new Point(0, 21);
            this.gcProfiles.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.gcProfiles.MainView = this.gvProfiles;
            this.gcProfiles.Margin = new Padding(0, 4, 0, 4);
            this.gcProfiles.MenuManager = this.barManager;
            this.gcProfiles.Name = "gcProfiles";
            this.gcProfiles.PopupMenu = null;
            this.gcProfiles.Size = new Size(471, 220);
            this.gcProfiles.TabIndex = 0;
            this.gcProfiles.UseDisabledStatePainter = false;
            this.gcProfiles.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvProfiles});
            // 
            // gvProfiles
            // 
            this.gvProfiles.AllowEditorNullInput = false;
            this.gvProfiles.AllowReorderingDuringCustomization = false;
            this.gvProfiles.AlwaysShowHint = true;
            this.gvProfiles.BestFitMaxColumnsCount = ((ushort)(0));
            this.gvProfiles.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.gvProfiles.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
            this.gvProfiles.DoubleClickSupressesClick = false;
            this.gvProfiles.FocusRectStyle = DrawFocusRectStyle.CellFocus;
            this.gvProfiles.GridControl = this.gcProfiles;
            this.gvProfiles.KeepSelection = false;
            this.gvProfiles.Name = "gvProfiles";
            this.gvProfiles.OptionsBehavior.AllowAddRows = DefaultBoolean.True;
            this.gvProfiles.OptionsBehavior.AllowDeleteRows = DefaultBoolean.True;
            this.gvProfiles.OptionsBehavior.EditorShowMode = EditorShowMode.Click;
            this.gvProfiles.OptionsCustomization.AllowColumnMoving = false;
            this.gvProfiles.OptionsCustomization.AllowFilter = false;
            this.gvProfiles.OptionsCustomization.AllowGroup = false;
            this.gvProfiles.OptionsCustomization.AllowQuickHideColumns = false;
            this.gvProfiles.OptionsCustomization.AllowSort = false;
            this.gvProfiles.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gvProfiles.OptionsFilter.AllowFilterEditor = false;
            this.gvProfiles.OptionsFilter.AllowMRUFilterList = false;
            this.gvProfiles.OptionsMenu.EnableColumnMenu = false;
            this.gvProfiles.OptionsMenu.EnableFooterMenu = false;
            this.gvProfiles.OptionsMenu.EnableGroupPanelMenu = false;
            this.gvProfiles.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
            this.gvProfiles.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.gvProfiles.OptionsNavigation.AutoMoveRowFocus = false;
            this.gvProfiles.OptionsNavigation.UseOfficePageNavigation = false;
            this.gvProfiles.OptionsNavigation.UseTabKey = false;
            this.gvProfiles.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvProfiles.OptionsSelection.MultiSelect = false;
            this.gvProfiles.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
            this.gvProfiles.OptionsView.ShowGroupPanel = false;
            this.gvProfiles.OptionsView.ShowIndicator = false;
            this.gvProfiles.UseGdiPlusPainter = false;
            this.gvProfiles.ShowingEditor += new CancelEventHandler(this.gvProfiles_ShowingEditor);
            this.gvProfiles.CellValueChanged += new CellValueChangedEventHandler(this.gvProfiles_CellValueChanged);
            this.gvProfiles.CustomDrawCell += new RowCellCustomDrawEventHandler(this.gvProfiles_CustomDrawCell);
            this.gvProfiles.CustomRowFilter += new RowFilterEventHandler(this.gvProfiles_CustomRowFilter);
            this.gvProfiles.FocusedRowChanged += new FocusedRowChangedEventHandler(this.gvProfiles_FocusedRowChanged);
            this.gvProfiles.PopupMenuShowing += new PopupMenuShowingEventHandler(this.gvProfiles_PopupMenuShowing);
            this.gvProfiles.RowClick += new RowClickEventHandler(this.gvProfiles_RowClick);
            this.gvProfiles.RowStyle += new RowStyleEventHandler(this.gvProfiles_RowStyle);
            this.gvProfiles.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.gvProfiles_ValidatingEditor);
            this.gvProfiles.HiddenEditor += new EventHandler(this.gvProfiles_HiddenEditor);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new BarItem[] {
            this.miEditOptions,
            this.miResetToDefaults,
            this.miActivate,
            this.miRename,
            this.miShowInFolder,
            this.miCopyFilePath,
            this.miDelete});
            this.barManager.MaxItemId = 7;
            this.barManager.ShortcutItemClick += new ShortcutItemClickEventHandler(this.barManager_ShortcutItemClick);
            // 
            // miEditOptions
            // 
            this.miEditOptions.Caption = "Edit Profile...";
            this.miEditOptions.Id = 0;
            this.miEditOptions.Name = "miEditOptions";
            this.miEditOptions.ItemClick += new ItemClickEventHandler(this.EditOptions);
            // 
            // miResetToDefaults
            // 
            this.miResetToDefaults.Caption = "Reset To Defaults";
            this.miResetToDefaults.Id = 1;
            this.miResetToDefaults.Name = "miResetToDefaults";
            this.miResetToDefaults.ItemClick += new ItemClickEventHandler(this.ResetProfileOptions);
            // 
            // miActivate
            // 
            this.miActivate.Caption = "Activate";
            this.miActivate.Id = 2;
            this.miActivate.Name = "miActivate";
            this.miActivate.ItemClick += new ItemClickEventHandler(this.ActivateProfileHandler);
            // 
            // miRename
            // 
            this.miRename.Caption = "Rename";
            this.miRename.Id = 3;
            this.miRename.ItemShortcut = new BarShortcut(Keys.F2);
            this.miRename.Name = "miRename";
            this.miRename.ItemClick += new ItemClickEventHandler(this.RenameProfile);
            // 
            // miShowInFolder
            // 
            this.miShowInFolder.Caption = "Show In Folder";
            this.miShowInFolder.Id = 4;
            this.miShowInFolder.Name = "miShowInFolder";
            this.miShowInFolder.ItemClick += new ItemClickEventHandler(this.ShowInFolder);
            // 
            // miCopyFilePath
            // 
            this.miCopyFilePath.Caption = "Copy File Path";
            this.miCopyFilePath.Id = 5;
            this.miCopyFilePath.Name = "miCopyFilePath";
            this.miCopyFilePath.ItemClick += new ItemClickEventHandler(this.CopyFilePath);
            // 
            // miDelete
            // 
            this.miDelete.Caption = "Delete";
            this.miDelete.Id = 6;
            this.miDelete.ItemShortcut = new BarShortcut(Keys.Delete);
            this.miDelete.Name = "miDelete";
            this.miDelete.ItemClick += new ItemClickEventHandler(this.DeleteProfile);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = DockStyle.Top;
            this.barDockControlTop.Location = new Point(0, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = DockStyle.Bottom;
            this.barDockControlBottom.Location = new Point(0, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = DockStyle.Left;
            this.barDockControlLeft.Location = new Point(0, 0);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = DockStyle.Right;
            this.barDockControlRight.Location = new Point(0, 0);
            // 
            // btEditOptions
            // 
            this.btEditOptions.Dock = DockStyle.Fill;
            this.btEditOptions.Enabled = false;
            this.btEditOptions.Location = new Point(0, 249);
            this.btEditOptions.Margin = new Padding(0, 4, 2, 8);
            this.btEditOptions.Name = "btEditOptions";
            this.btEditOptions.Size = new Size(115, 23);
            this.btEditOptions.TabIndex = 1;
            this.btEditOptions.Text = "&Edit Profile...";
            this.btEditOptions.Click += new EventHandler(this.EditOptions);
            // 
            // btNewProfile
            // 
            this.btNewProfile.Dock = DockStyle.Fill;
            this.btNewProfile.Location = new Point(119, 249);
            this.btNewProfile.Margin = new Padding(2, 4, 2, 8);
            this.btNewProfile.Name = "btNewProfile";
            this.btNewProfile.Size = new Size(113, 23);
            this.btNewProfile.TabIndex = 2;
            this.btNewProfile.Text = "&New Profile...";
            this.btNewProfile.Click += new EventHandler(this.NewProfile);
            // 
            // btActivate
            // 
            this.btActivate.Dock = DockStyle.Fill;
            this.btActivate.Enabled = false;
            this.btActivate.Location = new Point(236, 249);
            this.btActivate.Margin = new Padding(2, 4, 2, 8);
            this.btActivate.Name = "btActivate";
            this.btActivate.Size = new Size(113, 23);
            this.btActivate.TabIndex = 3;
            this.btActivate.Text = "&Activate";
            this.btActivate.Click += new EventHandler(this.ActivateProfileHandler);
            // 
            // btShowInFolder
            // 
            this.btShowInFolder.Dock = DockStyle.Fill;
            this.btShowInFolder.Enabled = false;
            this.btShowInFolder.Location = new Point(353, 249);
            this.btShowInFolder.Margin = new Padding(2, 4, 0, 8);
            this.btShowInFolder.Name = "btShowInFolder";
            this.btShowInFolder.Size = new Size(118, 23);
            this.btShowInFolder.TabIndex = 4;
            this.btShowInFolder.Text = "Show In &Folder";
            this.btShowInFolder.Click += new EventHandler(this.ShowInFolder);
            // 
            // lbWarning
            // 
            this.lbWarning.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            this.lbWarning.Appearance.Image = ServiceManager.Images.GetImage(21);
            this.lbWarning.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            this.tlpMainPanel.SetColumnSpan(this.lbWarning, 4);
            this.lbWarning.ImageAlignToText = ImageAlignToText.LeftCenter;
            this.lbWarning.Location = new Point(4, 280);
            this.lbWarning.Margin = new Padding(4, 0, 0, 8);
            this.lbWarning.Name = "lbWarning";
            this.lbWarning.Size = new Size(231, 26);
            this.lbWarning.TabIndex = 9;
            this.lbWarning.Text = "One or more profiles have been changed.\r\nPress OK button to save changes.";
            this.lbWarning.Visible = false;
            // 
            // colName
            // 
            this.colName.Caption = "Name";
            this.colName.Name = "colName";
            this.colName.Visible = true;
            this.colName.VisibleIndex = 100000;
            // 
            // colFilePath
            // 
            this.colFilePath.Caption = "File";
            this.colFilePath.Name = "colFilePath";
            this.colFilePath.Visible = true;
            this.colFilePath.VisibleIndex = 100000;
            // 
            // popupMenu
            // 
            this.popupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this.miEditOptions),
            new LinkPersistInfo(this.miResetToDefaults),
            new LinkPersistInfo(this.miActivate, true),
            new LinkPersistInfo(this.miRename),
            new LinkPersistInfo(this.miShowInFolder),
            new LinkPersistInfo(this.miCopyFilePath),
            new LinkPersistInfo(this.miDelete, true)});
            this.popupMenu.Manager = this.barManager;
            this.popupMenu.Name = "popupMenu";
            // 
            // ProfileOptionPage
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tlpMainPanel);
            this.Name = "ProfileOptionPage";
            this.Size = new Size(471, 314);
            this.tlpMainPanel.ResumeLayout(false);
            this.tlpMainPanel.PerformLayout();
            ((ISupportInitialize)(this.gcProfiles)).EndInit();
            ((ISupportInitialize)(this.gvProfiles)).EndInit();
            ((ISupportInitialize)(this.barManager)).EndInit();
            ((ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Replaces the designer's captions with resource strings, so it must run after
        /// InitializeComponent.
        /// </summary>
        private void InitializeStrings()
        {
            ohProfiles.Text = UIRes.ProfileOptionPage_ohProfiles_Text;
            miEditOptions.Caption = UIRes.ProfileOptionPage_miEditOptions_Caption;
            miResetToDefaults.Caption = UIRes.ProfileOptionPage_miResetToDefaults_Caption;
            miActivate.Caption = UIRes.ProfileOptionPage_miActivate_Caption;
            miRename.Caption = UIRes.ProfileOptionPage_miRename_Caption;
            miShowInFolder.Caption = UIRes.ProfileOptionPage_miShowInFolder_Caption;
            miCopyFilePath.Caption = UIRes.ProfileOptionPage_miCopyFilePath_Caption;
            miDelete.Caption = UIRes.ProfileOptionPage_miDelete_Caption;
            btEditOptions.Text = UIRes.ProfileOptionPage_btEditOptions_Text;
            btNewProfile.Text = UIRes.ProfileOptionPage_btNewProfile_Text;
            btActivate.Text = UIRes.ProfileOptionPage_btActivate_Text;
            btShowInFolder.Text = UIRes.ProfileOptionPage_btShowInFolder_Text;
            lbWarning.Text = UIRes.ProfileOptionPage_lbWarning_Text;
            colName.Caption = UIRes.ProfileOptionPage_colName_Caption;
            colFilePath.Caption = UIRes.ProfileOptionPage_colFilePath_Caption;
        }
    }
}
