using System;
using System.Diagnostics;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// The provider's log (101's LoggerFacade writes through it): messages of a category at the trace, debug and info
  /// levels, warnings, notices and errors, written to the framework's trace listeners when the "Devart" trace switch
  /// is at their level (Verbose for trace and debug, Info, Warning, Error); buffers are written in hex.
  /// </summary>
  internal static class ProviderLog
  {
    private static readonly TraceSwitch level = new TraceSwitch("Devart", "The data providers' log");

    private static void Write(System.Diagnostics.TraceLevel at, string category, string message)
    {
      if (level.Level >= at)
        Trace.WriteLine(message, category);
    }

    private static string Hex(byte[] buffer)
    {
      return buffer == null ? string.Empty : BitConverter.ToString(buffer);
    }

    public static void WriteTrace(string category, string message) { Write(System.Diagnostics.TraceLevel.Verbose, category, message); }
    public static void WriteTrace(string category, byte[] buffer) { if (level.TraceVerbose) Write(System.Diagnostics.TraceLevel.Verbose, category, Hex(buffer)); }
    public static void WriteDebug(string category, string message) { Write(System.Diagnostics.TraceLevel.Verbose, category, message); }
    public static void WriteDebug(string category, byte[] buffer) { if (level.TraceVerbose) Write(System.Diagnostics.TraceLevel.Verbose, category, Hex(buffer)); }
    public static void WriteInfo(string category, string message) { Write(System.Diagnostics.TraceLevel.Info, category, message); }
    public static void WriteInfo(string category, byte[] buffer) { if (level.TraceInfo) Write(System.Diagnostics.TraceLevel.Info, category, Hex(buffer)); }
    public static void LogWarning(string message) { Write(System.Diagnostics.TraceLevel.Warning, "Warning", message); }
    public static void LogNotice(string message) { Write(System.Diagnostics.TraceLevel.Info, "Notice", message); }
    public static void LogError(string message) { Write(System.Diagnostics.TraceLevel.Error, "Error", message); }
    public static bool IsTraceEnabled(string category) { return level.TraceVerbose; }
    public static bool IsDebugEnabled(string category) { return level.TraceVerbose; }
    public static bool IsInfoEnabled(string category) { return level.TraceInfo; }
    public static void ClearLog() { Trace.Flush(); }
    public static void FlushLog() { Trace.Flush(); }
    public static void CloseLog() { Trace.Close(); }
    public static void ResetLog() { Trace.Flush(); }
  }
}
