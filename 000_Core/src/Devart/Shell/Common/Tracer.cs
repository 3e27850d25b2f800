using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Devart.Shell.Common
{
  /// <summary>
  /// The shell's trace log. Lines go to System.Diagnostics.Trace, and, while Level is not Off, to
  /// the log file at LogFilePath as well. A line is written when its level (error, warning, info,
  /// verbose for WriteLine) is within Level. Level comes from the "Tracer" trace switch of the
  /// application's configuration until it is set. Another application domain writes to the same
  /// log after Configure is given this domain's GetState().
  /// </summary>
  public static class Tracer
  {
    private static readonly object sync = new object();
    private static readonly TraceSwitch traceSwitch = new TraceSwitch("Tracer", "The shell's trace log", "Off");
    private static TraceLevel level = traceSwitch.Level;
    private static string logFilePath;
    private static TextWriterTraceListener fileListener;
    private static TracerState state;
    private static TracerState remoteState;
    private static int lastEnterId;

    /// <summary>
    /// The most detailed level that is written; Off writes nothing and closes the log file.
    /// </summary>
    public static TraceLevel Level
    {
      get
      {
        TracerState remote = remoteState;
        return remote != null ? remote.Level : level;
      }
      set
      {
        lock (sync)
        {
          level = value;
          if (level == TraceLevel.Off)
          {
            CloseLogFile();
          }
        }
      }
    }

    /// <summary>
    /// The log file: the application's name with ".log" in the temporary folder, unless set.
    /// </summary>
    public static string LogFilePath
    {
      get
      {
        TracerState remote = remoteState;
        if (remote != null)
        {
          return remote.LogFilePath;
        }
        if (logFilePath == null)
        {
          Assembly entry = Assembly.GetEntryAssembly();
          string name = entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName;
          logFilePath = Path.Combine(Path.GetTempPath(), name + ".log");
        }
        return logFilePath;
      }
      set
      {
        lock (sync)
        {
          CloseLogFile();
          logFilePath = value;
        }
      }
    }

    /// <summary>
    /// Takes the level from the trace switch again and starts the log.
    /// </summary>
    public static void Init()
    {
      Level = traceSwitch.Level;
      WriteStartLine();
    }

    /// <summary>
    /// Writes the line that opens a run of the application: time, process and version.
    /// </summary>
    public static void WriteStartLine()
    {
      Assembly entry = Assembly.GetEntryAssembly() ?? typeof(Tracer).Assembly;
      Process process = Process.GetCurrentProcess();
      Write(TraceLevel.Error, "Start", string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1} (process {2}), version {3}",
        DateTime.Now, process.ProcessName, process.Id, entry.GetName().Version));
    }

    public static void WriteLine(string format, params object[] args)
    {
      Write(TraceLevel.Verbose, null, Format(format, args));
    }

    public static void WriteInfoLine(string format, params object[] args)
    {
      Write(TraceLevel.Info, "Info", Format(format, args));
    }

    public static void WriteWarningLine(string format, params object[] args)
    {
      Write(TraceLevel.Warning, "Warning", Format(format, args));
    }

    public static void WriteErrorLine(string format, params object[] args)
    {
      Write(TraceLevel.Error, "Error", Format(format, args));
    }

    public static void WriteException(Exception exception)
    {
      if (exception != null)
      {
        Write(TraceLevel.Error, "Exception", exception.ToString());
      }
    }

    /// <summary>
    /// Writes the entry into a block and answers its id, which Leave is given.
    /// </summary>
    public static int Enter(string name)
    {
      int id = Interlocked.Increment(ref lastEnterId);
      Write(TraceLevel.Verbose, "Enter", string.Format(CultureInfo.InvariantCulture, "{0} #{1}", name, id));
      return id;
    }

    public static void Leave(int id)
    {
      Write(TraceLevel.Verbose, "Leave", "#" + id.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Flushes and closes the log file; a later line opens it again.
    /// </summary>
    public static void Close()
    {
      lock (sync)
      {
        CloseLogFile();
      }
    }

    /// <summary>
    /// This domain's log, to hand to Configure in another application domain.
    /// </summary>
    public static MarshalByRefObject GetState()
    {
      lock (sync)
      {
        if (state == null)
        {
          state = new TracerState();
        }
        return state;
      }
    }

    /// <summary>
    /// Makes this domain write to the log of the domain whose GetState() is given.
    /// </summary>
    public static void Configure(MarshalByRefObject tracerState)
    {
      remoteState = tracerState as TracerState;
    }

    internal static void WriteLocal(TraceLevel lineLevel, string category, string text)
    {
      lock (sync)
      {
        if (lineLevel > level || level == TraceLevel.Off)
        {
          return;
        }
        OpenLogFile();
        string line = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " [" + Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + "] " + text;
        if (category != null)
        {
          Trace.WriteLine(line, category);
        }
        else
        {
          Trace.WriteLine(line);
        }
        Trace.Flush();
      }
    }

    private static void Write(TraceLevel lineLevel, string category, string text)
    {
      TracerState remote = remoteState;
      if (remote != null)
      {
        remote.Write(lineLevel, category, text);
        return;
      }
      WriteLocal(lineLevel, category, text);
    }

    private static string Format(string format, object[] args)
    {
      if (format == null || args == null || args.Length == 0)
      {
        return format;
      }
      return string.Format(CultureInfo.InvariantCulture, format, args);
    }

    private static void OpenLogFile()
    {
      if (fileListener != null)
      {
        return;
      }
      try
      {
        fileListener = new TextWriterTraceListener(new StreamWriter(LogFilePath, true) { AutoFlush = true }, "Tracer");
        Trace.Listeners.Add(fileListener);
      }
      catch (IOException)
      {
        fileListener = null;
      }
      catch (UnauthorizedAccessException)
      {
        fileListener = null;
      }
    }

    private static void CloseLogFile()
    {
      if (fileListener == null)
      {
        return;
      }
      Trace.Listeners.Remove(fileListener);
      fileListener.Flush();
      fileListener.Close();
      fileListener = null;
    }

    /// <summary>
    /// The log of one domain as other domains reach it.
    /// </summary>
    private sealed class TracerState : MarshalByRefObject
    {
      public TraceLevel Level
      {
        get { return Tracer.Level; }
      }

      public string LogFilePath
      {
        get { return Tracer.LogFilePath; }
      }

      public void Write(TraceLevel lineLevel, string category, string text)
      {
        WriteLocal(lineLevel, category, text);
      }

      public override object InitializeLifetimeService()
      {
        return null;
      }
    }
  }
}
