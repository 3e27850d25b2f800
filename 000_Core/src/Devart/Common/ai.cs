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
  internal static class ai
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

    public static void c(string category, string message) { Write(System.Diagnostics.TraceLevel.Verbose, category, message); }
    public static void c(string category, byte[] buffer) { if (level.TraceVerbose) Write(System.Diagnostics.TraceLevel.Verbose, category, Hex(buffer)); }
    public static void b(string category, string message) { Write(System.Diagnostics.TraceLevel.Verbose, category, message); }
    public static void b(string category, byte[] buffer) { if (level.TraceVerbose) Write(System.Diagnostics.TraceLevel.Verbose, category, Hex(buffer)); }
    public static void a(string category, string message) { Write(System.Diagnostics.TraceLevel.Info, category, message); }
    public static void a(string category, byte[] buffer) { if (level.TraceInfo) Write(System.Diagnostics.TraceLevel.Info, category, Hex(buffer)); }
    public static void i(string message) { Write(System.Diagnostics.TraceLevel.Warning, "Warning", message); }
    public static void h(string message) { Write(System.Diagnostics.TraceLevel.Info, "Notice", message); }
    public static void g(string message) { Write(System.Diagnostics.TraceLevel.Error, "Error", message); }
    public static bool f(string category) { return level.TraceVerbose; }
    public static bool e(string category) { return level.TraceVerbose; }
    public static bool d(string category) { return level.TraceInfo; }
    public static void d() { Trace.Flush(); }
    public static void c() { Trace.Flush(); }
    public static void b() { Trace.Close(); }
    public static void a() { Trace.Flush(); }
  }
}
