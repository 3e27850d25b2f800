namespace Devart.Shell
{
  /// <summary>
  /// Messages and captions of the shell's dialogs (find and replace, saving, error report).
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// </summary>
  public static class StringsRes
  {
    public static string AdditionalCancel
    {
      get { return "AdditionalCancel"; }
    }

    public static string Click
    {
      get { return "Click"; }
    }

    public static string CloseProjectWarning
    {
      get { return "CloseProjectWarning"; }
    }

    public static string DevartCopyrightFormat
    {
      get { return "DevartCopyrightFormat"; }
    }

    public static string DoNotShowMessageAgain
    {
      get { return "DoNotShowMessageAgain"; }
    }

    public static string DocumentLoadLongStrings
    {
      get { return "DocumentLoadLongStrings"; }
    }

    public static string ErrorReportForm_Apologize
    {
      get { return "ErrorReportForm_Apologize"; }
    }

    public static string ErrorReportForm_ErrorHeader
    {
      get { return "ErrorReportForm_ErrorHeader"; }
    }

    public static string ErrorReportForm_FatalErrorHeader
    {
      get { return "ErrorReportForm_FatalErrorHeader"; }
    }

    public static string ErrorReportForm_Improve
    {
      get { return "ErrorReportForm_Improve"; }
    }

    public static string ErrorReportForm_Restart
    {
      get { return "ErrorReportForm_Restart"; }
    }

    public static string ErrorReportForm_RestartWarning
    {
      get { return "ErrorReportForm_RestartWarning"; }
    }

    public static string FindAllHeaderFormat
    {
      get { return "FindAllHeaderFormat"; }
    }

    public static string IncrementalSearchStatus
    {
      get { return "IncrementalSearchStatus"; }
    }

    public static string Log_AppNameFormat
    {
      get { return "Log_AppNameFormat"; }
    }

    public static string MyComputerFolder
    {
      get { return "MyComputerFolder"; }
    }

    public static string NotFoundStatus
    {
      get { return "NotFoundStatus"; }
    }

    public static string OpenCmdText
    {
      get { return "OpenCmdText"; }
    }

    public static string OpenCmdTooltip
    {
      get { return "OpenCmdTooltip"; }
    }

    public static string PassedEnd
    {
      get { return "PassedEnd"; }
    }

    public static string ReplaceAllDone
    {
      get { return "ReplaceAllDone"; }
    }

    public static string ReplaceAllHeaderFormat
    {
      get { return "ReplaceAllHeaderFormat"; }
    }

    public static string ReplaceCancelled
    {
      get { return "ReplaceCancelled"; }
    }

    public static string ResultFindComplete
    {
      get { return "ResultFindComplete"; }
    }

    public static string ResultNoMoreOccurrences
    {
      get { return "ResultNoMoreOccurrences"; }
    }

    public static string ResultNotFound
    {
      get { return "ResultNotFound"; }
    }

    public static string SaveReadOnlyFileCaption
    {
      get { return "SaveReadOnlyFileCaption"; }
    }

    public static string SaveReadOnlyFileText
    {
      get { return "SaveReadOnlyFileText"; }
    }

    public static string SourceDatabase
    {
      get { return "SourceDatabase"; }
    }

    public static string TargetDatabase
    {
      get { return "TargetDatabase"; }
    }

    public static string TreeNodeLoading
    {
      get { return "TreeNodeLoading"; }
    }
  }
}
