namespace Devart.Shell
{
  /// <summary>
  /// Texts of the shell's controls (hints, prompts).
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// </summary>
  public static class ControlsSR
  {
    public static string CantSelectNodeMessage
    {
      get { return "CantSelectNodeMessage"; }
    }

    public static string ClearFilter
    {
      get { return "ClearFilter"; }
    }

    public static string CollapseAll
    {
      get { return "CollapseAll"; }
    }

    public static string CollapseToolbarToolTip
    {
      get { return "CollapseToolbarToolTip"; }
    }

    public static string ComboBoxWithActiveItemRefresh
    {
      get { return "ComboBoxWithActiveItemRefresh"; }
    }

    public static string EnteredValueNotSupported
    {
      get { return "EnteredValueNotSupported"; }
    }

    public static string ExpandToolbarToolTip
    {
      get { return "ExpandToolbarToolTip"; }
    }

    public static string Loading
    {
      get { return "Loading"; }
    }

    public static string NodeFiltered
    {
      get { return "NodeFiltered"; }
    }

    public static string Offset
    {
      get { return "Offset"; }
    }

    public static string OptionsProfileEditDialog_CaptionActiveProfile
    {
      get { return "OptionsProfileEditDialog_CaptionActiveProfile"; }
    }

    public static string OptionsProfileEditDialog_CaptionBasePattern
    {
      get { return "OptionsProfileEditDialog_CaptionBasePattern"; }
    }

    public static string OptionsProfileEditDialog_CaptionSpecProfilePattern
    {
      get { return "OptionsProfileEditDialog_CaptionSpecProfilePattern"; }
    }

    public static string OptionsProfileNewDialog_DefaultOptions_Text
    {
      get { return "OptionsProfileNewDialog_DefaultOptions_Text"; }
    }

    public static string OptionsProfileNewDialog_ErrorMsg_EmptyProfileName
    {
      get { return "OptionsProfileNewDialog_ErrorMsg_EmptyProfileName"; }
    }

    public static string OptionsProfileNewDialog_ErrorMsg_InvalidProfileName
    {
      get { return "OptionsProfileNewDialog_ErrorMsg_InvalidProfileName"; }
    }

    public static string OptionsProfileNewDialog_ErrorMsg_PathInvalidCharacters
    {
      get { return "OptionsProfileNewDialog_ErrorMsg_PathInvalidCharacters"; }
    }

    public static string OptionsProfileNewDialog_ErrorMsg_ProfilePathExist
    {
      get { return "OptionsProfileNewDialog_ErrorMsg_ProfilePathExist"; }
    }

    public static string OptionsProfileNewDialog_ExceptionMsg_InvalidProfile
    {
      get { return "OptionsProfileNewDialog_ExceptionMsg_InvalidProfile"; }
    }

    public static string OptionsProfileNewDialog_saveFileDialog_Title
    {
      get { return "OptionsProfileNewDialog_saveFileDialog_Title"; }
    }

    public static string ProfileOptionsPage_CancelWarning_Msg
    {
      get { return "ProfileOptionsPage_CancelWarning_Msg"; }
    }

    public static string ProfileOptionsPage_DeleteProfileWarning_Msg
    {
      get { return "ProfileOptionsPage_DeleteProfileWarning_Msg"; }
    }

    public static string ProfileOptionsPage_DeleteProfileWarning_Title
    {
      get { return "ProfileOptionsPage_DeleteProfileWarning_Title"; }
    }

    public static string ProfileOptionsPage_FileReadOnly_Msg
    {
      get { return "ProfileOptionsPage_FileReadOnly_Msg"; }
    }

    public static string ProfileOptionsPage_ShowInFolderWarning_Msg
    {
      get { return "ProfileOptionsPage_ShowInFolderWarning_Msg"; }
    }

    public static string ProfileOptionsPage_ShowInFolderWarning_Title
    {
      get { return "ProfileOptionsPage_ShowInFolderWarning_Title"; }
    }

    public static string Search
    {
      get { return "Search"; }
    }

    public static string SelectNextViewHint
    {
      get { return "SelectNextViewHint"; }
    }

    public static string SelectPreviousViewHint
    {
      get { return "SelectPreviousViewHint"; }
    }

    public static string UnrepresentableValue
    {
      get { return "UnrepresentableValue"; }
    }
  }
}
