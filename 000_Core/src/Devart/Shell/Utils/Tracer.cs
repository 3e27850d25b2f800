using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// Tracer under the namespace that the files of the shell's other version name it by;
  /// each member is that of Devart.Shell.Common.Tracer.
  /// </summary>
  public static class Tracer
  {
    public static void Init()
    {
      Devart.Shell.Common.Tracer.Init();
    }

    public static void WriteStartLine()
    {
      Devart.Shell.Common.Tracer.WriteStartLine();
    }

    public static void WriteLine(string format, params object[] args)
    {
      Devart.Shell.Common.Tracer.WriteLine(format, args);
    }

    public static void WriteInfoLine(string format, params object[] args)
    {
      Devart.Shell.Common.Tracer.WriteInfoLine(format, args);
    }

    public static void WriteWarningLine(string format, params object[] args)
    {
      Devart.Shell.Common.Tracer.WriteWarningLine(format, args);
    }

    public static void WriteErrorLine(string format, params object[] args)
    {
      Devart.Shell.Common.Tracer.WriteErrorLine(format, args);
    }

    public static void WriteException(Exception exception)
    {
      Devart.Shell.Common.Tracer.WriteException(exception);
    }

    public static int Enter(string name)
    {
      return Devart.Shell.Common.Tracer.Enter(name);
    }

    public static void Leave(int id)
    {
      Devart.Shell.Common.Tracer.Leave(id);
    }

    public static void Close()
    {
      Devart.Shell.Common.Tracer.Close();
    }

    public static MarshalByRefObject GetState()
    {
      return Devart.Shell.Common.Tracer.GetState();
    }

    public static void Configure(MarshalByRefObject tracerState)
    {
      Devart.Shell.Common.Tracer.Configure(tracerState);
    }

    public static TraceLevel Level
    {
      get { return Devart.Shell.Common.Tracer.Level; }
      set { Devart.Shell.Common.Tracer.Level = value; }
    }

    public static string LogFilePath
    {
      get { return Devart.Shell.Common.Tracer.LogFilePath; }
      set { Devart.Shell.Common.Tracer.LogFilePath = value; }
    }
  }
}
