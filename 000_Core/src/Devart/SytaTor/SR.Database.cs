namespace Devart.SytaTor
{
  /// <summary>
  /// The strings of SR that only the database command line provider and the database commands' registrar (part 003)
  /// read; the string tables were not shipped, so each answers its own name.
  /// </summary>
  internal static partial class SR
  {
    internal static string CommandLineExecuteMoniker
    {
      get { return "CommandLineExecuteMoniker"; }
    }

    internal static string CommandLineOptionEncoding
    {
      get { return "CommandLineOptionEncoding"; }
    }

    internal static string ExecuteDatabaseProgressText
    {
      get { return "ExecuteDatabaseProgressText"; }
    }

    internal static string ExecuteScriptFinishPage_Succeeded
    {
      get { return "ExecuteScriptFinishPage_Succeeded"; }
    }

    internal static string NewRefactorCmdText
    {
      get { return "NewRefactorCmdText"; }
    }

    internal static string RefactorDbObjectCmdText
    {
      get { return "RefactorDbObjectCmdText"; }
    }

    internal static string RefactorDbObjectCmdToolTip
    {
      get { return "RefactorDbObjectCmdToolTip"; }
    }
  }
}
