/*
 * Runs the shell as a console program: it makes sure the process has a console, prints a header,
 * picks a command-line provider by the first argument and turns its result into the process exit
 * code. Ctrl+C is caught by CancelPress, which talks to ExecuteCommandLine through
 * _commandLineProvider under a lock on this, since the handler can run on another thread. A cancel
 * that reaches a running provider sets _canceled, and OnStarted then reports exit code 2 whatever
 * the provider returned.
 */
using System;
using System.IO;
using System.Text;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio;
using Devart.Common;

namespace Devart.Shell
{
  public class CommandLineShell : ShellBase
  {
    private ICommandLineProvider _commandLineProvider;
    /// <summary>
    /// Set only by CancelPress after cancellation has been handed to a provider; read once in
    /// OnStarted.
    /// </summary>
    private bool _canceled;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public CommandLineShell(ShellInitParameters parameters)
      : base(parameters)
    {
      ShellCulture.SetupCulture();
      // Gives the console shell a cache file name different from the one that contains "ui".
      this.CacheFileName = this.CacheFileName.Replace("ui", "console_");
      this.AttachConsole();
      // Subscribed here and removed in Dispose with an equal delegate, so the handler does not
      // outlive the shell.
      Console.CancelKeyPress += new ConsoleCancelEventHandler(CancelPress);

      // With an output redirect, everything written through Console goes to that file; Dispose
      // closes it through Console.Out.
      if (!string.IsNullOrEmpty(commandLine.OutputRedirect))
        Console.SetOut(new StreamWriter(commandLine.OutputRedirect));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override IErrorReportService CreateErrorReportService()
    {
      return new UnhandledExceptionCommandLineHelper(this);
    }

    public override IdeType IdeType
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return IdeType.StudioCommandLine; }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Dispose()
    {
      Console.CancelKeyPress -= new ConsoleCancelEventHandler(CancelPress);
      Console.Out.Close();
      base.Dispose();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnStarting()
    {
      Console.WriteLine(GetHeader());
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Setup()
    {
      base.Setup();

      ServiceManager.RegisterService<ICommandBarService, CommandLineBarService>();
      if (ServiceManager.Features.IsAvailable("Output"))
        ServiceManager.RegisterService<IOutputService, OutputServiceCommandLineStub>();

      if (ServiceManager.Features.IsAvailable("ErrorList"))
        ServiceManager.RegisterService<IErrorListService, ErrorListCommandLineStub>();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnStarted()
    {
      // The window is hidden when the process was started with CreateNoWindow or when "quiet" or
      // "q" is given; the command still runs either way.
      if (IsStartedWithoutWindow() ||
        commandLine.HasOption("quiet") ||
        commandLine.HasOption("q"))
      {
        this.HideConsoleWindow();
      }

      int exitCode = this.ExecuteCommandLine();
      // Cancellation takes priority: if Ctrl+C reached the provider, the exit code is 2 even when
      // DoWork returned 0.
      Environment.ExitCode = _canceled ? 2 : exitCode;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void InitializeFeatures(IFeaturesContainer features)
    {
      base.InitializeFeatures(features);
      features.AddFeature("Output");
      features.AddFeature("ErrorList");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void AttachConsole()
    {
      Console.Write(string.Empty);
      // uint.MaxValue is passed as the process id, which the Win32 call takes as the parent
      // process's console.
      bool attached = UnsafeNativeMethods.AttachConsole(uint.MaxValue);
      if (!attached)
      {
        uint lastError = UnsafeNativeMethods.GetLastError();
        // Error codes 0 and 5 count as attached, so no second console is allocated; any other
        // failure falls through to AllocConsole, and the process exits with code 1 if that fails
        // too.
        if (lastError == 0U || lastError == 5U)
          attached = true;
        if (!attached && !UnsafeNativeMethods.AllocConsole())
          Environment.Exit(1);
        else
          Console.OutputEncoding = (Encoding) Console.OutputEncoding.Clone();
      }
      try
      {
        // When the parent shell left the cursor mid-line, a newline is written so the header
        // starts at column 0; CursorLeft throws IOException when output has no console buffer,
        // which is ignored.
        if (Console.CursorLeft <= 0)
          return;
        Console.WriteLine();
      }
      catch (IOException)
      {
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string GetHeader()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat((IFormatProvider) System.Globalization.CultureInfo.CurrentCulture, "{0} version {1}", new object[2]
      {
        ProductInfo.GetString(ProductInfoString.ProductName),
        ProductInfo.Version
      });
      stringBuilder.AppendLine();
      stringBuilder.AppendLine(ProductInfo.GetString(ProductInfoString.Copyright));
      return stringBuilder.ToString();
    }

    private static bool IsStartedWithoutWindow()
    {
      try
      {
        return System.Diagnostics.Process.GetCurrentProcess().StartInfo.CreateNoWindow;
      }
      catch (InvalidOperationException)
      {
        // StartInfo is unavailable for a process not started through a Process object.
        return false;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HideConsoleWindow()
    {
      IntPtr window = UnsafeNativeMethods.FindWindowW((string) null, Console.Title);
      if (!(window != IntPtr.Zero))
        return;
      UnsafeNativeMethods.ShowWindow(window, 0);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private int ExecuteCommandLine()
    {
      // Assigned under the same lock CancelPress takes, so the handler sees either null (exit at
      // once) or the provider that is about to run.
      lock (this)
        this._commandLineProvider = ServiceManager.GetService<ICommandLineService>().GetCommandLineProvider(commandLine.Argument.ToLowerInvariant());
      // No provider for the argument means nothing to run, and the exit code is 0.
      if (this._commandLineProvider == null)
        return 0;
      try
      {
        return _commandLineProvider.DoWork(commandLine);
      }
      catch (CommandLineException ex)
      {
        ShowCommandLineError(ex);
        ServiceManager.TraceException(_commandLineProvider, ex);
        return ex.ExitCode;
      }
      catch (Exception ex)
      {
        ServiceManager.HandleException(_commandLineProvider, ex);
        return 1;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CancelPress(object sender, ConsoleCancelEventArgs e)
    {
      // Setting Cancel keeps the process alive so a running provider can stop itself.
      e.Cancel = true;
      Console.WriteLine("Terminating operation...");
      Console.WriteLine();
      lock (this)
      {
        if (this._commandLineProvider == null)
          Environment.Exit(2);
      }
      this._canceled = true;
      try
      {
        // A provider that throws NotImplementedException here cannot be cancelled, so the process
        // exits with code 2 at once.
        this._commandLineProvider.CancelAsync();
      }
      catch (NotImplementedException)
      {
        Environment.Exit(2);
      }
    }
  }
}
