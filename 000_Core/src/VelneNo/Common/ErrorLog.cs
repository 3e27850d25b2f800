using System;
using System.Diagnostics;

namespace VelneNo.Common
{
  /// <summary>
  /// Where the editor library reports the exceptions it catches and goes on from (a file that
  /// can't be read, a bad setting value, a failing lexer): each is written to the trace listeners
  /// and counted; the last one is kept for a caller that wants to show it.
  /// </summary>
  internal static class ErrorLog
  {
    private static Exception lastError;
    private static int count;

    /// <summary>Reports a caught exception.</summary>
    public static void a(Exception ex)
    {
      Report(ex);
    }

    public static void Report(Exception ex)
    {
      if (ex == null)
        return;
      lastError = ex;
      count++;
      Trace.TraceError("{0}: {1}", ex.GetType().FullName, ex.Message);
    }

    /// <summary>The last exception reported, or null.</summary>
    public static Exception LastError
    {
      get { return lastError; }
    }

    /// <summary>How many exceptions were reported.</summary>
    public static int Count
    {
      get { return count; }
    }
  }
}
