/*
 * Shows profiles in a grid grouped by kind, with data, commands and item states supplied by a
 * ProfilesViewModel that profilesMvvmContext creates. The container constructor sets images,
 * shortcuts, editors, columns, grouping and sorting. LoadToControls then builds the view model
 * from the subclass's GetViewModelInfo and wires data, focus, events and command bindings. The
 * grid event handlers ask the view model how to draw rows, which rows to hide, which cells may be
 * edited and whether a new name is valid. The Apply and Discard overrides forward to the view
 * model only once it exists, so calling them before LoadToControls does nothing or returns true.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.MVVM;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.SytaTor.Utils.Profiles;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Core.Mvvm;
using Devart.Shell.Core.Runtime;

#endregion
namespace Devart.SytaTor.UI.OptionsProfileDialog
{
  public abstract partial class ProfileOptionPage : BaseOptionsControl
  {
    /// <summary>
    /// Runs the designer setup first, so the controls already exist when FixInitializeComponent
    /// overwrites their designer captions with UIRes strings.
    /// </summary>
    public ProfileOptionPage()
    {
      InitializeComponent();
      FixInitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor, so every control exists before the images,
    /// shortcuts and columns below are configured.
    /// </summary>
    public ProfileOptionPage(IIocContainer container)
      : this()
    {
      this.container = container;
      // images
      barManager1.Images = ServiceManager.Images.ImageList;
      miOpen.ImageIndex = ServiceManager.Images.GetImageIndex(18);
      miShowInFolder.ImageIndex = ServiceManager.Images.GetImageIndex(32);
      miDelete.ImageIndex = ServiceManager.Images.GetImageIndex(8);

      // These shortcuts fire through barManager1, whose ShortcutItemClick handler, GlobalHotKey,
      // cancels them unless the grid has focus and no cell editor is open.
      miRename.ItemShortcut = new BarShortcut(Keys.F2);
      miDelete.ItemShortcut = new BarShortcut(Keys.Delete);
      // events
      miRename.ItemClick += RenameClick;

      // Open is drawn bold because it is also the double-click action handled in
      // GvProfiles_RowClick.
      miOpen.ItemAppearance.SetFont(VisualStyleConstants.FontUIBold);

      lbWarning.Appearance.Image = ServiceManager.Images.GetImage(21);
      lbWarning.IndentBetweenImageAndText = 8;

      // Caps an in-place edit of a profile name at 80 characters.
      var repEdit = new RepositoryItemTextEdit
      {
        MaxLength = 80
      };
      gcProfiles.RepositoryItems.Add(repEdit);

      colName.FieldName = nameof(EditableProfile.ProfileName);
      colName.ColumnEdit = repEdit;

      colFilePath.FieldName = nameof(EditableProfile.FilePath);
      colFilePath.AppearanceCell.Options.UseTextOptions = true;
      // EllipsisPath shortens a long path in the middle, so both the start and the file name stay
      // visible.
      colFilePath.AppearanceCell.TextOptions.Trimming = Trimming.EllipsisPath;

      // Maps each ProfileKind value to a UIRes caption, so Kind cells and group rows show text
      // instead of the enum name.
      var imageRep = new RepositoryItemImageComboBox();
      imageRep.Items.AddRange(new[]
      {
        new ImageComboBoxItem(UIRes.ProfileOptionPage_YourProfiles, ProfileKind.UserDefined),
        new ImageComboBoxItem(UIRes.ProfileOptionPage_DevartProfiles, ProfileKind.Devart)
      });
      gcProfiles.RepositoryItems.Add(imageRep);

      colType.FieldName = nameof(EditableProfile.Kind);
      colType.ColumnEdit = imageRep;
      // Sorting by value orders the groups by the ProfileKind value, not by their localized
      // captions.
      colType.SortMode = ColumnSortMode.Value;

      // view
      gvProfiles.AllowEditByKeyPress = false;
      gvProfiles.BorderStyle = BorderStyles.Default;
      gvProfiles.Columns.Add(colName);
      gvProfiles.Columns.Add(colFilePath);
      gvProfiles.Columns.Add(colType);
      // grouping split view
      colType.Group();
      // width
      colName.Width = 35;
      colFilePath.Width = 65;
      // default sorting
      gvProfiles.SortInfo.Add(new GridColumnSortInfo(colName, DevExpress.Data.ColumnSortOrder.Ascending));

      // The handler shows the absolute path as a tooltip over File Path cells.
      gcProfiles.ToolTipController = new ToolTipController();
      gcProfiles.ToolTipController.GetActiveObjectInfo += GcProfiles_GetActiveObjectInfo;
    }
    

    protected IIocContainer container;

    public override void LoadToControls()
    {
      // The view model type and its constructor parameters must be set before fluent.ViewModel is
      // first read, because that read is what creates the view model.
      var viewModelInfo = GetViewModelInfo();
      profilesMvvmContext.ViewModelType = viewModelInfo.ModelType;
      profilesMvvmContext.ViewModelConstructorParameters = viewModelInfo.ModelConstructorParameters;

      var fluent = profilesMvvmContext.OfType<ProfilesViewModel>();

      gcProfiles.DataSource = fluent.ViewModel.Data;
      // Groups stay expanded, because GvProfiles_GroupRowCollapsing refuses every collapse.
      gvProfiles.ExpandAllGroups();

      // Restores focus to the row of the view model's FocusedProfile.
      gvProfiles.FocusedRowHandle = gvProfiles.FindRow(profilesMvvmContext.GetViewModel<ProfilesViewModel>().FocusedProfile);

      // Any committed cell change counts as a rename, since GvProfiles_ShowingEditor allows
      // editing only in the Name column.
      fluent.WithEvent(gvProfiles, "CellValueChanged")
        .EventToCommand(x => x.ProfileRenamed());
      // Both focus events push FocusedProfile, and a group row maps to null, so the view model
      // never gets a group row as a profile.
      fluent.WithEvent<FocusedRowObjectChangedEventArgs>(gvProfiles, "FocusedRowObjectChanged")
        .SetBinding(x => x.FocusedProfile,
          args => (gvProfiles.IsDataRow(args.RowHandle) ? args.Row : null) as EditableProfile);
      fluent.WithEvent<FocusedRowChangedEventArgs>(gvProfiles, "FocusedRowChanged")
        .SetBinding(x => x.FocusedProfile,
          args => (gvProfiles.IsDataRow(args.FocusedRowHandle) ? gvProfiles.GetRow(args.FocusedRowHandle) : null) as EditableProfile);


      // data driven
      fluent.SetBinding(lbWarning, x => x.Visible, x => x.HasChanges);

      fluent.BindCommand(miActivate, x => x.ActivateProfile());
      fluent.BindCommand(btActivate, x => x.ActivateProfile());
      fluent.BindCommand(miResetToDefaults, x => x.ResetProfileToDefaults());
      fluent.BindCommand(miCopyFilePath, x => x.CopyProfilePath());
      // The second lambda passes the hosting form to the command as its parameter.
      fluent.BindCommand(miShowInFolder, x => x.ShowProfileInExplorer(null), x => FindForm());
      fluent.BindCommand(miDelete, x => x.RemoveProfile());
      fluent.BindCommand(miNew, x => x.NewProfile(null), x => FindForm());
      fluent.BindCommand(btNew, x => x.NewProfile(null), x => FindForm());
      fluent.BindCommand(miAdd, x => x.AddProfile(null), x => FindForm());
      fluent.BindCommand(btAdd, x => x.AddProfile(null), x => FindForm());
      fluent.BindCommand(miOpen, x => x.OpenProfile(null), x => FindForm());
      fluent.BindCommand(btEdit, x => x.OpenProfile(null), x => FindForm());


      fluent.SetBinding(miOpen, mi => mi.Visibility, x => x.IsValidProfileFocused, val => val ? BarItemVisibility.Always : BarItemVisibility.Never);

      // Rename, reset, folder, copy-path and delete appear only while a user-defined profile is
      // focused.
      Array.ForEach(
        new[]
        {
          miRename, miResetToDefaults, miShowInFolder, miCopyFilePath, miDelete
        },
        item => fluent.SetBinding(item, mi => mi.Visibility, x => x.IsUserProfileFocused, val => val ? BarItemVisibility.Always : BarItemVisibility.Never));

      fluent.SetBinding(miActivate, mi => mi.Visibility, x => x.IsProfileFocused, val => val ? BarItemVisibility.Always : BarItemVisibility.Never);


      fluent.SetBinding(miOpen, mi => mi.Enabled, x => x.IsValidProfileFocused);

      // Reset and Show in Folder are visible for any user profile but enabled only for a valid
      // one.
      Array.ForEach(
        new[]
        {
          miResetToDefaults, miShowInFolder
        },
        item => fluent.SetBinding(item, mi => mi.Enabled, x => x.IsValidUserProfileFocused));

      fluent.SetBinding(miActivate, mi => mi.Enabled, x => x.CanActivateProfile);

      fluent.SetBinding(btEdit, bt => bt.Enabled, x => x.IsValidProfileFocused);
      fluent.SetBinding(btActivate, bt => bt.Enabled, x => x.CanActivateProfile);

      // DataChanged only repaints rows. DataSetChanged rebinds the list and expands the groups
      // again, so any new group also opens.
      profilesMvvmContext.GetViewModel<ProfilesViewModel>().DataChanged += (sender, e) => gvProfiles.RefreshData();
      profilesMvvmContext.GetViewModel<ProfilesViewModel>().DataSetChanged += (sender, e) =>
                                                                              {
                                                                                gcProfiles.RefreshDataSource();
                                                                                gvProfiles.ExpandAllGroups();
                                                                              };
    }

    /// <summary>
    /// Cancels the shortcut when the grid lacks focus or a cell editor is open, so F2 and Delete
    /// keep their normal meaning elsewhere and while a name is being typed.
    /// </summary>
    private void GlobalHotKey(object sender, ShortcutItemClickEventArgs e)
    {
      e.Cancel = !gcProfiles.IsFocused || gvProfiles.ActiveEditor != null;
    }

    /// <summary>
    /// Shows only the group value, for example the kind's caption, instead of the view's default
    /// group text.
    /// </summary>
    private void GvProfiles_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
    {
      GridGroupRowInfo ri = e.Info as GridGroupRowInfo;
      ri.GroupText = ri.GroupValueText;
    }

    /// <summary>
    /// Marks a changed profile by adding an asterisk to its displayed name only, so a changed
    /// profile named Work displays as "Work*" while its value stays "Work".
    /// </summary>
    private void GvProfiles_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
    {
      if (e.Column == colName && gvProfiles.IsDataRow(e.RowHandle))
      {
        var profile = gvProfiles.GetRow(e.RowHandle) as EditableProfile;
        if (profile != null && profilesMvvmContext.GetViewModel<ProfilesViewModel>().ShouldMarkAsChanged(profile))
        {
          e.DisplayText = string.Format("{0}*", e.CellValue);
        }
      }
    }

    /// <summary>
    /// Removed profiles stay in the view model's Data list and are only hidden. e.ListSourceRow
    /// indexes that list directly, so the grid's DataSource must be that same list.
    /// </summary>
    private void GvProfiles_CustomRowFilter(object sender, RowFilterEventArgs e)
    {
      if (profilesMvvmContext.GetViewModel<ProfilesViewModel>().Data[e.ListSourceRow].IsRemoved)
      {
        e.Visible = false;
        e.Handled = true;
      }
    }

    private void GvProfiles_GroupRowCollapsing(object sender, RowAllowEventArgs e)
    {
      e.Allow = false;
    }

    /// <summary>
    /// Replaces the context menu only for row and empty-area clicks. The popup is positioned by
    /// converting the grid-relative point to screen coordinates.
    /// </summary>
    private void gv_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
    {
      if (e.MenuType == GridMenuType.Row || e.MenuType == GridMenuType.User)
      {
        popupMenu.ShowPopup(barManager1, gcProfiles.PointToScreen(e.Point));
      }
    }

    /// <summary>
    /// A double-click on a data row acts like the Open button, and is honored only while that
    /// button is enabled.
    /// </summary>
    private void GvProfiles_RowClick(object sender, RowClickEventArgs e)
    {
      if (e.Clicks > 1 && gvProfiles.IsDataRow(e.RowHandle) && btEdit.Enabled)
      {
        btEdit.PerformClick();
      }
    }

    /// <summary>
    /// The active profile is shown in bold. A profile whose Status is null or not OK is drawn in
    /// the skin's required color.
    /// </summary>
    private void gv_RowStyle(object sender, RowStyleEventArgs e)
    {
      if (gvProfiles.IsDataRow(e.RowHandle))
      {
        EditableProfile profile = (EditableProfile)gvProfiles.GetRow(e.RowHandle);
        if (profile == profilesMvvmContext.GetViewModel<ProfilesViewModel>().ActiveProfile)
        {
          e.Appearance.FontStyleDelta = FontStyle.Bold;
        }
        if (!(profile.Status?.IsOK ?? false))
        {
          e.Appearance.ForeColor = ServiceManager.GetService<IVisualStyleService>().GetColor(SkinColors.CommonRequired);
        }
      }
    }

    /// <summary>
    /// Editing is allowed only in the Name cell of a focused user-defined profile.
    /// </summary>
    private void GvProfiles_ShowingEditor(object sender, CancelEventArgs e)
    {
      e.Cancel = gvProfiles.FocusedColumn != colName || profilesMvvmContext.GetViewModel<ProfilesViewModel>().FocusedProfile?.Kind != ProfileKind.UserDefined;
    }

    /// <summary>
    /// Trims the typed name and asks the view model to check it, so "  Dev  " is checked and stored
    /// as "Dev". On an error the old value is put back and the description is shown.
    /// </summary>
    private void GvProfiles_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
    {
      string addNameAction = (string) e.Value;
      addNameAction = addNameAction.Trim();

      ValidationResult validationResult = profilesMvvmContext.GetViewModel<ProfilesViewModel>().ValidateName((EditableProfile)gvProfiles.GetFocusedRow(), addNameAction);

      if (validationResult.Severity.IsError())
      {
        e.Value = gvProfiles.ActiveEditor?.OldEditValue;
        ServiceManager.Messages.ShowError(this, validationResult.Description);
        return;
      }

      e.Value = addNameAction;
    }

    /// <summary>
    /// Moves focus to the Name cell and opens its editor, which GvProfiles_ShowingEditor still
    /// vets.
    /// </summary>
    private void RenameClick(object sender, EventArgs e)
    {
      gvProfiles.FocusedColumn = colName;
      gvProfiles.ShowEditor();
    }

    /// <summary>
    /// Shows a tooltip only for a user-defined profile whose stored FilePath differs from its
    /// AbsoluteFilePath, for example when the stored path is relative.
    /// </summary>
    private void GcProfiles_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
      GridHitInfo hitInfo = gvProfiles.CalcHitInfo(e.ControlMousePosition);
      if (hitInfo.HitTest == GridHitTest.RowCell && hitInfo.Column == colFilePath)
      {
        if (gvProfiles.GetRow(hitInfo.RowHandle) is EditableProfile profile &&
            profile.Kind == ProfileKind.UserDefined && !string.Equals(profile.AbsoluteFilePath, profile.FilePath))
        {
          e.Info = new ToolTipControlInfo(new CellToolTipInfo(hitInfo.RowHandle, hitInfo.Column, gvProfiles.GetRowCellValue(hitInfo.RowHandle, hitInfo.Column)), profile.AbsoluteFilePath);
        }
      }
    }

    /// <summary>
    /// Does nothing if LoadToControls never created the view model.
    /// </summary>
    public override void ApplyChanges()
    {
      if (profilesMvvmContext.IsViewModelCreated)
      {
        profilesMvvmContext.GetViewModel<ProfilesViewModel>().ApplyChanges();
      }
    }

    /// <summary>
    /// Returns true when there is no view model. Otherwise the view model decides, given the
    /// hosting form.
    /// </summary>
    public override bool BeforeApplyChanges(IWin32Window owner)
    {
      if (!profilesMvvmContext.IsViewModelCreated)
      {
        return true;
      }

      return profilesMvvmContext.GetViewModel<ProfilesViewModel>().BeforeApplyChanges(FindForm());
    }

    /// <summary>
    /// Same rule as BeforeApplyChanges: no view model means nothing needs confirming.
    /// </summary>
    public override bool BeforeDiscardChanges(IWin32Window owner)
    {
      if (!profilesMvvmContext.IsViewModelCreated)
      {
        return true;
      }

      return profilesMvvmContext.GetViewModel<ProfilesViewModel>().BeforeDiscardChanges(FindForm());
    }

    public override void DiscardChanges()
    {
      if (profilesMvvmContext.IsViewModelCreated)
      {
        profilesMvvmContext.GetViewModel<ProfilesViewModel>().DiscardChanges();
      }
    }

    /// <summary>
    /// Subclasses supply the view model type and constructor parameters that LoadToControls uses.
    /// </summary>
    protected abstract IViewModelInfo GetViewModelInfo();
  }
}
