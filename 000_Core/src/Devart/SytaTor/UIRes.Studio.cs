namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's UI strings that 043's UIRes does not hold (044's controls, dialogs and the options profile pages use them),
  /// whose resources were not shipped: each property answers its own key, the same each time.
  /// </summary>
  internal partial class UIRes
  {
    internal static string AddProfileDialog_btCancel_Text
    {
      get { return "AddProfileDialog_btCancel_Text"; }
    }

    internal static string AddProfileDialog_btOk_Text
    {
      get { return "AddProfileDialog_btOk_Text"; }
    }

    internal static string AddProfileDialog_chbActivate_Properties_Caption
    {
      get { return "AddProfileDialog_chbActivate_Properties_Caption"; }
    }

    internal static string AddProfileDialog_lbPath_Text
    {
      get { return "AddProfileDialog_lbPath_Text"; }
    }

    internal static string AddProfileDialog_lbProfileName_Text
    {
      get { return "AddProfileDialog_lbProfileName_Text"; }
    }

    internal static string AddProfileDialog_this_Text
    {
      get { return "AddProfileDialog_this_Text"; }
    }

    internal static string CheckDatabasesPopupControl_btRefresh_Text
    {
      get { return "CheckDatabasesPopupControl_btRefresh_Text"; }
    }

    internal static string CheckDatabasesPopupControl_chkAllDatabases_Properties_Caption
    {
      get { return "CheckDatabasesPopupControl_chkAllDatabases_Properties_Caption"; }
    }

    internal static string CmdSettingsEditorForm_btCancel_Text
    {
      get { return "CmdSettingsEditorForm_btCancel_Text"; }
    }

    internal static string CmdSettingsEditorForm_btSaveParameters_Text
    {
      get { return "CmdSettingsEditorForm_btSaveParameters_Text"; }
    }

    internal static string CmdSettingsEditorForm_btSave_Text
    {
      get { return "CmdSettingsEditorForm_btSave_Text"; }
    }

    internal static string CmdSettingsEditorForm_btValidate_Text
    {
      get { return "CmdSettingsEditorForm_btValidate_Text"; }
    }

    internal static string CmdSettingsEditorForm_lbDescription_Text
    {
      get { return "CmdSettingsEditorForm_lbDescription_Text"; }
    }

    internal static string CmdSettingsEditorForm_lbStep_Text
    {
      get { return "CmdSettingsEditorForm_lbStep_Text"; }
    }

    internal static string CmdSettingsEditorForm_this_Text
    {
      get { return "CmdSettingsEditorForm_this_Text"; }
    }

    internal static string LoadProjectControl_btTemplate_Text
    {
      get { return "LoadProjectControl_btTemplate_Text"; }
    }

    internal static string LoadProjectControl_gbTemplate_Text
    {
      get { return "LoadProjectControl_gbTemplate_Text"; }
    }

    internal static string NewProfileDialog_NameTemplate
    {
      get { return "NewProfileDialog_NameTemplate"; }
    }

    internal static string NonEmptyFieldValidationError
    {
      get { return "NonEmptyFieldValidationError"; }
    }

    internal static string NonEmptyFileNameValidationError
    {
      get { return "NonEmptyFileNameValidationError"; }
    }

    internal static string OptionsProfileConfigureDialog_Title
    {
      get { return "OptionsProfileConfigureDialog_Title"; }
    }

    internal static string OptionsProfileDialog_Active
    {
      get { return "OptionsProfileDialog_Active"; }
    }

    internal static string OptionsProfileEditDialog_Title
    {
      get { return "OptionsProfileEditDialog_Title"; }
    }

    internal static string OptionsProfileNewDialog_chbActivate_Properties_Caption
    {
      get { return "OptionsProfileNewDialog_chbActivate_Properties_Caption"; }
    }

    internal static string OutlineWindowControl_bar_Text
    {
      get { return "OutlineWindowControl_bar_Text"; }
    }

    internal static string OutlineWindowControl_btAutoRefresh_Hint
    {
      get { return "OutlineWindowControl_btAutoRefresh_Hint"; }
    }

    internal static string OutlineWindowControl_btRefresh_Hint
    {
      get { return "OutlineWindowControl_btRefresh_Hint"; }
    }

    internal static string ProfileOptionPage_DevartProfiles
    {
      get { return "ProfileOptionPage_DevartProfiles"; }
    }

    internal static string ProfileOptionPage_FileDialog_Title
    {
      get { return "ProfileOptionPage_FileDialog_Title"; }
    }

    internal static string ProfileOptionPage_ProfileLoadingError
    {
      get { return "ProfileOptionPage_ProfileLoadingError"; }
    }

    internal static string ProfileOptionPage_YourProfiles
    {
      get { return "ProfileOptionPage_YourProfiles"; }
    }

    internal static string ProfileOptionPage_btAdd_Text
    {
      get { return "ProfileOptionPage_btAdd_Text"; }
    }

    internal static string ProfileOptionPage_btNew_Text
    {
      get { return "ProfileOptionPage_btNew_Text"; }
    }

    internal static string ProfileOptionPage_btOpen_Text
    {
      get { return "ProfileOptionPage_btOpen_Text"; }
    }

    internal static string ProfileOptionPage_colType_Caption
    {
      get { return "ProfileOptionPage_colType_Caption"; }
    }

    internal static string ProfileOptionPage_miAdd_Caption
    {
      get { return "ProfileOptionPage_miAdd_Caption"; }
    }

    internal static string ProfileOptionPage_miNew_Caption
    {
      get { return "ProfileOptionPage_miNew_Caption"; }
    }

    internal static string ProfileOptionPage_miOpen_Caption
    {
      get { return "ProfileOptionPage_miOpen_Caption"; }
    }

    internal static string ProfileOptionsPage_CancelWarning_Msg
    {
      get { return "ProfileOptionsPage_CancelWarning_Msg"; }
    }

    internal static string ProfileOptionsPage_DeleteProfileWarning_Msg
    {
      get { return "ProfileOptionsPage_DeleteProfileWarning_Msg"; }
    }

    internal static string ProfileOptionsPage_DeleteProfileWarning_Title
    {
      get { return "ProfileOptionsPage_DeleteProfileWarning_Title"; }
    }

    internal static string ProfileOptionsPage_FileIsFolder_Msg
    {
      get { return "ProfileOptionsPage_FileIsFolder_Msg"; }
    }

    internal static string ProfileOptionsPage_FileReadOnly_Msg
    {
      get { return "ProfileOptionsPage_FileReadOnly_Msg"; }
    }

    internal static string ProfileOptionsPage_ShowInFolderWarning_Msg
    {
      get { return "ProfileOptionsPage_ShowInFolderWarning_Msg"; }
    }

    internal static string ProfileOptionsPage_ShowInFolderWarning_Title
    {
      get { return "ProfileOptionsPage_ShowInFolderWarning_Title"; }
    }

    internal static string ProgressControl_btnCancel_Text
    {
      get { return "ProgressControl_btnCancel_Text"; }
    }

    internal static string ProgressControl_btnOk_Text
    {
      get { return "ProgressControl_btnOk_Text"; }
    }

    internal static string NewProfileDialog_btCancel_Text
    {
      get { return "NewProfileDialog_btCancel_Text"; }
    }

    internal static string NewProfileDialog_btOk_Text
    {
      get { return "NewProfileDialog_btOk_Text"; }
    }

    internal static string NewProfileDialog_chbActivate_Properties_Caption
    {
      get { return "NewProfileDialog_chbActivate_Properties_Caption"; }
    }

    internal static string NewProfileDialog_lbCopySettings_Text
    {
      get { return "NewProfileDialog_lbCopySettings_Text"; }
    }

    internal static string NewProfileDialog_lbPath_Text
    {
      get { return "NewProfileDialog_lbPath_Text"; }
    }

    internal static string NewProfileDialog_lbProfileName_Text
    {
      get { return "NewProfileDialog_lbProfileName_Text"; }
    }

    internal static string NewProfileDialog_this_Text
    {
      get { return "NewProfileDialog_this_Text"; }
    }

    internal static string SaveProfileAsDialog_this_Text
    {
      get { return "SaveProfileAsDialog_this_Text"; }
    }
  }
}
