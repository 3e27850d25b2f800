namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's UI strings that 043's UISR does not hold (044's connection list, destinations and command line editor use them), whose resources were
  /// not shipped: each property answers its own key, the same each time.
  /// </summary>
  internal partial class UISR
  {
    internal static string ConnectionComboBox_ChooseConnection
    {
      get { return "ConnectionComboBox_ChooseConnection"; }
    }

    internal static string CmdSettingsEditorForm_Login
    {
      get { return "CmdSettingsEditorForm_Login"; }
    }

    internal static string CmdSettingsEditorForm_Password
    {
      get { return "CmdSettingsEditorForm_Password"; }
    }

    internal static string TableDestinationControl_ProceduresAndFunctions
    {
      get { return "TableDestinationControl_ProceduresAndFunctions"; }
    }

    internal static string TableDestinationControl_Tables
    {
      get { return "TableDestinationControl_Tables"; }
    }

    internal static string TableDestinationControl_TablesAndViews
    {
      get { return "TableDestinationControl_TablesAndViews"; }
    }

    internal static string TableDestinationControl_Views
    {
      get { return "TableDestinationControl_Views"; }
    }

    internal static string AllDatabasesChecked
    {
      get { return "AllDatabasesChecked"; }
    }

    internal static string CmdEditorBuilder_EnableEchoOff
    {
      get { return "CmdEditorBuilder_EnableEchoOff"; }
    }

    internal static string CmdEditorBuilder_Pause
    {
      get { return "CmdEditorBuilder_Pause"; }
    }

    internal static string CmdEditorBuilder_PowerShell
    {
      get { return "CmdEditorBuilder_PowerShell"; }
    }

    internal static string CmdEditorBuilder_PreviewTextBlockName
    {
      get { return "CmdEditorBuilder_PreviewTextBlockName"; }
    }

    internal static string CmdSettingsEditorForm_CommandLineIsValid
    {
      get { return "CmdSettingsEditorForm_CommandLineIsValid"; }
    }

    internal static string CmdSettingsEditorForm_CommandLineNotFound
    {
      get { return "CmdSettingsEditorForm_CommandLineNotFound"; }
    }

    internal static string CmdSettingsEditorForm_CommandLineSaveIsNotValid
    {
      get { return "CmdSettingsEditorForm_CommandLineSaveIsNotValid"; }
    }

    internal static string SelectDatabases
    {
      get { return "SelectDatabases"; }
    }

    internal static string OptionsProfileNewDialog_ErrorMsg_FileExists
    {
      get { return "OptionsProfileNewDialog_ErrorMsg_FileExists"; }
    }

    internal static string OptionsProfileNewDialog_ErrorMsg_ProfileAlreadyExists
    {
      get { return "OptionsProfileNewDialog_ErrorMsg_ProfileAlreadyExists"; }
    }
  }
}
