namespace Devart.SytaTor
{
  /// <summary>
  /// The command line editor's attribute descriptions that 043's UISR does not hold, whose resources were not
  /// shipped: each property answers its own key, the same each time.
  /// </summary>
  internal partial class UISR
  {
    internal static string CmdEditorBuilder_EnableEchoOffDescription
    {
      get { return "CmdEditorBuilder_EnableEchoOffDescription"; }
    }

    internal static string CmdEditorBuilder_PauseDescription
    {
      get { return "CmdEditorBuilder_PauseDescription"; }
    }

    internal static string CmdEditorBuilder_PowerShellDescription
    {
      get { return "CmdEditorBuilder_PowerShellDescription"; }
    }

    internal static string CmdEditorBuilder_ErrorCodeDescription
    {
      get { return "CmdEditorBuilder_ErrorCodeDescription"; }
    }

    internal static string CmdEditorBuilder_ExecuteDescription
    {
      get { return "CmdEditorBuilder_ExecuteDescription"; }
    }
  }
}
