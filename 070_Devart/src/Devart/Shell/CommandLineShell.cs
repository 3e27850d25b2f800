/*
 * Runs one command-line operation inside the shell and turns its outcome into the process exit
 * code. The constructor sets the culture and prepares the console, then sends output to a redirect
 * file or, in quiet mode, to a null stream. Setup registers console versions of the command bar,
 * output and error list services, and OnStarting attaches a console logger. OnStarted calls
 * RunCommand, which finds a provider by the lowercased argument, checks the license, validates the
 * command line and runs DoWork. The Ctrl+C handler shares _currentProvider and _stopped with
 * RunCommand, so a cancelled run always ends with exit code 2.
 */
using System;
using Devart.Shell.Core.Dispatch;
using System.IO;
using System.Text;
using Devart.Common;

namespace Devart.Shell
{
	/// <summary>
	/// Represents command line IDE shell.
	/// </summary>
	public class CommandLineShell : ShellBase
	{
		#region Fields
		/// <summary>
		/// Written by RunCommand and read by the Ctrl+C handler, both under lock(this); null means
		/// no provider has been chosen yet.
		/// </summary>
		private ICommandLineProvider _currentProvider;
		private string _commandName;
		/// <summary>
		/// Set only by the Ctrl+C handler; OnStarted then reports 2 whatever DoWork returned.
		/// </summary>
		private bool _stopped;
		private CommandLineLogger _outputLogger;
		private EventLogger _logger = new EventLogger();
		private StreamWriter _redirectWriter;
		#endregion

		#region Constructors
		public CommandLineShell(ShellInitParameters parameters)
			: base(parameters)
		{
            CultureHelper.SetCurrentCulture(GetStartupOptions().GetValue("culture"));
			SetupConsole();

			Console.CancelKeyPress += new ConsoleCancelEventHandler(OnConsoleCancelKeyPress);
			// When redirection is set, both standard output and standard error go to the same file
			// writer.
			if (!String.IsNullOrEmpty(commandLine.OutputRedirect))
			{
				StreamWriter fs = new StreamWriter(commandLine.OutputRedirect);
				_redirectWriter = fs;
				Console.SetOut(fs);

				Console.SetError(fs);
			}

			// This runs after redirection, so with both options standard output is discarded while
			// errors still reach the redirect file.
			if (commandLine.HasOption("quiet") || commandLine.HasOption("q"))
			{
				Console.SetOut(new StreamWriter(Stream.Null));
			}

			// The shell is the default global log source; RunCommand switches it to the provider
			// and restores it afterwards.
			_logger.SetGlobal(this);
		}
		#endregion

		/// <summary>
		/// Creates a <see cref="Devart.Shell.IErrorReportService"/> instance for the product.
		/// </summary>
		/// <returns>Returns a <see cref="Devart.Shell.IErrorReportService"/> instance.</returns>
		protected override Devart.Shell.IErrorReportService CreateErrorReportService()
		{
			return new CommandLineErrorReportService(this);
		}

		public override IdeType IdeType
		{
			get 
			{
				return IdeType.CommandLine;
			}
		}

		public override void Dispose()
		{
			Console.CancelKeyPress -= OnConsoleCancelKeyPress;
			Console.Out.Close();

			if (_outputLogger != null)
				_outputLogger.Shutdown();
			_outputLogger = null;

			base.Dispose();

			// The redirect writer is closed last, after base.Dispose, because Console.Error may
			// still point at it.
			if (_redirectWriter != null)
				_redirectWriter.Close();
			_redirectWriter = null;
		}

		/// <summary>
		/// Setups the instance of the IDE.
		/// </summary>
		public override void Setup()
		{
			base.Setup();

			ServiceManager.RegisterService<ICommandBarService, CommandLineCommandBarService>();
			ServiceManager.RegisterService<IFileChangeService, Devart.Shell.FileChangeService>();

			if (ServiceManager.Features.IsAvailable("Output"))
				ServiceManager.RegisterService<IOutputService, CommandLineOutputService>();

			if (ServiceManager.Features.IsAvailable("ErrorList"))
				ServiceManager.RegisterService<IErrorListService, CommandLineErrorListService>();
		}

		public override void Restart()
		{
			throw new NotImplementedException();
		}

		protected override void OnStarting()
		{
			base.OnStarting();

			_outputLogger = new CommandLineLogger();
			_outputLogger.Attach(_logger);
		}

		protected override void OnStarted()
		{
			int resultCode = RunCommand();
			// Example: DoWork returns 0 but Ctrl+C was pressed, so the exit code is 2.
			Environment.ExitCode = _stopped ? 2 : resultCode;
		}

		protected override IDispatcher CreateDispatcher()
		{
			return new SyncDispatcher();
		}

