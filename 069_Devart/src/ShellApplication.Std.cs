/*
 * Drives startup and the command line. The constructor parses the process command line and picks
 * console or desktop mode. Run then expands argfiles, loads module command names from the
 * registry, validates switches and decides whether to continue. It then dispatches to the desktop
 * shell, the console worker or the embedded module provider and sets the process exit code. Bare
 * file arguments may be forwarded over WM_COPYDATA to an instance that is already running, and
 * help text is assembled from module descriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Devart.Common;
using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    public static void Launch(ProductShellParameters initParams)
    {
        // Every exception, including the OperationAbortedException a failing constructor raises,
        // is swallowed here; the using block disposes the application after Run once construction
        // succeeded.
        try
        {
            using (ShellApplication app = new ShellApplication(initParams))
                app.Run();
        }
        catch
        {
        }
    }

    public ShellApplication(ProductShellParameters initParams)
        : base(initParams)
    {
        this.commandBarMap = new System.Collections.Hashtable();
        this.firstIdle = true;
        moduleGuids = new Dictionary<string, Guid>(StringComparer.InvariantCultureIgnoreCase);
        try
        {
            // nosplash, splash and time go to the parser as its skipped list; the code reads them
            // later through IsSwitchSpecified or the nosplash expression.
            skippedArguments = new List<string>();
            skippedArguments.Add("nosplash");
            skippedArguments.Add("splash");
            skippedArguments.Add("time");
            this.commandLine = CreateCommandLine();
            // Environment variables in the raw process command line are expanded before parsing;
            // with ProcessCommandLine off, nothing is parsed here.
            if (initParams.ProcessCommandLine)
                this.commandLine.Parse(Environment.ExpandEnvironmentVariables(Environment.CommandLine));
            // Must follow parsing because it looks for /console, and precede OnInitialize, which
            // sets the caption only in desktop mode.
            GetAndSetConsoleApplication();
            OnInitialize();
        }
        catch (Exception ex)
        {
            // ShowError always throws OperationAbortedException, so a failing constructor
            // propagates it to Launch.
            ShowError(ex);
        }
    }

    public override void Run()
    {
        try
        {
            // The exit code starts at 1 so that any early return or caught exception leaves a
            // failure code; only the success branches below overwrite it.
            Environment.ExitCode = 1;
            if (GuiMode == GUIMode.Console)
            {
                if (((ProductShellParameters)this.InitParameters).IsConsoleApplicationWrapper)
                {
                    // uint.MaxValue is ATTACH_PARENT_PROCESS, so the launching process's console
                    // is reused. If that fails, a new console is allocated, and if both fail the
                    // process exits with code 200.
                    if (!UnsafeNativeMethods.AttachConsole(uint.MaxValue)
                        && !UnsafeNativeMethods.AllocConsole())
                        Environment.Exit(200);
                    // Starts the logo on a fresh line when the prompt left the cursor mid-line.
                    if (Console.CursorLeft > 0)
                        Console.WriteLine();
                }
                ShowInExternalApp(GetLogo());
            }
            // Argfile expansion re-parses the command line, so it comes before registry loading
            // and validation, which read the expanded expressions.
            ProcessCustomParams(commandLine);

            ReadApplicationRoles();
            // Needs moduleGuids filled first, because a registered module name bypasses switch
            // validation.
            AnalizeCommandLine();
            if (CanContinueWithParams())
            {
                if (GuiMode == GUIMode.Desktop)
                {
                    InitGuiMode();
                    Environment.ExitCode = 0;
                }
                else if (GuiMode == GUIMode.Console)
                {
                    int result = StartConsoleWork();
                    Environment.ExitCode = result;
                }
                else
                {
                    // Neither desktop nor console: the embedded path sets up licensing and runs
                    // the module provider.
                    InitLicenseInfo();
                    int result = StartEmbedded();
                    Environment.ExitCode = result;
                }
            }
        }
        catch (CommandLineException ex)
        {
            // Usage errors print help with the message as the invalid-switch text, and the exit
            // code stays 1.
            ShowInExternalApp(GetCommandLineInvalidStr(null, null, ex.Message));
        }
        catch (OperationAbortedException)
        {
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
        finally
        {
            // Console output is closed in console mode whether Run succeeded or failed.
            if (GuiMode == GUIMode.Console)
                Console.Out.Close();
        }
    }

    private void ReadApplicationRoles()
    {
        // Each subkey under CommandLineArguments is a command name whose default value holds the
        // GUID of the module that GetCommandLineProvider loads for it. Names match
        // case-insensitively, and a missing key leaves the map empty.
        string xmlKeyPath = RegistryKeyPath + "CommandLineArguments";
        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(xmlKeyPath);
        if (key == null)
            return;
        using (key)
        {
            string[] skeys = key.GetSubKeyNames();
            foreach (string skey in skeys)
            {
                using (Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(skey))
                    moduleGuids[skey] = new Guid((string)subKey.GetValue(""));
            }
        }
    }

    private int StartEmbedded()
    {
        // No provider, or one that does not support the current GUI mode, counts as success with
        // exit code 0.
        ICommandLineProvider cmdLineProvider = GetCommandLineProvider();
        if (cmdLineProvider != null && cmdLineProvider.IsGUIModeSupported(GuiMode))
        {
            // The provider is always run with GUIMode.Console here, whatever GuiMode is; a false
            // result maps to exit code 1.
            if (!cmdLineProvider.DoWork(GUIMode.Console, (ICommandLine)commandLine))
                return 1;
            return 0;
        }
        return 0;
    }

    private ICommandLineProvider GetCommandLineProvider()
    {
        ICommandLineProvider cmdLineProvider = null;
        // An empty command name yields null, and a name not in moduleGuids is an invalid switch;
        // otherwise the module is loaded by GUID and asked for the provider of that name.
        if (!String.IsNullOrEmpty(commandName))
        {
            if (!this.moduleGuids.ContainsKey(commandName))
                throw new CommandLineException(String.Format(ShellSR.CmdLineInvalidSwitch, this.commandName));
            ICommandLineSupport cmdLineSupport = ServiceManager.Modules.LoadModule(this.moduleGuids[commandName]) as ICommandLineSupport;
            cmdLineProvider = cmdLineSupport.GetCommandLineProvider(commandName);
        }
        return cmdLineProvider;
    }

    private int StartConsoleWork()
    {
        // Licensing and the UI cache are set up before RunCommandLine, which by default is
        // StartEmbedded.
        InitLicenseInfo();
        LoadUICache();
        return RunCommandLine(commandLine);
    }

    private void InitGuiMode()
    {
        Application.EnableVisualStyles();
        ProductShellParameters initParams = (ProductShellParameters)this.InitParameters;
        // The splash shows only when both the init parameters (already cleared by /nosplash) and
        // the ShowSplash option allow it; /splash shows it and hides it at once.
        initParams.Startup.ShowSplash = initParams.Startup.ShowSplash && ((bool)ServiceManager.Options.GetValue("Shell", "ShowSplash"));

        if (initParams.Startup.ShowSplash)
        {
            SplashScreen.Show(initParams);
            if (commandLine.IsSwitchSpecified("splash"))
                SplashScreen.Hide();
        }
        ServiceManager.RegisterService(typeof(IMainForm).GUID, typeof(ApplicationBase).GUID);
        InitLicenseInfo();
        LoadUICache();
        MainForm studioForm = (MainForm)ServiceManager.GetService(typeof(IMainForm));
        mainForm = studioForm;
        studioForm.SetStartArguments(initParams.Arguments);
        SplashScreen.Refresh();
        RegisterServices2();
        // A pending update applied here ends startup before modules load or the message loop
        // starts.
        if (UpdateChecker.ApplyPendingUpdate(AppInfo))
            return;
        if (GuiMode == GUIMode.Desktop)
            ServiceManager.Modules.LoadStartupModules();
        studioForm.CreateControl();
        UnsafeNativeMethods.SetParent(studioForm.Handle, UnsafeNativeMethods.GetDesktopWindow());

        // The layout saved under this cache key is used when available; otherwise the default
        // window layout and toolbars are restored.
        if (!LayoutManager.Restore(ComputeCacheKey()))
        {
            RestoreWindowLayout();
            ResetToolbars();
        }
        SplashScreen.Refresh();
        // Commands are registered after layout restore, so RegisterCommands2 sees the toolbars
        // that exist by then.
        RegisterCommands();

        // Handlers are attached before Application.Run; Closed later detaches the idle handler.
        studioForm.Load += new EventHandler(OnStudioForm_Load);
        studioForm.AddMessageFilter(new MainFormHandler(MessageFilter));
        studioForm.Closing += new CancelEventHandler(OnStudioForm_Closing);
        studioForm.Closed += new EventHandler(OnStudioForm_Closed);
        Application.Idle += new EventHandler(this.OnApplication_Idle);
        SplashScreen.Close();
        Application.Run(studioForm);
        MessageLoop.Shutdown(false);
    }

    public override void OnInitialize()
    {
        if (GuiMode == GUIMode.Desktop)
            SetAppName(InitParameters.ApplicationName);
        base.OnInitialize();
    }

    private void SetAppName(string appName)
    {
        Application.SafeTopLevelCaptionFormat = appName;
    }

    public override void ReleaseResources()
    {
        // FreeConsole runs only in the /console wrapper case, where Run attached or allocated a
        // console.
        if (GuiMode == GUIMode.Console && ((ProductShellParameters)this.InitParameters).IsConsoleApplicationWrapper)
            UnsafeNativeMethods.FreeConsole();
        mainForm = null;
        ServiceManager.MainWindow = null;

        // IsServiceLoaded avoids creating the shortcut manager just to dispose it.
        if (ServiceManager.IsServiceLoaded(typeof(IShortcutManager)))
        {
            IDisposable d = ServiceManager.Shortcuts as IDisposable;
            if (d != null)
                d.Dispose();
        }
        base.Dispose();
    }

    protected IList<string> FilesToOpen
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        get { return filesToOpen; }
        set { filesToOpen = value; }
    }

    private MainForm studioForm
    {
        get { return (MainForm)mainForm; }
    }
    protected virtual CommandLineParser CreateCommandLine()
    {
        // Subclasses may replace the parser; the default is built with '/' and ':' and the
        // skipped-argument list.
        return new CommandLineParser('/', ':', this.skippedArguments);
    }
    protected virtual int RunCommandLine(CommandLineParser cmdLine)
    {
        return StartEmbedded();
    }
    protected virtual void RegisterServices2()
    {
        // The returned services are discarded; the calls exist only to create each service, in
        // this order.
        ServiceManager.GetService(typeof(IOptionService));
        ServiceManager.GetService(typeof(ICommandService));
        ServiceManager.GetService(typeof(ICommandBarService));
        ServiceManager.GetService(typeof(IWindowService));
        ServiceManager.GetService(typeof(IShortcutManager));
        ServiceManager.GetService(typeof(IDocumentService));
        ServiceManager.GetService(typeof(IProjectService));
    }
    protected override void RegisterCommands()
    {
        base.RegisterCommands();
        RegisterCommands2();
    }

    protected virtual void OpenStartupFiles()
    {
        // Null unless CmdLineProcContinue kept bare file arguments for this instance; called on
        // the first idle tick.
        if (filesToOpen != null)
        {
            foreach (string arg in filesToOpen)
            {
                OpenFile(arg, null);
            }
        }
    }

    protected override bool ConfirmClose()
    {
        // True means cancel. The project is closed only after the base check allows closing, and a
        // refused or failed close cancels shutdown.
        bool cancel = base.ConfirmClose();
        if (!cancel)
        {
            studioForm.Activate();
            cancel = !CloseProject(null, SaveOptions.None);
        }
        return cancel;
    }

    protected override void SaveWindowLayout()
    {
        base.SaveWindowLayout();
        if (mainForm == null)
            return;
        LayoutManager.Save(ComputeCacheKey(), GetActiveToolWindow());
    }

    protected virtual IToolWindow GetActiveToolWindow()
    {
        return ServiceManager.Windows.ActiveWindow as IToolWindow;
    }

    protected virtual void ValidateSwitch(string switchName, CommandLineParser cmdLine)
    {
        // Compared in lower case. Desktop-only switches and an empty one are rejected in console
        // mode, the empty one with an empty message. Argfile, console, help and ? pass in every
        // mode, and anything else is unknown.
        switch (switchName.ToLowerInvariant())
        {
            case "":
            case "splash":
            case "setup":
            case "reset":
            case "time":
            case "nosplash":
                if (GuiMode == GUIMode.Console)
                {
                    if (String.IsNullOrEmpty(switchName))
                        throw new CommandLineException(String.Empty);
                    throw new CommandLineException(String.Format(CultureInfo.CurrentCulture, ShellSR.CmdLineInvalidSwitchForConsole, switchName));
                }
                break;
            case "argfile":
            case "console":
            case "help":
            case "?":
                break;
            default:
                throw new CommandLineException(String.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, switchName));
        }
    }

    protected virtual void ProcessConsoleArgument(CommandLineArgument expression, CommandLineParser cmdLine)
    {
        switch (expression.FieldName)
        {
            case "":
                // A bare argument aborts startup once its files were handed to a running instance.
                if (CmdLineProcContinue())
                    throw new OperationAbortedException();
                break;
        }
    }

    private void AnalizeCommandLine()
    {
        // Drops console entries so they are not validated; GetAndSetConsoleApplication already
        // acted on the switch.
        for (int i = 0; i < commandLine.Expressions.Count; i++)
        {
            if (commandLine.Expressions[i].FieldName.ToLowerInvariant() == "console")
                commandLine.Expressions.RemoveAt(i);
        }
        // A registered module command skips all switch validation here; otherwise the leading name
        // and every remaining expression are validated.
        if (commandLine.FieldName != null && moduleGuids.ContainsKey(commandLine.FieldName))
            return;
        if (!String.IsNullOrEmpty(commandLine.FieldName))
            ValidateSwitch(commandLine.FieldName, commandLine);
        foreach (CommandLineArgument argument in commandLine.Expressions)
            ValidateSwitch(argument.FieldName, commandLine);
    }

    private bool CmdLineProcContinue()
    {
        // The expression with an empty name carries the bare arguments; without it, or with no
        // attributes, there is nothing to forward or open.
        ICommandLineOption expression = commandLine.GetExpression(String.Empty);
        if (expression == null || expression.Attributes.Count == 0)
            return false;

        IList<string> files = new List<string>(expression.Attributes.Count);
        foreach (ICommandLineOption arg in expression.Attributes)
            files.Add(arg.Value);

        try
        {
            // Check if another instance is already running and send it the file names to be opened
            if (!((ProductShellParameters)this.InitParameters).ContinueExecution)
            {
                // Forwarding is tried only when more than one process of this application is
                // found.
                IList<Process> processes = InstanceCounter.FindAppProcesses();
                if (processes != null && processes.Count > 1)
                {
                    Process current = Process.GetCurrentProcess();
                    MemoryStream ms = new MemoryStream();
                    BinaryWriter writer = new BinaryWriter(ms, Encoding.UTF8);
                    // Payload is an Int32 count, then each name as a length-prefixed UTF-8 string
                    // (null as empty), which MessageFilter reads back in the same order; for
                    // "a.sql" and "b.sql" that is 4 + 6 + 6 = 16 bytes.
                    writer.Write(files.Count);
                    foreach (string file in files)
                        writer.Write(file ?? String.Empty);
                    writer.Flush();
                    ms.Flush();

                    int size = (int)ms.Length;
                    if (size > 0)
                    {
                        byte[] arrBytes = new byte[size];
                        ms.Seek(0, SeekOrigin.Begin);
                        ms.Read(arrBytes, 0, size);

                        // The buffer is unmanaged so its pointer can go in COPYDATASTRUCT; finally
                        // frees it after the sends.
                        IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(size);
                        try
                        {
                            System.Runtime.InteropServices.Marshal.Copy(arrBytes, 0, ptr, size);

                            NativeMethods.COPYDATASTRUCT cpstruct = new NativeMethods.COPYDATASTRUCT();
                            cpstruct.cbData = size;
                            cpstruct.dwData = IntPtr.Zero;
                            cpstruct.lpData = ptr;

                            foreach (Process proc in processes)
                            {
                                // Skips this process and any process without a main window; wParam
                                // carries the target's own id, which MessageFilter compares with
                                // its process id.
                                if (proc.Id != current.Id && (int)proc.MainWindowHandle != 0)
                                {
                                    int returnValue = UnsafeNativeMethods.SendMessage(proc.MainWindowHandle,
                                        WM_COPYDATA, proc.Id, ref cpstruct);
                                    // A nonzero reply means the receiver took the files, so this
                                    // instance stops without keeping them.
                                    if (returnValue != 0)
                                        return true;
                                }
                            }
                        }
                        finally
                        {
                            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is only logged and falls back to opening the files in this instance.
            ErrorLogger.Log(ex);
        }
        // No other instance found or it has not answered, proceed normally
        filesToOpen = files;
        return false;
    }

    private string GetLogo()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat(CultureInfo.CurrentCulture, "{0} version {1}", AppInfo.GetString(ProductInfoString.ApplicationName),
            AppInfo.Version);
        sb.AppendLine();
        String info = AppInfo.GetString(ProductInfoString.Copyright);
        if (String.IsNullOrEmpty(info))
        {
            sb.AppendFormat(ServiceManager.Shell.LocaleInfo, StringsRes.DevartCopyrightFormat, "2004 - 2011");
            sb.AppendLine();
        }
        else
            sb.AppendLine(info);
        return sb.ToString();
    }

    /// <summary>
    /// Builds help text. An empty parsedSwitch gives general usage listing every module's arguments
    /// plus setup, reset and argfile; otherwise it shows the help of the provider for commandName.
    /// A null or empty options value adds usage headings, and invalidSwitch adds an error line
    /// first.
    /// </summary>
    private string GetCommandLineInvalidStr(String parsedSwitch, String options, String invalidSwitch)
    {
        StringBuilder sb = new StringBuilder();

        string options1 = String.Empty;

        bool parameterIsIncorrect = string.IsNullOrEmpty(options);

        if (!String.IsNullOrEmpty(invalidSwitch))
        {
            sb.AppendLine();
            sb.AppendFormat(ShellSR.CmdLineInvalid, invalidSwitch);
            sb.AppendLine();
        }

        if (parameterIsIncorrect)
        {
            sb.AppendLine();
            sb.AppendLine(ShellSR.CmdLineUsage);
        }

        string applicationName = Path.GetFileNameWithoutExtension(commandLine.ApplicationPath);
        IDictionary<string, string> opt = null;
        if (String.IsNullOrEmpty(parsedSwitch))
        {
            sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineAllParameters, applicationName);
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineMainDescription, applicationName);

            opt = new Dictionary<string, string>();
            // Getting all options from our plugins
            IList<Type> handlers = new List<Type>();
            // Each provider type contributes once even if several command names map to it; keys
            // get a leading slash, and Dictionary.Add needs every key distinct.
            foreach (KeyValuePair<string, Guid> item in this.moduleGuids)
            {
                ICommandLineSupport cmdLineSupport = ServiceManager.Modules.LoadModule(item.Value) as ICommandLineSupport;
                ICommandLineProvider cmdLineProvider = cmdLineSupport.GetCommandLineProvider(item.Key);
                if (cmdLineProvider != null && !handlers.Contains(cmdLineProvider.GetType()))
                {
                    handlers.Add(cmdLineProvider.GetType());
                    foreach (KeyValuePair<string, string> kvp in cmdLineProvider.GetArgumentsDescription())
                    {
                        opt.Add("/" + kvp.Key, kvp.Value);
                    }
                }
            }
            // Setup and reset arguments
            opt.Add("/setup", ShellSR.CmdLineArgumentSetup);
            opt.Add("/reset", ShellSR.CmdLineArgumentReset);
            opt.Add("/argfile", ShellSR.CmdLineDescArgfile);
        }
        else
        {
            // Find an ICommandLineProvider that has the switch given
            ICommandLineProvider cmdLineProvider = GetCommandLineProvider();
            if (cmdLineProvider != null)
            {
                // Provider option descriptions are copied into a SortedList so the table comes out
                // ordered by key.
                opt = new SortedList<string, string>(cmdLineProvider.GetOptionsDescription(parsedSwitch));
                options1 = cmdLineProvider.GetSamples(parsedSwitch, null);
            }
            string description;
            // A known option narrows the table to that option and its samples. Otherwise a heading
            // is written, and the entry with an empty key, if any, is written as a preamble and
            // removed.
            if (!parameterIsIncorrect && opt.TryGetValue(options, out description))
            {
                opt.Clear();
                options1 = cmdLineProvider.GetSamples(parsedSwitch, options);
                opt.Add(options, description);
            }
            else
            {
                sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineOptionParameters, applicationName, parsedSwitch);
                sb.AppendLine();
                sb.AppendLine();
                if (opt.TryGetValue(String.Empty, out options))
                {
                    sb.Append(options);
                    opt.Remove(String.Empty);
                }
            }
        }

        sb.AppendLine();

        if (parameterIsIncorrect)
        {
            sb.AppendLine();
            sb.AppendLine(ShellSR.CmdLineAvailableSwitches);
            sb.AppendLine();
        }

        // Desktop text is measured with a temporary control's Graphics at width 400 for the
        // message box; console gets a plain table, and other modes get no table.
        if (this.GuiMode == GUIMode.Desktop)
        {
            const int maxLength = 400;
            using (Control measureControl = new Control())
            using (Graphics graph = Graphics.FromHwnd(measureControl.Handle))
                sb.AppendLine(HelpFormatter.CreateTable(opt, options1, graph, CommandBarFontCache.DefaultFont, maxLength));
        }
        else if (this.GuiMode == GUIMode.Console)
            sb.AppendLine(HelpFormatter.CreateTable(opt, options1));

        sb.AppendLine();
        if (String.IsNullOrEmpty(parsedSwitch))
            sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineOptionUsage, applicationName);
        return sb.ToString();
    }

    private void ShowInExternalApp(string exc)
    {
        // Desktop shows an information box with a single Close button, console writes to stdout,
        // and any other mode shows nothing.
        if (GuiMode == GUIMode.Desktop)
            ServiceManager.Messages.ShowCustomMessage(null, exc, null, new string[] { GlossaryRes.CloseButton }, 0, 0, MessageBoxIcon.Information);
        else if (this.GuiMode == GUIMode.Console)
            Console.WriteLine(exc);
    }

    private void GetAndSetConsoleApplication()
    {
        Assembly entryAssembly = Assembly.GetEntryAssembly();
        Assembly shellAssembly = typeof(ShellApplication).Assembly;

        // An entry assembly with the same public key token as this assembly and a single
        // AssemblyTitle of ConsoleLauncher means a launcher owns the console, so console mode is
        // set without the wrapper flag.
        if (entryAssembly != null)
        {
            byte[] entryTok = entryAssembly.GetName().GetPublicKeyToken();
            byte[] shellTok = shellAssembly.GetName().GetPublicKeyToken();

            bool equal = false;
            if (entryTok != null && shellTok != null && entryTok.Length == shellTok.Length)
            {
                equal = true;
                // Byte-by-byte comparison; null tokens or different lengths count as unequal.
                for (int i = 0; i < entryTok.Length && equal != false; i++)
                {
                    if (entryTok[i] != shellTok[i])
                        equal = false;
                }
            }
            if (equal)
            {
                object[] attribs1 = entryAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
                if (attribs1 != null && attribs1.Length == 1
                    && ((AssemblyTitleAttribute)attribs1[0]).Title == "ConsoleLauncher")
                {
                    ((ProductShellParameters)this.InitParameters).IsConsoleApplicationWrapper = false;
                    SetGuiMode(GUIMode.Console);
                    return;
                }
            }
        }
        // Otherwise /console selects console mode with the wrapper flag, so Run attaches or
        // allocates a console and ReleaseResources frees it.
        if (commandLine.IsSwitchSpecified("console"))
        {
            ((ProductShellParameters)this.InitParameters).IsConsoleApplicationWrapper = true;
            SetGuiMode(GUIMode.Console);
        }
    }

    private static void ImportShortcuts(XmlTextReader treader)
    {
        ShortcutManager shortcuts = (ShortcutManager)ServiceManager.Shortcuts;
        shortcuts.ReadXml(treader);
        shortcuts.Save();
    }

    protected virtual bool RestoreWindowLayout()
    {
        ProductShellParameters initParams = (ProductShellParameters)this.InitParameters;
        // Resets the layout to the defaults from the init parameters; also used when no cached
        // layout exists.
        return LayoutManager.Reset(initParams.DefaultHost, initParams.Defaults);
    }
}
