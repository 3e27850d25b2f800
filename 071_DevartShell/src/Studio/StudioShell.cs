/*
 * Starts and hosts the application shell in one of two modes. The constructor parses the command
 * line and chooses console or windowed mode, then runs core initialization. Start then either runs
 * a command-line provider in the console, or builds the main form, splash, services, layout and
 * command bars and enters the WinForms message loop. Services and tool-window controls are
 * registered as factories keyed by GUIDs, and most of them are gated by the feature flags in the
 * init parameters. A running windowed instance accepts file lists from later instances through
 * WM_COPYDATA, so a second launch with file arguments can hand them over and exit. Shortcut,
 * toolbar and window-layout settings are exported, imported and reset by category through
 * IUserSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using TraceLevel = System.Diagnostics.TraceLevel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;

using DevExpress.XtraBars;
using DevExpress.XtraSplashScreen;

using Devart.Common;
using Devart.Ole.UndoManager;
using Devart.Properties;
using Devart.Shell.Controls;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.ErrorReport;
using Devart.Shell.Interfaces;
using Devart.Shell.Controls.Docking;
namespace Devart.Shell.Studio
{
	/// <summary>
	/// Represents an application shell.
	/// </summary>
	public class StudioShell : Shell, IUserSettings
	{
		/// <summary>
		/// Win32 message and show-window codes used with the native calls below. WM_CLOSE is posted
		/// by the Exit command, WM_ACTIVATEAPP switches file-change notifications, WM_COPYDATA
		/// carries file lists between instances, and SW_RESTORE un-minimizes the main form when
		/// such a list arrives.
		/// </summary>
		private const int WM_CLOSE = 0x0010;
		private const int WM_ACTIVATEAPP = 0x001C;
		private const int WM_COPYDATA = 0x004A;
		private const int SW_RESTORE = 9;

		/// <summary>
		/// Built in the constructor with '/' as option prefix, ':' as value separator and a list of
		/// three option names. Every later startup step reads it, and
		/// ProcessCommandLineSplashCommand removes entries from its Options list in place.
		/// </summary>
		CommandLine commandLine;
		/// <summary>
		/// Kept as object and read through the MainForm property. It is null until the windowed
		/// path gets the form and again after Dispose, so handlers test it before touching the
		/// form.
		/// </summary>
		object mainForm;
		/// <summary>
		/// True only while the first-idle work (document cache load and OnFirstIdle) runs;
		/// mainForm_Closing refuses to close during that time.
		/// </summary>
		bool firstIdleWorking;
		/// <summary>
		/// Created only on the windowed path, and only when the splash stays enabled.
		/// </summary>
		DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager;

		/// <summary>
		/// Assigned under lock(this) in StartInConsoleMode; the Ctrl+C handler takes the same lock
		/// to decide between exiting at once and cancelling this provider.
		/// </summary>
		ICommandLineProvider commandLineProvider;
		/// <summary>
		/// Set by the Ctrl+C handler; once set, the console exit code is 2 whatever the provider
		/// returns.
		/// </summary>
		bool ctrlBreak;

		/// <summary>
		/// Starts true and is cleared on the first idle event that finds a visible main form, so
		/// the first-idle work runs only once.
		/// </summary>
		bool firstIdleTick;
		/// <summary>
		/// Argument name to provider GUID map, compared case-insensitively under the invariant
		/// culture. Start fills it from the local-machine registry root, and validation, help
		/// output and provider selection all read it.
		/// </summary>
		Dictionary<string, Guid> argumentMap;
		/// <summary>
		/// Maps each generated ToggleToolbar command to the toolbar it shows or hides; filled in
		/// RegisterStudioCommandHandlers and read by the ToggleToolbar handlers.
		/// </summary>
		Hashtable commandToolbars;

		/// <summary>
		/// The command line object.
		/// </summary>
		public CommandLine CommandLine
		{
			get { return commandLine; }
		}

		/// <summary>
		/// Starts shell execution thread.
		/// </summary>
		public static void Start(StudioInitParameters parameters)
		{
			// Builds the shell, runs it and disposes it when Start returns. Any exception that
			// escapes is swallowed here: errors have already been reported through TreatException
			// and the exit code already set, so nothing more is reported.
			try
			{
				using (StudioShell studioShell = new StudioShell(parameters))
					studioShell.Start();
			}
			catch
			{ }
		}

		private void TreatException(Exception ex)
		{
			// In a windowed run with no custom handler delegate, a MessageException is shown as a
			// plain error box titled with the application name. Every other case goes to the
			// service manager's exception handling.
			if(IdeType != IdeType.Console && ServiceManager.HandleExceptionDelegate == null && ex is MessageException)
				MessageBox.Show(ex.Message, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
				ServiceManager.HandleException(this, ex);

			// Always ends by throwing OperationCanceledException. Start catches it silently and
			// the static Start swallows it, so one report is made and startup stops.
			throw new OperationCanceledException();
		}

		public StudioShell(StudioInitParameters parameters) : base(parameters)
		{
			firstIdleTick = true;
			
			// Names differing only in case, such as "Foo" and "foo", share one entry.
			argumentMap = new Dictionary<string, Guid>(StringComparer.InvariantCultureIgnoreCase);
			commandToolbars = new Hashtable();

			// Windowed IDE unless the command line comes from the environment variable below;
			// DetectGUIMode may still change this value.
			IdeType ideType = IdeType.Main;
			try
			{
				// The parser receives the three option names listed here; how they are treated is
				// up to CommandLine.
				commandLine = new CommandLine('/', ':', new List<string> { "nosplash", "splash", "time" });

				if (parameters.UseCommandLine)
				{
					// A non-empty dedicated environment variable takes precedence over the process
					// command line and switches to console mode. Otherwise the process command
					// line is used with %NAME% variables expanded, e.g. %TEMP% inside a file path.
					string environmentCmdLine = string.Empty;
					environmentCmdLine = Environment.GetEnvironmentVariable("DevartCmd");
					if (string.IsNullOrEmpty(environmentCmdLine))
						environmentCmdLine = Environment.ExpandEnvironmentVariables(Environment.CommandLine);
					else
						ideType = IdeType.Console;

					// Parsing happens only when the parameters ask for the command line; otherwise
					// commandLine stays empty and later option checks all see no options.
					commandLine.Parse(environmentCmdLine);
					
					// When an output redirect is named, console output goes to a new writer on
					// that file. Start closes Console.Out at the end of a console run, which
					// flushes it.
					if (!string.IsNullOrEmpty(commandLine.OutputRedirect))
						Console.SetOut(new StreamWriter(commandLine.OutputRedirect));
				}

				// DetectGUIMode may change ideType through ref. The adjusted value is written to
				// InitParameters.IdeType only when the call returns true.
				if (ConsoleUtils.DetectGUIMode(commandLine, ref ideType))
					InitParameters.IdeType = ideType;

				// Runs last so the mode chosen above is already in place; InitializeCore skips the
				// window caption setup in console mode.
				InitializeCore();
			}
			catch (Exception ex)
			{
				// Exit code 1 is set first. TreatException then throws, so construction fails and
				// the static Start swallows the exception.
				Environment.ExitCode = 1;
				TreatException(ex);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this shell runs as a 32-bit process on a 64-bit Windows version.
		/// </summary>
		public override bool IsX86
		{
			get { return Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess; }
		}

		/// <summary>
		/// Starts shell execution thread.
		/// </summary>
		public override void Start()
		{
			try
			{
				// The code stays 1 unless a mode finishes normally or a usage error sets its own
				// code, so other exception paths leave a failure code.
				Environment.ExitCode = 1;

				if (IdeType == IdeType.Console)
				{
					// The console is attached and Ctrl+C hooked before anything is written; the
					// finally block removes the handler.
					ConsoleUtils.AttachToConsole();
					Console.CancelKeyPress += new ConsoleCancelEventHandler(Console_CancelKeyPress);

					// The console window is hidden when the current process's StartInfo has
					// CreateNoWindow set, or when the quiet option appears in its long or short
					// form.
					if (Process.GetCurrentProcess().StartInfo.CreateNoWindow ||
						commandLine.HasOption("quiet") || commandLine.HasOption("q"))
						ConsoleUtils.HideConsole();

					// The product header is written even when the console is hidden.
					Console.WriteLine(ConsoleUtils.GetCommandLineHeader(ProductInfo));
				}

				// Both modes validate options against argumentMap, so the command line is expanded
				// and the map loaded from the registry before either mode runs.
				ConsoleUtils.ExpandCommandLine(commandLine);
				ConsoleUtils.ReadCommandLineProviders(GetRegistryRoot(RegistryHive.LocalMachine), argumentMap);

				if (IdeType == IdeType.Console)
				{
					// The provider's return code becomes the exit code, unless Ctrl+C was pressed
					// during the run, which forces 2.
					int retCode = StartInConsoleMode();
					Environment.ExitCode = ctrlBreak ? 2 : retCode;
				}
				else
				{
					StartInWindowsMode();
					// Also reached when the windowed path returns early, for example after handing
					// files to another instance or after /setup.
					Environment.ExitCode = 0;
				}
			}
			catch (CommandLineUsageException ex)
			{
				// A usage error exits with the code carried by the exception. The option
				// description for its message is shown in the form suited to the current mode,
				// then the exception is traced.
				Environment.ExitCode = ex.ExitCode;
				ConsoleUtils.ShowCommandLineMessage(ConsoleUtils.GetCommandLineOptionDescription(
					null, null, ex.Message, commandLine, IdeType, argumentMap), IdeType);
				ServiceManager.TraceException(this, ex);
			}
			catch (OperationCanceledException)
			{}
			catch (Exception ex)
			{
				// TreatException reports the error and throws OperationCanceledException, which
				// leaves Start after the finally block runs.
				TreatException(ex);
			}
			finally
			{
				// Console runs unhook Ctrl+C and close Console.Out, which flushes a redirected
				// output file.
				if (IdeType == IdeType.Console)
				{
					Console.CancelKeyPress -= new ConsoleCancelEventHandler(Console_CancelKeyPress);
					Console.Out.Close();
				}
			}
		}

		private void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
		{
			// Cancel keeps the process alive, so the running provider can be asked to stop instead
			// of the runtime ending the process.
			e.Cancel = true;
			Console.WriteLine("Terminating operation...");
			Console.WriteLine();

			lock (this)
			{
				// With no provider assigned yet there is nothing to cancel, so the process exits
				// with code 2 at once. The lock pairs with the assignment in StartInConsoleMode.
				if (commandLineProvider == null)
					Environment.Exit(2);
			}

			// Recorded before cancelling, so Start reports exit code 2 once the provider returns.
			ctrlBreak = true;

			try
			{
				// A provider that cannot cancel asynchronously throws NotImplementedException, and
				// the process then exits with code 2 immediately.
				commandLineProvider.CancelAsync();
			}
			catch (NotImplementedException)
			{
				Environment.Exit(2);
			}
		}

		private int StartInConsoleMode()
		{
			// Settings and the UI cache load before license validation and module loading. Unlike
			// the windowed path, the cache is loaded even with /setup.
			InitializeCoreSettings();

			LoadUICache();

			// Validation runs only when the product info implements ILicenseInfo. A cancellation
			// message is printed and the exception rethrown; Start catches it silently and the
			// exit code stays 1.
			ILicenseInfo info = ProductInfo as ILicenseInfo;
			if (info != null)
			{
				try
				{
					info.ValidateLicense(false);
				}
				catch (OperationCanceledException ex)
				{
					Console.WriteLine(ex.Message);
					throw ex;
				}
			}

			//Load startup modules
			ServiceManager.Modules.LoadStartupModules();

			// Derived shells may rewrite options before validation and before the splash, help,
			// reset and setup checks below.
			PreProcessCmdOptions(commandLine);
			//Check for invalid options
			ConsoleUtils.ValidateCommandLine(commandLine, IdeType, argumentMap);
			//Check splash command
			ProcessCommandLineSplashCommand(commandLine);

			// When ConsoleUtils handles a command line without arguments, the run ends with code
			// 0.
			if (ConsoleUtils.ProcessCommandLineWithNoArguments(commandLine, IdeType, argumentMap))
				return 0;

			// A false result from the help check ends the run with code 0 and no provider is
			// started.
			if (!ConsoleUtils.ProcessCommandLineHelp(commandLine, IdeType, argumentMap))
				return 0;

			// Removing the command line reset
			ProcessCommandLineResetCommand(commandLine);

			// Create the settings cache and exit
			if (!ProcessCommandLineSetupCommand(commandLine))
				return 0;

			// Assigned under the lock so the Ctrl+C handler never reads a half-set state; the
			// provider's result is returned as the exit code.
			lock (this)
			{
				// Get launcher proccess
				commandLineProvider = ConsoleUtils.GetCommandLineProvider(commandLine.Argument, argumentMap);
			}
			// Execute launcher proccess
			return ConsoleUtils.RunCommandLineProvider(commandLineProvider, CommandLine, argumentMap);
		}

		private void StartInWindowsMode()
		{
			// DPI awareness is set before any window of this process is created.
			WinUtils.SetProcessDPIAware();
			// /log raises the Shell group's trace level to Verbose and sets DeleteAppLogFile to
			// false.
			if (CommandLine.HasOption("log"))
			{
				ServiceManager.Options.GetOptionGroup("Shell").SetValue("TraceLevel", TraceLevel.Verbose);
				ServiceManager.Options.GetOptionGroup("Shell").SetValue("DeleteAppLogFile", false);
			}

			// Registers IMainForm under the ShellBase GUID before core settings and services are
			// set up.
			ServiceManager.RegisterService(typeof(IMainForm).GUID, typeof(ShellBase).GUID, false);

			InitializeCoreSettings();

			// /setup skips the cache load, because ProcessCommandLineSetupCommand rebuilds the
			// cache and stops startup.
			if (!CommandLine.HasOption("setup"))
				LoadUICache();

			// Unlike console mode, a cancellation with an empty message is ignored and startup
			// continues. A non-empty one is shown in a box titled with the product name and
			// rethrown.
			ILicenseInfo info = ProductInfo as ILicenseInfo;
			if (info != null)
			{
				try
				{
					info.ValidateLicense(false);
				}
				catch (OperationCanceledException ex)
				{
					if (!string.IsNullOrEmpty(ex.Message))
					{
						MessageBox.Show(null, ex.Message, ProductInfo.GetString(ProductInfoString.Name),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						throw ex;
					}
				}
			}

			// Same hook and validation as console mode, run before the initialization mutex is
			// taken.
			PreProcessCmdOptions(commandLine);
			//Check for invalid options
			ConsoleUtils.ValidateCommandLine(commandLine, IdeType, argumentMap);

			// ensure only one process is initializing at a time
			Mutex initMutex = new Mutex(false, ProductID);
			// The named mutex, keyed by ProductID, lets only one instance at a time run the steps
			// up to Application.Run. mutexGrabbed records whether it must be released.
			bool mutexGrabbed = false;
			MainForm localMainForm;
			try
			{
				// WaitOne with no timeout blocks until the other instance releases the mutex in
				// its finally block.
				mutexGrabbed = initMutex.WaitOne();

				// Removes /nosplash first, so the option counts below do not see it. E.g. with
				// only /nosplash given, Options.Count drops to 0 and the help and setup checks are
				// skipped.
				ProcessCommandLineSplashCommand(commandLine);

				//If there is no app main/files, open opened files
				if (string.IsNullOrEmpty(commandLine.Argument) && commandLine.Options.Count > 0 && commandLine.Options[0].Name == string.Empty)
				{
					// Bare file arguments with no main argument are offered to a running instance.
					// If one accepts them, this process returns without a window and exits with 0.
					if (ProcessOpenFileOption())
						return;
				}

				// Help, reset and setup are examined only when any option or argument remains.
				if ((commandLine.Options.Count > 0) || !string.IsNullOrEmpty(commandLine.Argument))
				{
					// Leaving here or after /setup still releases the mutex in the finally block.
					if(!ConsoleUtils.ProcessCommandLineHelp(commandLine, IdeType, argumentMap))
						return;

					// Removing the command line reset
					ProcessCommandLineResetCommand(commandLine);

					// Create the settings cache and exit
					if(!ProcessCommandLineSetupCommand(commandLine))
						return;
				}

				Application.EnableVisualStyles();
				// Without the visual style service startup stops; Start reports the exception
				// through TreatException.
				if (ServiceManager.VisualStyle == null)
					throw new InvalidOperationException("The IVisualStyleService cannot be loaded.");

				//Creating main form
				localMainForm = (MainForm) ServiceManager.GetService(typeof (IMainForm));
				// IMainForm is registered with CreateMainForm in RegisterObjectsWithGuid. The form
				// is kept in the field read by the event handlers and Dispose.
				mainForm = localMainForm;

				StudioInitParameters parameters = (StudioInitParameters)InitParameters;
				// The splash shows only when both the init parameters and the Shell option
				// ShowSplash allow it; /nosplash has already cleared the first.
				parameters.SplashSettings.ShowSplash = parameters.SplashSettings.ShowSplash 
					&& (bool)ServiceManager.Options.GetValue("Shell", "ShowSplash");
				
				//Creating slpash screen manager
				if (parameters.SplashSettings.ShowSplash)
				{
					// The splash is parented to the main form and uses a fade-in but no fade-out.
					SplashFormProperties props = new SplashFormProperties();
					props.ParentForm = localMainForm;
					props.UseFadeInEffect = true;
					props.UseFadeOutEffect = false;

					// A caller-supplied splash form is used through SplashScreenManagerSta.
					// Otherwise an image built from the parameters is shown by the built-in splash
					// form type.
					if (parameters.SplashSettings.SplashForm != null)
					{
						splashScreenManager = new SplashScreenManagerSta(parameters.SplashSettings.SplashForm, props);
					}
					else
					{
						props.Image = fE2I.SplashForm.CreateSplashImage(parameters);
						splashScreenManager =
							new DevExpress.XtraSplashScreen.SplashScreenManager(typeof (fE2I.SplashForm), props);
					}
				}

				// Caption pieces set before base services and modules load.
				localMainForm.CaptionBase = parameters.MainFormCaption;
				localMainForm.Postfix = parameters.ProductUsageRestriction;

				// Runs after the main form exists and before startup modules load; derived shells
				// can override it to force further services.
				InitializeBaseServices();

				// When this check returns true, startup stops before modules load and the exit
				// code becomes 0.
				if (UpdateHelper.CheckNewProductAvailable(ProductInfo))
					return;

				//Load startup modules
				ServiceManager.Modules.LoadStartupModules();

				// Restores the saved layout for this application code. If that fails, the default
				// window layout and the default toolbars are applied instead.
				if (!StudioLayoutManager.LoadLayout(GetApplicationCode(false)))
				{
					ResetWindowsLayout();
					ResetToolbarsLayout();
				}
				// Runs after the layout is loaded; RegisterStudioCommandHandlers makes a toggle
				// command for each toolbar present at this point.
				RegisterCommandHandlers();

				// PreviewWndProc routes window messages to mainForm_WindowProcedure, which handles
				// WM_COPYDATA from other instances; DragEnter and DragOver share one handler.
				localMainForm.Load += new EventHandler(MainForm_Load);
				localMainForm.PreviewWndProc += new WndProcDelegate(mainForm_WindowProcedure);
				localMainForm.DragEnter += new DragEventHandler(form_DragOver);
				localMainForm.DragOver += new DragEventHandler(form_DragOver);
				localMainForm.DragDrop += new DragEventHandler(form_DragDrop);
				localMainForm.Closing += new CancelEventHandler(mainForm_Closing);
				localMainForm.Closed += new EventHandler(mainForm_Closed);
				// Drives the one-time first-idle work; mainForm_Closed removes it.
				Application.Idle += new EventHandler(Application_Idle);
			}
			finally
			{
				// Released only if WaitOne reported ownership; the handle is closed in every case.
				if (mutexGrabbed)
					initMutex.ReleaseMutex();
				initMutex.Close();
			}			
			// The message loop runs after the mutex is released, so the next instance can start
			// while this one is open.
			Application.Run(localMainForm);


			(ServiceManager.GetService<IErrorReportService>() as UnhandledExceptionBaseHelper).Initialize(false);
		}

		public override void InitializeCore()
		{
			// Console mode has no windows, so the caption format is set only for the windowed IDE,
			// before base initialization.
			if (IdeType != IdeType.Console)
				DefineAplicationName(InitParameters.ApplicationName);

			base.InitializeCore();
		}

		protected override void RegisterCoreServices()
		{
			// The error report service is added before the base core services register.
			ServiceManager.AddService(typeof(IErrorReportService).GUID, new UnhandledExceptionStudioHelper(this));

			base.RegisterCoreServices();
		}

		/// <summary>
		/// Define application name for windows services.
		/// </summary>
		/// <param name="name"></param>
		private void DefineAplicationName(string name)
		{
			Application.SafeTopLevelCaptionFormat = name;
		}

		/// <summary>
		/// Disposes all shell resources.
		/// </summary>
		public override void Dispose()
		{
			// Releases the console attached in Start.
			if (IdeType == IdeType.Console)
				UnsafeNativeMethods.FreeConsole();

			// With mainForm cleared, handlers that test it do nothing after disposal.
			mainForm = null;
			ServiceManager.MainWindow = null;
			// The shortcut manager is disposed only if it was loaded, so disposal never creates
			// it.
			if (ServiceManager.IsServiceLoaded(typeof(IShortcutManager)))
			{
				IDisposable disposableShortcutManager = ServiceManager.Shortcuts as IDisposable;
				if (disposableShortcutManager != null)
					disposableShortcutManager.Dispose();
			}
			base.Dispose();
		}

		/// <summary>
		/// Gets/Sets files to open.
		/// </summary>
		protected IList<string> FilesToOpen { get; set; }

		private MainForm MainForm
		{
			// Returns null while the field is null.
			get { return (MainForm)mainForm; }
		}

		#region Protected methods

		protected virtual void PreProcessCmdOptions(CommandLine commandLine)
		{
		}

		protected virtual void InitializeBaseServices()
		{
			// Each call forces creation of the service in this order; the return values are
			// discarded. The category image provider and docking manager are then registered as
			// container singletons.
			ServiceManager.GetService(typeof(IOptionService));
			ServiceManager.GetService(typeof(ICommandService));
			ServiceManager.GetService(typeof(ICommandBarService));
			ServiceManager.GetService(typeof(IWindowService));
			ServiceManager.GetService(typeof(IShortcutManager));
			ServiceManager.GetService(typeof(IDocumentService));
			((IIocContainerBuilder)ServiceManager.Container).RegisterSingletone<CategoryImageProvider, ICategoryImageProvider>();
			((IIocContainerBuilder)ServiceManager.Container).RegisterSingletone<StudioDockingManager, IDockingManager>();
			// The find/replace controller singleton exists only with the FindReplace feature;
			// CreateFindReplaceControl and CreateFindResultsControl resolve it.
			if (InitParameters.Features.FindReplace)
				((IIocContainerBuilder)ServiceManager.Container).RegisterSingletone<FindReplaceController, IFindReplaceController>();
		}

		protected override void RegisterCommandHandlers()
		{
			// Base handlers are registered first, then the studio ones.
			base.RegisterCommandHandlers();

			RegisterStudioCommandHandlers();
		}

		/// <summary>
		/// Occurs before starting Idle proccess after application is initialized
		/// </summary>
		protected virtual void OnFirstIdle()
		{
			// Opens the files that ProcessOpenFileOption kept because no running instance took
			// them; called once from the first idle event.
			if (FilesToOpen  != null)
			{
				foreach (string fileName in FilesToOpen)
					OpenFile(fileName, null);
			}
		}

		/// <summary>
		/// Occurs when the application is closing.
		/// </summary>
		/// <returns>true, if closing of this application must be canceled; otherwise false.</returns>
		protected override bool OnIdeClosing()
		{
			// Activates the main form, then closes the project, the non-project documents and the
			// windows in that order. The first step that refuses short-circuits the rest and
			// returns true (cancel); e.g. cancelling the project save leaves documents and windows
			// open. The base decides last.
			MainForm.Activate();
			return
				!CloseProject(null, SaveOptions.RequestConfirmation) ||
				!CloseNonProjectDocuments(SaveOptions.RequestConfirmation) ||
				!CloseWindows() ||
				base.OnIdeClosing();
		}

		/// <summary>
		/// Occurs after the application is closed.
		/// </summary>
		protected override void OnBeforeIdeClosed()
		{
			// The base runs first; the rest needs the main form.
			base.OnBeforeIdeClosed();

			// Nothing is saved when the main form was never created.
			if(mainForm == null)
				return;

			// GetInitialToolWindow closes the find/replace window before the layout is saved.
			StudioLayoutManager.SaveLayout(GetApplicationCode(false), GetInitialToolWindow());

			StudioWindowService windowService = (StudioWindowService)ServiceManager.Windows;
			// Tool windows with created controls are gathered first, because removing them changes
			// the collection being enumerated.
			List<StudioToolWindow> usedWindows = new List<StudioToolWindow>();
			foreach (object o in windowService)
			{
				StudioToolWindow toolWindow = o as StudioToolWindow;
				if (toolWindow != null && toolWindow.IsControlCreated)
					usedWindows.Add(toolWindow);
			}
			// Each window is removed from the service, its hosted control detached, then the
			// window disposed, in that order.
			usedWindows.ForEach(delegate(StudioToolWindow toolWindow) 
			{
				windowService.Remove(toolWindow);
				toolWindow.DetachHostedControl();
				toolWindow.Dispose(); 
			});
		}

		protected virtual IToolWindow GetInitialToolWindow()
		{
			// Returns the active tool window, but the find/replace window is closed, set back to
			// default visibility and never returned. E.g. when find/replace was active the result
			// is null. Export and layout saving both call this, so both close that window.
			IToolWindow initialActiveToolWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;
			IStudioToolWindow findReplaceToolWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindReplace) as IStudioToolWindow;
			if (findReplaceToolWindow != null)
			{
				findReplaceToolWindow.Close();
				findReplaceToolWindow.Visibility = WindowVisibility.Default;

				if (initialActiveToolWindow == findReplaceToolWindow)
					initialActiveToolWindow = null;
			}
			return initialActiveToolWindow;
		}

		/// <summary>
		/// Processing Command-Line options
		/// </summary>
		/// <param name="option"></param>
		protected virtual void ProcessCommandLineOption(CommandLineOption option, CommandLine commandLine)
		{
			// Only the empty-named option (bare file arguments) is handled. If a running instance
			// took the files, OperationCanceledException stops the current operation.
			switch (option.Name)
			{
				//Open file
				case "":
					if (ProcessOpenFileOption())
						throw new OperationCanceledException();
					break;
			}
		}

		protected virtual bool OnWindowProcedure(ref Message m)
		{
			// Messages other than WM_COPYDATA and WM_ACTIVATEAPP come here; the result is returned
			// from mainForm_WindowProcedure.
			return false;
		}

		#endregion

		#region Private methods

		private bool CloseWindows()
		{
			// Iterates over a copy, because closing windows changes the window service.
			foreach (IWindow window in new ArrayList(ServiceManager.Windows))
			{
				IToolWindow toolWindow = window as IToolWindow;
				if (toolWindow != null)
				{
					// Tool windows without a created control are skipped. Otherwise the hosted
					// control may refuse, and that refusal stops the whole close.
					if (!toolWindow.IsControlCreated || ((IToolWindowControl)toolWindow.HostedControl).OnToolWindowClosing())
						continue;
					return false;
				}

				IDocumentWindow documentWindow = window as IDocumentWindow;
				// When restoring open documents is on, new restorable documents are closed without
				// saving. Any other window is closed normally, and a refusal stops the close.
				if (documentWindow != null && (bool)ServiceManager.Options.GetValue("RestoreDocuments", "RestoreOpenDocuments")
					&& documentWindow.Document is IRestorableDocument && documentWindow.Document.IsNew)
				{
					if (ServiceManager.Documents.CloseDocuments(new IDocument[] { documentWindow.Document }, SaveOptions.None))
						continue;
					else
						return false;
				}
				else
					if (!window.Close())
						return false;
			}
			// All windows closed or skipped.
			return true;
		}
		
		private bool ProcessCommandLineSetupCommand(CommandLine commandLine)
		{
			// /setup rebuilds the UI cache and returns false so the caller stops startup.
			if (commandLine.HasOption("setup"))
			{
				CreateUICache(true, false);
				return false;
			}
			return true;
		}

		private void ProcessCommandLineResetCommand(CommandLine commandLine)
		{
			// /reset resets module loading on the module manager.
			if (commandLine.HasOption("reset"))
				((ModuleManager)ServiceManager.Modules).ResetModulesLoading();
		}

		private void ProcessCommandLineSplashCommand(CommandLine commandLine)
		{
			// Removes every /nosplash entry and turns the splash off. i-- keeps the index on the
			// entry that moved into the removed slot; e.g. /nosplash at positions 0 and 1 are both
			// removed.
			for (int i = 0; i < commandLine.Options.Count; i++)
			{
				if (commandLine.Options[i].Name == "nosplash")
				{
					((StudioInitParameters)this.InitParameters).SplashSettings.ShowSplash = false;
					commandLine.Options.RemoveAt(i--);
				}
			}
		}

		private bool ProcessOpenFileOption()
		{
			// The empty-named option holds the bare file arguments as attributes. With none, false
			// is returned and FilesToOpen is left as it was.
			ICommandLineOption mainOption = commandLine.GetOption(string.Empty);
			if (mainOption == null || mainOption.Attributes.Count == 0)
				return false;

			IList<string> fileNames = new List<string>(mainOption.Attributes.Count);
			foreach (ICommandLineOption attribute in mainOption.Attributes)
				fileNames.Add(attribute.Value);

			// Unless files must open in a new instance, they are offered to the other running
			// instances first.
			if (!((StudioInitParameters)this.InitParameters).OpenFilesInNewInstance)
			{
				try
				{
					IList<System.Diagnostics.Process> processes = MiscUtils.GetCurrentProcessInstances();
					// Only more than one instance, this one included, leaves another process to
					// send to.
					if (processes != null && processes.Count > 1)
					{
						System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();

						// Message layout: an Int32 count, then each name as a BinaryWriter
						// length-prefixed string, with null written as empty;
						// mainForm_WindowProcedure reads it back in the same order. E.g. two files
						// give 4 count bytes followed by two prefixed strings.
						MemoryStream messageContent = new MemoryStream();
						BinaryWriter writer = new BinaryWriter(messageContent);
						writer.Write(fileNames.Count);
						foreach (string fileName in fileNames)
							writer.Write(fileName ?? string.Empty);
						writer.Flush();
						messageContent.Flush();

						// At least the 4 count bytes are always present.
						int nLength = (int)messageContent.Length;
						if (nLength > 0)
						{
							byte[] dataBuffer = new byte[nLength];

							// Set file pointer to the begining of memory stream, so read will copy it from begining
							messageContent.Seek(0, SeekOrigin.Begin);
							messageContent.Read(dataBuffer, 0, nLength);

							// Copied into unmanaged memory so COPYDATASTRUCT can point at it;
							// WM_COPYDATA delivers a copy of the data to the receiver during the
							// SendMessage call.
							IntPtr localAlocPtr = Marshal.AllocCoTaskMem(nLength);
							Marshal.Copy(dataBuffer, 0, localAlocPtr, nLength);

							NativeMethods.COPYDATASTRUCT structData = new NativeMethods.COPYDATASTRUCT();
							structData.cbData = nLength;
							structData.dwData = IntPtr.Zero;
							structData.lpData = localAlocPtr;

							// Each other instance with a main window receives the message, with
							// wParam set to that target's own process id, which the receiver
							// checks. The first non-zero reply means the files were taken: the
							// memory is freed and true returned.
							foreach (System.Diagnostics.Process process in processes)
							{
								if (process.Id != currentProcess.Id)
								{
									//We can use SendMessage since the target process is not us
									if ((IntPtr)process.MainWindowHandle != IntPtr.Zero &&
										UnsafeNativeMethods.SendMessage(process.MainWindowHandle, WM_COPYDATA,
										process.Id, ref structData) != 0)
									{
										Marshal.FreeCoTaskMem(localAlocPtr);
										return true;
									}
								}
							}
							// Freed when no instance accepted the files.
							Marshal.FreeCoTaskMem(localAlocPtr);
						}
					}
				}
				catch (Exception ex)
				{
					// Failures are only traced, and the files then open in this instance.
					Tracer.WriteException(ex);
				}
			}

			// Kept for OnFirstIdle when no other instance accepted them.
			FilesToOpen = fileNames;
			return false;
		}

		private static void LoadShortcuts(XmlTextReader xmlIn)
		{
			// Loads the shortcut table from the XML and saves it at once.
			ShortcutManager shortcutManager = (ShortcutManager)ServiceManager.Shortcuts;
			shortcutManager.LoadFromXml(xmlIn);
			shortcutManager.Save();
		}

		protected virtual bool ResetWindowsLayout()
		{
			// Loads the default layout from the assembly and resource named in the init parameters
			// and returns LoadLayout's result.
			StudioInitParameters parameters = (StudioInitParameters)InitParameters;
			return StudioLayoutManager.LoadLayout(parameters.DefaultLayoutResourceAssembly, parameters.DefaultLayoutResourceName);
		}

		/// <summary>
		/// Reset toolbars to the default layout.
		/// </summary>
		private void ResetToolbarsLayout()
		{
            ((StudioCommandBarService)ServiceManager.CommandBars).ResetToolbarsLayout();
        }

		/// <summary>
		/// Resets only toolbars custimized by end-user.
		/// </summary>
		private void ResetToolbarsCustomization()
		{
			// Resets only bars the user customized, leaving the status bar and main menu as they
			// are.
			BarManager barManager = (BarManager)((IMainForm)ServiceManager.GetService(typeof(IMainForm))).BarManager;
			foreach (Bar bar in barManager.Bars)
			{
				if (!bar.IsStatusBar && !bar.IsMainMenu && bar.IsCustomizedByUser)
					bar.Reset();
			}
		}
		#endregion

		protected override void RegisterObjectsWithGuid()
		{
			// Base registrations first.
			base.RegisterObjectsWithGuid();

			StudioInitParameters parameters = (StudioInitParameters)InitParameters;
			// Each call pairs a GUID (an interface GUID or a tool-window id) with a factory.
			// Optional services and tool-window controls are registered only when their feature
			// flag is set.
			RegisterObjectWithGuid(typeof(IMainForm).GUID, new ObjectCreator(CreateMainForm));
			RegisterObjectWithGuid(typeof(ICommandService).GUID, new ObjectCreator(CreateCommandService));
			RegisterObjectWithGuid(typeof(ICommandBarService).GUID, new ObjectCreator(CreateCommandBarService));
			RegisterObjectWithGuid(typeof(IDocumentService).GUID, new ObjectCreator(CreateDocumentService));
			RegisterObjectWithGuid(typeof(IFileChangeService).GUID, new ObjectCreator(CreateFileChangeService));
			RegisterObjectWithGuid(typeof(IWindowService).GUID, new ObjectCreator(CreateWindowService));
			RegisterObjectWithGuid(typeof(IStatusBarService).GUID, new ObjectCreator(CreateStatusBarService));
			RegisterObjectWithGuid(typeof(ITextEditorService).GUID, delegate { return new StudioTextEditorService(); });
			RegisterObjectWithGuid(typeof(IHelpService).GUID, delegate { return new BrilaBex.Help.StudioHelpService(); });
			RegisterObjectWithGuid(typeof(Devart.SytaTor.IDataReportService).GUID, delegate { return new Devart.SytaTor.DataReportService(); });
			RegisterObjectWithGuid(typeof(IEventsService).GUID, delegate { return new EventService(); });
			RegisterObjectWithGuid(typeof(IAnalyticsService).GUID, delegate { return new Devart.Shell.Analytics.AnalyticsService(); });
			if (parameters.Features.Shortcuts)
				RegisterObjectWithGuid(typeof(IShortcutManager).GUID, new ObjectCreator(CreateShortcutManager));
			if (parameters.Features.OutputWindow)
				RegisterObjectWithGuid(typeof(IOutputService).GUID, new ObjectCreator(CreateOutputService));
			if (parameters.Features.DocumentCategories)
				RegisterObjectWithGuid(typeof(ICategoryService).GUID, new ObjectCreator(CreateCategoryService));
			if (parameters.Features.PropertyBrowser)
				RegisterObjectWithGuid(typeof(IPropertyBrowserService).GUID, new ObjectCreator(CreatePropertyBrowserService));
			if (parameters.Features.ErrorList)
				RegisterObjectWithGuid(typeof(IErrorListService).GUID, new ObjectCreator(CreateErrorListService));
	
			//Windows Services
			if (parameters.Features.OutputWindow)
				RegisterObjectWithGuid(ShellToolWindows.Output, new ObjectCreator(CreateOutputControl));
			if (parameters.Features.PropertyBrowser)
				RegisterObjectWithGuid(ShellToolWindows.PropertyBrowser, new ObjectCreator(CreatePropertyBrowserControl));
			if (parameters.Features.ErrorList)
				RegisterObjectWithGuid(ShellToolWindows.ErrorList, new ObjectCreator(CreateErrorListControl));
			// Find/replace adds two tool windows; both controls come from the container's
			// IFindReplaceController.
			if (parameters.Features.FindReplace)
			{
				RegisterObjectWithGuid(ShellToolWindows.FindReplace, new ObjectCreator(CreateFindReplaceControl));
				RegisterObjectWithGuid(ShellToolWindows.FindResults, new ObjectCreator(CreateFindResultsControl));
			}

		}

		#region CreateService methods

		private object CreateCommandBarService()
		{
			return new StudioCommandBarService();
		}

		protected override object CreateUIContextsService()
		{
			return new StudioUIContextsService();
		}

		private object CreateCommandService()
		{
			return new CommandService();
		}

		private object CreateDocumentService()
		{
			return new DocumentService();
		}

		private object CreateErrorListService()
		{
			// Gated factories return null when their feature is off, checking the same flag that
			// RegisterObjectsWithGuid checked.
			if (((StudioInitParameters)InitParameters).Features.ErrorList)
				return new ErrorListService();
			else
				return null;
		}

		private object CreateFileChangeService()
		{
			// The file change service receives ServiceManager.SyncInvoke.
			return new FileChangeService(ServiceManager.SyncInvoke);
		}

		private object CreateMainForm()
		{
			return new MainForm();
		}

		private object CreateOutputService()
		{
			if (((ShellInitParameters)InitParameters).Features.OutputWindow)
				return new StudioOutputService();
			else
				return null;
		}

		private object CreateCategoryService()
		{
			if (((ShellInitParameters)InitParameters).Features.DocumentCategories)
				return new CategoryService();
			else
				return null;
		}

		private object CreatePropertyBrowserService()
		{
			if (((ShellInitParameters)InitParameters).Features.PropertyBrowser)
				return new PropertyBrowserService();
			else
				return null;
		}

		private object CreateShortcutManager()
		{
			if (((ShellInitParameters)InitParameters).Features.Shortcuts)
				return new ShortcutManager();
			else
				return null;
		}

		private object CreateStatusBarService()
		{
			return new StudioStatusBarService();
		}

		private object CreateWindowService()
		{
			return new StudioWindowService();
		}

		private object CreateOutputControl()
		{
			if (((ShellInitParameters)InitParameters).Features.OutputWindow)
				return new OutputControl();
			else
				return null;
		}

		private object CreatePropertyBrowserControl()
		{
			if (((ShellInitParameters)InitParameters).Features.PropertyBrowser)
				return new PropertyBrowserControl();
			else
				return null;
		}

		private object CreateErrorListControl()
		{
			if (((ShellInitParameters)InitParameters).Features.ErrorList)
				return new ErrorListControl();
			else
				return null;
		}

		private object CreateFindReplaceControl()
		{
			// Resolves the controller that InitializeBaseServices registers, so these windows can
			// only be created after that runs.
			if (((ShellInitParameters)InitParameters).Features.FindReplace)
				return ServiceManager.Container.Resolve<IFindReplaceController>().CreateControl();
			else
				return null;
		}

		private object CreateFindResultsControl()
		{
			if (((ShellInitParameters)InitParameters).Features.FindReplace)
				return ServiceManager.Container.Resolve<IFindReplaceController>().CreateResultControl();
			else
				return null;
		}

		#endregion

		public override void SetupUI()
		{
			// Command bars are added after base UI setup, then the TextEditor command group is
			// registered. The shortcut manager is fetched last, once these commands exist.
			base.SetupUI();

			SetupCommandBars();
			ServiceManager.Commands.RegisterCommandGroup("TextEditor", typeof(ShellBase).GUID);
			TextEditorCommandRegistration.Register();
			ServiceManager.GetService(typeof(IShortcutManager));
		}

		#region IUserSettings Members

		public void ExportSettings(string category, XmlTextWriter writer)
		{
			// Nothing is written unless settings management is on, and unknown categories write
			// nothing.
			IShellFeatures features = InitParameters.Features;
			if (!features.SettingsManagment)
				return;
			if (category == "Shortcuts")
			{
				// Shortcuts are exported only when that feature is on.
				if (features.Shortcuts)
					((ShortcutManager)ServiceManager.Shortcuts).SaveToXml(writer);
			}
			else if (category == "ToolbarCustomization")
				StudioLayoutManager.SaveToolBarsToXml(writer);
			else if (category == "WindowLayouts")
				StudioLayoutManager.SaveWindowLayoutsToXml(GetInitialToolWindow(), writer);
		}

		public void ImportSettings(string category, XmlTextReader reader)
		{
			// Same gate as export; shortcuts go through LoadShortcuts, which saves at once.
			IShellFeatures features = InitParameters.Features;
			if (!features.SettingsManagment)
				return;
			if (category == "Shortcuts")
			{
				if (features.Shortcuts)
					LoadShortcuts(reader);
			}
			else
			{
				// Toolbar and window-layout imports run between BeginLayout and EndLayout, and
				// EndLayout runs even if loading throws.
				IStudioWindowService windowService = ServiceManager.Windows as IStudioWindowService;
				windowService.BeginLayout();
				try
				{
					if (category == "ToolbarCustomization")
						StudioLayoutManager.LoadToolBarsFromXml(reader);
					else if(category == "WindowLayouts")
					{
						StudioLayoutManager.LoadWindowLayoutsFromXml(reader);
						// If the loader stops before the end element, the rest of the current node
						// is skipped, so the reader moves past it.
						if (reader.NodeType != XmlNodeType.EndElement)
							reader.Skip();
						// A tabbed layout is applied again after loading.
						if (StudioLayoutManager.Layout == WindowsLayout.Tabbed)
							StudioLayoutManager.SetWindowLayout(StudioLayoutManager.Layout);
					}
				}
				finally
				{
					windowService.EndLayout();
				}
			}	
		}

		public void ResetSettings(string category)
		{
			IShellFeatures features = InitParameters.Features;
			if (!features.SettingsManagment)
				return;
			// The default toolbar layout is restored first, then bars customized by the user are
			// reset.
			if (category == "ToolbarCustomization")
			{
				ResetToolbarsLayout();
				ResetToolbarsCustomization();
			}
			else if (category == "WindowLayouts")
			{
				ResetWindowsLayout();
			}
			else if (category == "Shortcuts")
			{
				if (features.Shortcuts)
					((ShortcutManager)ServiceManager.Shortcuts).ResetSettings(category);
			}
		}

		public override IOptionPage CreateOptionPage(string id)
		{
			IShellFeatures features = InitParameters.Features;
			// The keyboard page needs both the options window and shortcuts, otherwise null. The
			// SMTP id is compared case-sensitively and the other ids ignoring case; unknown ids go
			// to the base.
			if (String.Compare(id, "EnvKeyboard", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				if (features.OptionsWindow && features.Shortcuts)
					return new Devart.Shell.OptionPages.EnvShortcutOptions();
				else
					return null;
			}
			else if (InitParameters.Features.SmtpOptions && id == "EnvSmtp")
				return new Devart.Shell.OptionPages.MailOptionsControl();
			else if (id.Equals("EnvDocumentCategories", StringComparison.InvariantCultureIgnoreCase))
				return new Devart.Shell.OptionPages.DocumentCategoriesOptionsPage();
			else if (id.Equals("EnvRestoreDocument", StringComparison.InvariantCultureIgnoreCase))
				return new Devart.Shell.RestoreDocumentsOptionsPage();
			else if (id.Equals("TextGeneral", StringComparison.InvariantCultureIgnoreCase))
				return new Devart.Shell.UI.TextEditor.TextEditorGeneralOptions();
			else if (id.Equals("TextFontColors", StringComparison.InvariantCultureIgnoreCase))
				return new TextEditorOptions.FontColorsOptionPage();
			else 
				return base.CreateOptionPage(id);
		}
		
		public override IOptionGroup CreateOptionGroup(string id)
		{
			// Ids are compared ignoring case; unknown ids go to the base.
			if (String.Compare(id, "Shell", StringComparison.InvariantCultureIgnoreCase) == 0)
				return new StudioShellOptionGroup();
			else if (String.Compare(id, "Smtp", StringComparison.InvariantCultureIgnoreCase) == 0)
				return new MailOptionGroup();
			else if (String.Compare(id, "RestoreDocuments", StringComparison.InvariantCultureIgnoreCase) == 0)
				return new RestoreDocumentsOptionGroup();
			else if (String.Compare(id, "Text", StringComparison.InvariantCultureIgnoreCase) == 0)
				return new TextOptionGroup();
			else
				return base.CreateOptionGroup(id);
		}

		#endregion

		#region Event handlers

		private void Application_Idle(object sender, EventArgs e)
		{
			//try to avoid Idle event invocation for several times 
			if (firstIdleTick && mainForm != null && !MainForm.IsDisposed && MainForm.Visible)
			{
				try
				{
					// Cleared before any work, because message boxes and waits pump messages and
					// can raise Idle again.
					firstIdleTick = false;

					// /time shows the seconds since process start rounded to three places, e.g.
					// 2.3456 is shown as 2.346.
					if(CommandLine.HasOption("time"))
					{
						DateTime beginTime = System.Diagnostics.Process.GetCurrentProcess().StartTime;
						double time = (DateTime.Now - beginTime).TotalSeconds;
						MessageBox.Show(MainForm, "Startup time till first idle tick is " + Math.Round(time, 3) + " seconds", 
							"Profiling", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}

					// While set, closing the main form is refused.
					firstIdleWorking = true;
					try
					{
						// The wait indicator covers only the document cache load and is stopped
						// even if loading throws.
						ServiceManager.Wait.Start();
						try
						{
							DocumentsCacheManager.Instance.Load();
						}
						finally
						{
							ServiceManager.Wait.Stop();
						}
						OnFirstIdle();
					}
					finally
					{
						firstIdleWorking = false;
					}
					// The startup update check runs after the first-idle work.
					UpdateHelper.CheckUpdatesStartup(ProductInfo);
				}
				catch (Exception ex)
				{
					// Errors are reported, not rethrown; the work is not retried because the flag
					// is already cleared.
					ServiceManager.HandleException(this, ex);
				}
			}
		}

		private void Documents_DocumentReloaded(IDocument document)
		{
			// Refreshes the caption after a document reload while the main form exists.
			if (mainForm != null)
				MainForm.UpdateCaption();
		}
		
		/// <summary>
		/// Occurs when the form is loading.
		/// </summary>
		protected virtual void MainForm_Load(object sender, EventArgs e)
		{
			// Each service is null-checked, since gated services may not exist.
			if (ServiceManager.Documents != null)
				ServiceManager.Documents.DocumentReloaded += Documents_DocumentReloaded;

			if (ServiceManager.StatusBar != null)
				ServiceManager.StatusBar.SetText(GlossaryRes.Ready);

			// Writes a startup line with the current time to the General pane.
			if (ServiceManager.Output != null)
				ServiceManager.Output.OutputString(
					"General",
					string.Format(CultureInfo.CurrentCulture, 
					ShellSR.ApplicationStarted, DateTime.Now),
					false
				);

			// Activates the window that was active after the layout load.
			if (ServiceManager.Windows != null && ServiceManager.Windows.ActiveWindow != null)
				ServiceManager.Windows.ActiveWindow.Activate();
		}
		
		private void form_DragOver(object sender, DragEventArgs e)
		{
			// Shared by DragEnter and DragOver; DragDropUtils decides the drag effect.
			DragDropUtils.CheckFileDrag(e);
		}

		private void form_DragDrop(object sender, DragEventArgs e)
		{
			DragDropUtils.DragDropFile(e);
		}

		/// <summary>
		/// WindowProcedure. Handles WM_COPYDATA and WM_ACTIVATEAPP messages.
		/// </summary>
		/// <param name="m">window message</param>
		/// <returns></returns>
		private bool mainForm_WindowProcedure(ref Message m)
		{
			if (m.Msg == WM_COPYDATA)
			{
				//Check if we received a WM_COPYDATA message
				if (Process.GetCurrentProcess().Id == (int)m.WParam)
				{
					NativeMethods.COPYDATASTRUCT structData = new NativeMethods.COPYDATASTRUCT();
					try
					{
						//Marshal the lParam into a structure we can work with
						structData = (NativeMethods.COPYDATASTRUCT) 
							Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.COPYDATASTRUCT));
						//Make sure we got the appropriate length
						if (structData.cbData >  0)
						{
							//Copy the data into an array
							byte[] data = new byte[structData.cbData];
							// Copies the sender's bytes out before parsing; an empty payload falls
							// through and returns false.
							Marshal.Copy(structData.lpData, data, 0, structData.cbData);

							MemoryStream localBuffer = new MemoryStream(data);

							BinaryReader reader = new BinaryReader(localBuffer);
							// Reads the count and names in the order the sender wrote them.
							int count = reader.ReadInt32();
							IList<string> Arguments = new List<string>();
							for (int i = 0; i < count; i++)
								Arguments.Add(reader.ReadString());
							// Set before the form is restored and files are opened, so a
							// MessageException while opening still replies 1 to the sender.
							m.Result = new IntPtr(1);

							// A minimized form is restored and then brought to the foreground
							// before files open.
							if (MainForm.WindowState == FormWindowState.Minimized)
								UnsafeNativeMethods.ShowWindow(MainForm.Handle, SW_RESTORE);
							UnsafeNativeMethods.SetForegroundWindow(MainForm.Handle);
							foreach (string fileToOpen in Arguments)
								OpenFile(fileToOpen, null);
							return true;
						}
					}
					catch (MessageException ex)
					{
						// A MessageException is shown to the user and the message counts as
						// handled; other errors are traced and false returned.
						Tracer.WriteException(ex);
						IMessageService messages = ServiceManager.Messages;
						if (messages != null)
							messages.ShowError(MainForm, ex);
						return true;
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
						return false;
					}	
				}
			}
			else if (m.Msg == WM_ACTIVATEAPP)
			{
				// wParam is non-zero when the application is activated, so file-change events are
				// raised only while it is active. IsServiceLoaded keeps the message from creating
				// the service.
				if (ServiceManager.IsServiceLoaded(typeof(IFileChangeService)))
					ServiceManager.FileChange.EnableRaisingEvents = m.WParam.ToInt32() != 0;
			}
			else
			{
				// Every other message goes to the OnWindowProcedure hook.
				return OnWindowProcedure(ref m);
			}
			// WM_ACTIVATEAPP and unmatched WM_COPYDATA return false.
			return false;
		}		
		
		private void mainForm_Closing(object sender, CancelEventArgs e)
		{
			// A close already cancelled elsewhere stays cancelled.
			if (e.Cancel)
				return;
			// Closing is refused during first-idle work or when OnIdeClosing asks to cancel.
			e.Cancel = firstIdleWorking || OnIdeClosing();
		}

		private void mainForm_Closed(object sender, EventArgs e)
		{
			// The idle handler is removed first, then the layout is saved and the tool windows
			// disposed.
			Application.Idle -= Application_Idle;
			OnBeforeIdeClosed();
		}

		#endregion

		// Toolbars and Menus

		protected void SetupCommandBars()
		{
			// Builds the menus under CRMainMenu from the UI flags. The main menus get values 510
			// to 590 in the order File, Edit, View, Tools, Window, Help.
			ICommandService commandService = (ICommandService)ServiceManager.Commands;
			ICommandBarService commandBars = (ICommandBarService)ServiceManager.CommandBars;
			ShellInitParameters parameters = (ShellInitParameters)InitParameters;

			// Undo and redo drop-down lists are added regardless of the UI flags.
			commandBars.AddCommandBar(CommandBarType.DropDownList, "PopupUndoList", null, null, 0, false, "UndoListPopup", "Standard", Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.DropDownList, "PopupRedoList", null, null, 0, false, "RedoListPopup", "Standard", Guid.Empty);

			// Main Menu
			commandBars.AddCommandBar(CommandBarType.MenuBar, "CRMainMenu", ShellSR.MainMenuBar_DisplayName, null, 0,
				true, null, null, Guid.Empty);

			//File
			if (parameters.UI.MenuFile)
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRFileMenu", ShellSR.FileBar_DisplayName, "CRMainMenu",
					510, true, null, null, Guid.Empty);

			//Edit
			if (parameters.UI.MenuEdit)
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CREditMenu", ShellSR.EditBar_DisplayName, "CRMainMenu",
					520, !parameters.UI.HideMenuEdit, null, null, Guid.Empty);

			//View
			if (parameters.UI.MenuView)
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRViewMenu", ShellSR.ViewBar_DisplayName, "CRMainMenu",
					530, !parameters.UI.HideMenuView, null, null, Guid.Empty);

			//Tools
			if (parameters.UI.MenuTools)
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRToolsMenu", ShellSR.ToolsBar_DisplayName, "CRMainMenu",
					570, !parameters.UI.HideMenuTools, null, null, Guid.Empty);

			//Window
			if (parameters.UI.MenuWindow)
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRWindowMenu", ShellSR.WindowBar_DisplayName, "CRMainMenu",
					580, !parameters.UI.HideMenuWindows, null, null, Guid.Empty);

			// Like File, Help is always visible when present. Edit, View, Tools and Window pass
			// their Hide flag inverted as visibility.
			if (parameters.UI.MenuHelp)
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRHelpMenu", ShellSR.MenuHelp_DisplayName, "CRMainMenu",
					590, true, null, null, Guid.Empty);

			// File submenus: the New submenu only with MenuFileNew, and the recent-files submenu,
			// tied to the RecentFilesMenu command.
			if (parameters.UI.MenuFile)
			{
				if (parameters.UI.MenuFileNew)
					commandBars.AddCommandBar(CommandBarType.MenuBar, "CRFileNew", ShellSR.NewBar_DisplayName, "CRFileMenu",
						510, true, null, null, Guid.Empty);
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRRecentFilesMenu", ShellSR.FileRecentFilesBar_DisplayName, "CRFileMenu",
					2510, true, "RecentFilesMenu", "Standard", Guid.Empty);
			}

			// The find/replace submenu needs both the Edit menu and the feature.
			if (parameters.UI.MenuEdit && parameters.Features.FindReplace)
			{
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRFindReplaceMenu", ShellSR.EditFindReplaceBar_DisplayName,
					"CREditMenu", 2510, true, null, null, Guid.Empty);
			}

			if (parameters.UI.MenuView && parameters.UI.MenuViewOtherWindows)
			{
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRViewOtherWindowsMenu", ShellSR.ViewOtherWindowsBar_DisplayName,
					"CRViewMenu", 2510, true, null, null, Guid.Empty);
			}

			if (parameters.UI.MenuView && parameters.UI.MenuViewToolbars)
			{
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRViewToolbarsMenu", ShellSR.ViewToolbarsBar_DisplayName,
					"CRViewMenu", 3010, true, null, null, Guid.Empty);
			}

			// A hidden popup for recent files, filled with the same RecentFile commands as the
			// File submenu.
			if (parameters.UI.MenuRecentFiles)
				commandBars.AddCommandBar(CommandBarType.PopupMenu, "PopupRecentFiles", null, null, 0, false, null, null, Guid.Empty);

			// NewFile is placed into CRFileNew, which is only created when MenuFile is set as
			// well.
			if (parameters.UI.MenuFileNew)
				commandBars.AddBarControl(CommandBarControlType.Item, "NewFile", "Standard", "CRFileNew", 2510, null);

			//File
			if (parameters.UI.MenuFile)
			{

				// Open appears only when opening is enabled; Close, the save items and Exit always
				// appear with the File menu.
				if (parameters.UI.Opening)
					commandBars.AddBarControl(CommandBarControlType.Item, "Open", "Standard", "CRFileMenu", 520, null);

				commandBars.AddBarControl(CommandBarControlType.Item, "Close", "Standard", "CRFileMenu", 530, null);

				commandBars.AddBarControl(CommandBarControlType.Item, "Save", "Standard", "CRFileMenu", 1510, null);
				commandBars.AddBarControl(CommandBarControlType.Item, "SaveAs", "Standard", "CRFileMenu", 1520, null);
				commandBars.AddBarControl(CommandBarControlType.Item, "SaveAll", "Standard", "CRFileMenu", 1530, null);

				//Printing
				if (parameters.UI.Printing)
				{
					// The page setup, print setup and print items appear only with printing.
					commandBars.AddBarControl(CommandBarControlType.Item, "PageSetup", "Standard", "CRFileMenu", 2010, null);
					commandBars.AddBarControl(CommandBarControlType.Item, "PrintSetup", "Standard", "CRFileMenu", 2015, null);
					commandBars.AddBarControl(CommandBarControlType.Item, "Print", "Standard", "CRFileMenu", 2020, null);
				}

				commandBars.AddBarControl(CommandBarControlType.Item, "Exit", "Standard", "CRFileMenu", 3010, null);
			}

			//Edit
			if (parameters.UI.MenuEdit)
			{
				commandBars.AddBarControl(CommandBarControlType.Item, "Undo", "Standard", "CREditMenu", 1010, null);
				commandBars.AddBarControl(CommandBarControlType.Item, "Redo", "Standard", "CREditMenu", 1020, null);

				commandBars.AddBarControl(CommandBarControlType.Item, "Cut", "Standard", "CREditMenu", 1510, null);
				commandBars.AddBarControl(CommandBarControlType.Item, "Copy", "Standard", "CREditMenu", 1520, null);
				commandBars.AddBarControl(CommandBarControlType.Item, "Paste", "Standard", "CREditMenu", 1530, null);
				commandBars.AddBarControl(CommandBarControlType.Item, "Delete", "Standard", "CREditMenu", 1540, null);

				commandBars.AddBarControl(CommandBarControlType.Item, "SelectAll", "Standard", "CREditMenu", 2010, null);
			}

			//View
			if (parameters.UI.MenuView)
			{
				// Output and Properties items appear only in the main IDE type; Error List depends
				// only on its feature.
				if (parameters.Features.OutputWindow && IdeType == IdeType.Main)
					commandBars.AddBarControl(CommandBarControlType.Item, "ShowOutput", "Standard", "CRViewMenu", 2010, null);

				if (parameters.Features.ErrorList)
					commandBars.AddBarControl(CommandBarControlType.Item, "ShowErrorList", "Standard", "CRViewMenu", 2020, null);

				if (parameters.Features.PropertyBrowser && IdeType == IdeType.Main)
					commandBars.AddBarControl(CommandBarControlType.Item, "ShowProperties", "Standard", "CRViewMenu", 2030, null);
			}

			if (parameters.Features.FindReplace)
			{
				// The four find/replace items go into CRFindReplaceMenu.
				if (parameters.UI.MenuEdit)
				{
					commandBars.AddBarControl(CommandBarControlType.Item, "Find", "Standard", "CRFindReplaceMenu", 510, null);
					commandBars.AddBarControl(CommandBarControlType.Item, "Replace", "Standard", "CRFindReplaceMenu", 520, null);
					commandBars.AddBarControl(CommandBarControlType.Item, "FindInFiles", "Standard", "CRFindReplaceMenu", 530, null);
					commandBars.AddBarControl(CommandBarControlType.Item, "ReplaceInFiles", "Standard", "CRFindReplaceMenu", 540, null);
				}
				if (parameters.UI.MenuView)
				{
					// ShowFindResults is placed in the View menu's Other Windows submenu.
					commandBars.AddBarControl(CommandBarControlType.Item, "ShowFindResults", "Standard", "CRViewOtherWindowsMenu", 530, null);
				}
			}

			// CustomizeUI can appear both here under View > Toolbars and under Tools.
			if (parameters.UI.MenuView && parameters.UI.MenuViewToolbars && parameters.UI.ToolbarsCustomization)
				commandBars.AddBarControl(CommandBarControlType.Item, "CustomizeUI", "Standard", "CRViewToolbarsMenu", 100, null);

			//Tools
			if (parameters.UI.MenuTools)
			{
				// Skin items are named after VisualStyle values. The ChangeSkin handlers parse the
				// command name back into the enum, so the names must match exactly.
				commandBars.AddCommandBar(CommandBarType.MenuBar, "CRSkinsMenu", ShellSR.SkinMenu_DisplayName, "CRToolsMenu", 2510, true, "SkinMenu", "Standard", Guid.Empty);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.Blue.ToString(), "Standard", "CRSkinsMenu", 510, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.DarkAqua.ToString(), "Standard", "CRSkinsMenu", 511, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.Lilac.ToString(), "Standard", "CRSkinsMenu", 512, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.Orange.ToString(), "Standard", "CRSkinsMenu", 513, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.DarkRed.ToString(), "Standard", "CRSkinsMenu", 610, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.LightRed.ToString(), "Standard", "CRSkinsMenu", 611, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.DarkBlue.ToString(), "Standard", "CRSkinsMenu", 710, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.LightBlue.ToString(), "Standard", "CRSkinsMenu", 711, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.VeryLightBlue.ToString(), "Standard", "CRSkinsMenu", 712, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.Black.ToString(), "Standard", "CRSkinsMenu", 810, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.SilverWhite.ToString(), "Standard", "CRSkinsMenu", 811, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.LightGray.ToString(), "Standard", "CRSkinsMenu", 812, null);
				commandBars.AddBarControl(CommandBarControlType.Item, VisualStyle.DarkGray.ToString(), "Standard", "CRSkinsMenu", 910, null);
				// The settings wizard needs settings management.
				if (parameters.Features.SettingsManagment)
					commandBars.AddBarControl(CommandBarControlType.Item, "SettingsWizard", "Standard", "CRToolsMenu", 2510, null);
				if (parameters.UI.ToolbarsCustomization)
					commandBars.AddBarControl(CommandBarControlType.Item, "CustomizeUI", "Standard", "CRToolsMenu", 2520, null);
				commandBars.AddBarControl(CommandBarControlType.Item, "ResetToolbars", "Standard", "CRToolsMenu", 2530, null);
			}
			// Options needs both the Tools menu and the options window feature.
			if (parameters.UI.MenuTools && parameters.Features.OptionsWindow)
				commandBars.AddBarControl(CommandBarControlType.Item, "Options", "Standard", "CRToolsMenu", 2540, null);

			// About appears with the Help menu.
			if (parameters.UI.MenuHelp)
				commandBars.AddBarControl(CommandBarControlType.Item, "About", "Standard", "CRHelpMenu", 4030, null);
			
			if (parameters.UI.MenuRecentFiles)
			{
				// RecentFiles
				for (int i = 0; i < 30; i++)
				{
					// Thirty slots, RecentFile0 to RecentFile29, are created as file commands and
					// placed both in the File submenu (positions 0 to 29) and in the popup (100 to
					// 129).
					commandService.AddCommand("RecentFile" + i, "Standard", "", "", "", -1, CommandBehaviour.FileCommand);
					commandBars.AddBarControl(CommandBarControlType.Item, "RecentFile" + i, "Standard", "CRRecentFilesMenu", i, null);
					commandBars.AddBarControl(CommandBarControlType.Item, "RecentFile" + i, "Standard", "PopupRecentFiles", i + 100 , null);
				}
				commandService.AddCommand("RecentFilesMenu", "Standard", "", "", "", -1, CommandBehaviour.Default);
			}
		}

		protected void RegisterStudioCommandHandlers()
		{
			// Toolbars
			ICommandBar cmdBar = ServiceManager.CommandBars["CRViewToolbarsMenu"];
			// Toggle commands are created only when the View Toolbars submenu exists.
			if (cmdBar != null)
			{
				// Toolbars are ordered by display name; two toolbars with the same display name
				// make Add throw.
				SortedList<string, ICommandBar> toolbars = new SortedList<string, ICommandBar>();
                
				foreach (ICommandBar toolbar in ServiceManager.CommandBars)
				{
					if (toolbar.Type == CommandBarType.ToolBar)
						toolbars.Add(toolbar.DisplayName, toolbar);
				}

				ICommandService commandService = ServiceManager.Commands;
				for (int i = 0; i < toolbars.Count; i++)
				{
					ICommandBar commandBar = toolbars.Values[i];
					// Each command is named ToggleToolbar plus the bar's name and placed at its
					// sorted index, e.g. bars shown as "Debug" and "Standard" get positions 0 and
					// 1.
					ICommand toggleCommand = commandService.AddCommand("ToggleToolbar" + commandBar.Name,
						"Standard", "", commandBar.DisplayName, "", -1, CommandBehaviour.Default);
                    cmdBar.AddControl(toggleCommand, CommandBarControlType.Item, i);
					// Lets the toggle handlers find the bar from the command.
					commandToolbars.Add(toggleCommand, commandBar);
					RegisterCommandHandlers(toggleCommand.Name, toggleCommand.Group, new CommandHandler(ToggleToolbar_Invoke), new CommandHandler(ToggleToolbar_Update));
				}
			}

			// Handlers are registered by command name and group; a null update handler means none.
			RegisterCommandHandlers("Exit", "Standard", new CommandHandler(Exit_Invoke), null);
			RegisterCommandHandlers("CustomizeUI", "Standard", new CommandHandler(CustomizeUI_Invoke), null);
			RegisterCommandHandlers("ResetToolbars", "Standard", new CommandHandler(ResetToolbars_Invoke), null);
			RegisterCommandHandlers("ResetWindowsLayout", "Standard", new CommandHandler(ResetWindowsLayout_Invoke), null);
			RegisterCommandHandlers("Feedback", "Standard", new CommandHandler(Feedback_Invoke), new CommandHandler(Feedback_Update));
			RegisterCommandHandlers("SuggestFeature", "Standard", new CommandHandler(SuggestFeature_Invoke), new CommandHandler(SuggestFeature_Update));
			RegisterCommandHandlers("About", "Standard", new CommandHandler(About_Invoke), new CommandHandler(About_Update));
			RegisterCommandHandlers("CopyFullPath", "Standard", new CommandHandler(CopyFullPath_Invoke), new CommandHandler(CopyFullPath_Update));
			RegisterCommandHandlers("OpenContaningFolder", "Standard", new CommandHandler(OpenContaningFolder_Invoke), new CommandHandler(OpenContaningFolder_Update));
			RegisterCommandHandlers("CheckUpdates", "Standard", new CommandHandler(CheckUpdates_Invoke), new CommandHandler(CheckUpdates_Update));

			// The skins submenu has only an update handler.
			RegisterCommandHandlers("SkinMenu", "Standard", null, new CommandHandler(SkinMenu_Update));
			// Every skin shares one pair of handlers; the style is taken from the command name.
			RegisterCommandHandlers(VisualStyle.Blue.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.DarkAqua.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.Lilac.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.LightRed.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.LightBlue.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.LightGray.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.VeryLightBlue.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.Orange.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.DarkRed.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.DarkBlue.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.Black.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.SilverWhite.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
			RegisterCommandHandlers(VisualStyle.DarkGray.ToString(), "Standard", new CommandHandler(ChangeSkin_Invoke), new CommandHandler(ChangeSkin_Update));
		}

		private void CustomizeUI_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			((BarManager)MainForm.BarManager).Customize();
		}

		private void ResetToolbars_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Resets only after the user confirms.
			if (ServiceManager.Messages.AskQuestion(null, ShellSR.AppOptionsForm_ResetToolbars))
				ResetToolbarsLayout();
		}

		private void ResetWindowsLayout_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Resets only after the user confirms.
			if (ServiceManager.Messages.AskQuestion(null, ShellSR.AppOptionsForm_ResetWindows))
				ResetWindowsLayout();
		}

		private void Exit_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Posting WM_CLOSE sends the close through the form's Closing and Closed handlers
			// later. Nothing happens when the form is gone or has no handle.
			if (mainForm != null &&!MainForm.IsDisposed && MainForm.IsHandleCreated)
			{
                UnsafeNativeMethods.PostMessage(MainForm.Handle, WM_CLOSE, 0, 0);
			}
		}

		private void ToggleToolbar_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// A command missing from the map reports Failure.
			ICommandBar toolbar = commandToolbars[command] as ICommandBar;
			if (toolbar == null)
			{
				status = CommandStatus.Failure;
				return;
			}
			// The check mark follows the toolbar's current visibility.
			command.Checked = toolbar.Visible;
		}

		private void ToggleToolbar_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ICommandBar toolbar = commandToolbars[command] as ICommandBar;
			if (toolbar == null)
			{
				status = CommandStatus.Failure;
				return;
			}
			// Flips visibility, then lets StudioToolBar update the bar for the new state.
			toolbar.Visible = !toolbar.Visible;
            StudioToolBar.UpdateVisibility(toolbar);
		}

		/// <summary>
		/// Updates 'Feedback' command.
		/// </summary>
		protected virtual void Feedback_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// Shown and enabled only when the forum URL is not empty.
			command.Enabled = command.Visible = !string.IsNullOrEmpty(ProductInfo.GetString(ProductInfoString.ApplicationWebForumUrl));
		}

		/// <summary>
		/// Invokes 'Feedback' command.
		/// </summary>
		protected virtual void Feedback_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Opens the forum URL through MiscUtils with "command" as the last argument.
			MiscUtils.OpenLinkNewWindow(ProductInfo, ProductInfo.GetString(ProductInfoString.ApplicationWebForumUrl), "command");
		}

		/// <summary>
		/// Updates 'SuggestFeature' command.
		/// </summary>
		protected virtual void SuggestFeature_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// Shown and enabled only when the feedback URL is not empty.
			command.Enabled = command.Visible = !string.IsNullOrEmpty(ProductInfo.GetString(ProductInfoString.FeedbackUrl));
		}

		/// <summary>
		/// Invokes 'SuggestFeature' command.
		/// </summary>
		protected virtual void SuggestFeature_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Opens the feedback URL the same way as Feedback_Invoke.
			MiscUtils.OpenLinkNewWindow(ProductInfo, ProductInfo.GetString(ProductInfoString.FeedbackUrl), "command");
		}

		/// <summary>
		/// Updates 'About' command.
		/// </summary>
		protected virtual void About_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// About is always shown and enabled.
			command.Enabled = command.Visible = true;
		}

		/// <summary>
		/// Invokes 'About' command.
		/// </summary>
		protected virtual void About_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// A handler supplied in the features replaces the built-in About form.
			if (ServiceManager.GetService<IShell>().InitParameters.Features.AppAboutFormHandler != null)
			{
				ServiceManager.GetService<IShell>().InitParameters.Features.AppAboutFormHandler(ProductInfo);
				return;
			}			
			// Otherwise the About form is built from the product info.
			var initPars = AboutFormInitParameters.FromProductInfo(ProductInfo);
			AboutForm.Show(ref initPars);
		}

		/// <summary>
		/// Updates 'CheckUpdates' command.
		/// </summary>
		protected virtual void CheckUpdates_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// This base handler always disables CheckUpdates; derived shells can override it.
			command.Enabled = false;
		}

		/// <summary>
		/// Invokes 'CheckUpdates' command.
		/// </summary>
		protected virtual void CheckUpdates_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Runs the update check with false as its second argument.
			UpdateHelper.CheckUpdates(ProductInfo, false);
		}

		/// <summary>
		/// Updates 'CopyFullPath' command.
		/// </summary>
		void CopyFullPath_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// Shown only for an active document that implements IPersistFileFormat and whose
			// moniker is a file. Enabled only if it is also not new and not virtual. With no
			// active document both are false and the document is never dereferenced.
			IDocument document = ServiceManager.Documents.ActiveDocument;
			command.Visible = document is IPersistFileFormat && ServiceManager.Documents.IsFileDocument(document.Moniker);
			command.Enabled = command.Visible && !document.IsNew && !document.Virtual;
		}
		
		/// <summary>
		/// Invokes 'CopyFullPath' command.
		/// </summary>
		void CopyFullPath_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Copies the file name when the active document implements IPersistFileFormat.
			IPersistFileFormat persistFileFormat = ServiceManager.Documents.ActiveDocument as IPersistFileFormat;
			if (persistFileFormat != null)
				MiscUtils.SetDataToClipboard(persistFileFormat.FileName);
		}

		/// <summary>
		/// Updates 'OpenContaningFolder' command.
		/// </summary>
		void OpenContaningFolder_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// Same visibility and enabled rules as CopyFullPath_Update.
			IDocument document = ServiceManager.Documents.ActiveDocument;
			command.Visible = document is IPersistFileFormat && ServiceManager.Documents.IsFileDocument(document.Moniker);
			command.Enabled = command.Visible && !document.IsNew && !document.Virtual;
		}

		/// <summary>
		/// Invokes 'OpenContaningFolder' command.
		/// </summary>
		void OpenContaningFolder_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IPersistFileFormat persistFileFormat = ServiceManager.Documents.ActiveDocument as IPersistFileFormat;
			// Explorer's /select switch opens the folder with the file highlighted; the path is
			// quoted so spaces survive.
			if (persistFileFormat != null)
				System.Diagnostics.Process.Start("explorer", "/select,\"" + persistFileFormat.FileName + "\"");
		}

		static void SkinMenu_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// The skins submenu is always shown and enabled.
			command.Visible = command.Enabled = true;
		}

        static void ChangeSkin_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // Enum.Parse throws when the command name is not a VisualStyle name.
            VisualStyle style = (VisualStyle)Enum.Parse(typeof(VisualStyle), command.Name);
            command.Enabled = true;
            // Checked only for the style currently in use.
            command.Checked = style == ServiceManager.VisualStyle.Style;
        }

        static void ChangeSkin_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // The style is written inside an edit session on the Shell group. The session is
            // finished with true even if parsing throws.
            IOptionGroup g = ServiceManager.Options.StartEditGroup("Shell");
            try
            {
                VisualStyle style = (VisualStyle)Enum.Parse(typeof(VisualStyle), command.Name);
                g.SetValue("VisualStyle", style);
            }
            finally
            {
                ServiceManager.Options.FinishEditGroup("Shell", true);
            }
        }
    }
}