		/// <summary>
		/// Initializes available features.
		/// </summary>
		/// <param name="features">Features container.</param>
		protected override void InitializeFeatures(IFeaturesContainer features)
		{
			base.InitializeFeatures(features);

			features.AddFeature("Output");
			features.AddFeature("ErrorList");
		}

		private void SetupConsole()
		{
			Console.Write(string.Empty);
			// unchecked((uint)-1) is the Win32 ATTACH_PARENT_PROCESS value, which attaches to the
			// console of the parent process.
			bool consoleAttached = UnsafeNativeMethods.AttachConsole(unchecked((uint) -1));
			if(!consoleAttached)
			{
				const uint ACCESS_DENIED_ERROR = 5;
				uint attachConsoleError = UnsafeNativeMethods.GetLastError();
				// Error 0 or ERROR_ACCESS_DENIED (5) is treated as already attached; any other
				// error leads to AllocConsole, and the process exits with 1 if that fails too.
				if (attachConsoleError == 0 || attachConsoleError == ACCESS_DENIED_ERROR)
					consoleAttached = true;
				if (!consoleAttached && !UnsafeNativeMethods.AllocConsole())
				{
					Environment.Exit(1);
				}
				else
				{
					// clone the encoding so we don't set a readonly encoding
					Console.OutputEncoding = (Encoding)Console.OutputEncoding.Clone();
				}
			}
			
			try
			{
				// Force "serial" behavior when graphical console window
				// was opened with its own cursor. This will provide
				// the same experience as before.
				if (Console.CursorLeft > 0)
				{
					Console.WriteLine();
				}
			}
			catch (IOException)
			{
				// Do nothing. This error occurs when console was attached
				// to pipe or file and we can not get cursor position.
			}
		}

		/// <summary>
		/// Runs command line operation.
		/// </summary>
		/// <returns>Application exit code.</returns>
		private int RunCommand()
		{
			// Lowercasing makes the lookup case-insensitive, so "Export" and "export" find the
			// same provider.
			_commandName = commandLine.Argument.ToLowerInvariant();
			lock (this)
			{
				_currentProvider = ServiceManager.GetService<ICommandLineService>().GetCommandLineProvider(_commandName);
			}
			if (_currentProvider == null)
				return 0;

			// Providers that implement ITrialCommandLineProvider skip license validation.
			if (!(_currentProvider is ITrialCommandLineProvider))
			{
				// Checking license
				ILicenseInfo info = ProductInfo as ILicenseInfo;
				if (info != null)
					info.ValidateLicense(true);
			}
			
			ServiceManager.Analytics?.TrackFeature("CommandLine." + _commandName);

			object[] attrs = _currentProvider.GetType().GetCustomAttributes(typeof(LoggerProviderAttribute), true);
			_logger.SetGlobal(_currentProvider);
			_currentProvider.Initialize(_logger);

			// If validation fails, DoWork never runs and BeginOperation is not called; a
			// CommandLineException yields its own ExitCode, and any other exception yields 1.
			try
			{
				_currentProvider.ValidateCommamdLine(commandLine);
			}
			catch (CommandLineException e)
			{
				ShowCommandLineError(e);
				ServiceManager.TraceException(_currentProvider, e);
				return e.ExitCode;
			}
			catch (Exception e)
			{
				ServiceManager.HandleException(_currentProvider, e);
				return 1;
			}
			
			_logger.BeginOperation(_currentProvider.OperationDescription);
			
			try
			{
				return _currentProvider.DoWork(commandLine);
			}
			catch (CommandLineException e)
			{
				ShowCommandLineError(e);
				ServiceManager.TraceException(_currentProvider, e);
				return e.ExitCode;
			}
			catch (Exception e)
			{
				ServiceManager.HandleException(_currentProvider, e);
				return 1;
			}
			finally
			{
				// This runs even when DoWork throws, so the global logger always returns to the
				// shell and every BeginOperation is matched by an EndOperation.
				_logger.SetGlobal(this);
				_logger.EndOperation(_currentProvider.OperationDescription);
			}
			
		}

		private void OnConsoleCancelKeyPress(object sender, System.ConsoleCancelEventArgs args)
		{
			// Setting Cancel keeps the process alive so the provider can stop. The process still
			// exits at once with 2 when no provider is set or when CancelAsync throws
			// NotImplementedException.
			args.Cancel = true;
			Console.WriteLine("Terminating operation...");
			Console.WriteLine();
			lock (this)
			{
				if (_currentProvider == null)
					Environment.Exit(2);
			}
			_stopped = true;
			try
			{
				_currentProvider.CancelAsync();
			}
			catch (NotImplementedException)
			{
				Environment.Exit(2);
			}
		}
	}
}
