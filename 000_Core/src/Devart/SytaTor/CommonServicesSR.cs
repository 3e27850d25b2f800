namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the studio that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static partial class CommonServicesSR
  {
    public static string PleaseWait
    {
      get { return "PleaseWait"; }
    }

    public static string ConfirmCaption
    {
      get { return "ConfirmCaption"; }
    }

    public static string ExecuteCmdToolTip
    {
      get { return "ExecuteCmdToolTip"; }
    }

    public static string ExecuteSelectionCmdToolTip
    {
      get { return "ExecuteSelectionCmdToolTip"; }
    }

    public static string InvalidMaxProfilerHistorySizeErrorMessage
    {
      get { return "InvalidMaxProfilerHistorySizeErrorMessage"; }
    }

    public static string None
    {
      get { return "None"; }
    }

    public static string ProfilerHistoryRemoveAllQuestionText
    {
      get { return "ProfilerHistoryRemoveAllQuestionText"; }
    }

    public static string ProjectSynchronizeCmdText
    {
      get { return "ProjectSynchronizeCmdText"; }
    }

    public static string ProjectSynchronizeCmdTooltip
    {
      get { return "ProjectSynchronizeCmdTooltip"; }
    }

    public static string ScriptChangesCmdText
    {
      get { return "ScriptChangesCmdText"; }
    }

    public static string ScriptChangesToClipboardCmdText
    {
      get { return "ScriptChangesToClipboardCmdText"; }
    }

    public static string ScriptChangesToQueryCmdText
    {
      get { return "ScriptChangesToQueryCmdText"; }
    }

    public static string StopExecutionCmdText
    {
      get { return "StopExecutionCmdText"; }
    }

    public static string StopExecutionCmdToolTip
    {
      get { return "StopExecutionCmdToolTip"; }
    }
  }
}
