/*
 * Builds the plain-text sections of an error report: general product and licence details,
 * exception chains, window and document layout, the current project, loaded assemblies, hardware
 * and OS facts, and process details. AddErrorReportText picks one or more static generators by
 * content type and runs each through GenerateInfoSafe. GenerateInfoSafe renders into a scratch
 * builder and copies the text out only on success, so a failing section adds its own exception
 * details instead of half-written output. The generators share no state beyond the caller's
 * StringBuilder; the shell passed to the constructor is handed to the base class and used here
 * only for general info. They read shell services through ServiceManager, the local-machine
 * registry, Win32 device-context and memory calls, and the current process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.ErrorReport.Properties;
using Devart.Shell.IoCService.Model;
using Devart.Shell.Studio;
using DE.U4iA.Misc;
using DE.U4iA.Win;
using Microsoft.Win32;

namespace Devart.Shell.ErrorReport {
    /// <summary>
    /// Report writer for the shell; the base class supplies the shell field and the
    /// DelimiterTop/DelimiterBottom strings that frame every section header here.
    /// </summary>
    internal sealed class ShellErrorHandler : ErrorHandlerBase {
        public ShellErrorHandler(IShell shell)
            : base(shell) {
        }

        /// <summary>
        /// XORs each input byte with the assembly's public key, cycling the key by index modulo its
        /// length, then reads the result with the system default ANSI code page; the output has the
        /// same byte count as the input.
        /// </summary>
        private static string DecodeString(byte[] bytes) {
            Assembly appAsm = typeof(ShellErrorHandler).Assembly;

            byte[] publicKey = appAsm.GetName().GetPublicKey();
            byte[] decoded = new byte[bytes.Length];
            for (int i = 0; i < decoded.Length; i++)
                decoded[i] = (byte)(bytes[i] ^ publicKey[i % publicKey.Length]);
            return System.Text.Encoding.Default.GetString(decoded);
        }

        /// <summary>
        /// Runs one section generator against a fresh builder so that output from a generator which
        /// throws part-way never reaches the report. A null action appends nothing.
        /// </summary>
        private void GenerateInfoSafe(StringBuilder builder, Action<StringBuilder> action) {
            StringBuilder tmp = new StringBuilder();
            try {
                if (action != null) {
                    action(tmp);
                    builder.Append(tmp.ToString());
                }
            }
            catch (Exception e) {
                // On failure a separate header is written, then the exception is formatted at
                // depth 1; that depth suppresses the "Exception Information" header and the
                // "Place" line, so the exceptionPlace argument of 1 is never printed.
                builder.AppendFormat("{0}{1}Error Report Exception Information{2}", Environment.NewLine, DelimiterTop,
                                     DelimiterBottom);
                GenerateExceptionInfo(builder, null, e, 1, 1);
            }
        }

        /// <summary>
        /// Maps a content type to its generators; any type not listed here appends nothing. Each
        /// generator is wrapped separately, so one failing section does not stop the others.
        /// </summary>
        public override void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender,
                                                Exception exception, IProductInfo productInfo, int exceptionPlace) {
            if (contentType == (ErrorReportInfoType.GeneralInfo))
                GenerateInfoSafe(text,
                                 builder => GenerateGeneralInfo(builder, productInfo, shell));
            else if (contentType == ErrorReportInfoType.ExceptionInfo)
                GenerateInfoSafe(text, builder => GenerateExceptionInfo(builder, sender, exception, 0, exceptionPlace));
            else if (contentType == ErrorReportInfoType.WorkspaceState) {
                // Workspace state is two sections guarded one by one: if the window dump throws,
                // the project section is still written.
                GenerateInfoSafe(text, builder => GenerateWindowsInfo(builder));
                GenerateInfoSafe(text, builder => GenerateProjectsInfo(builder));
            }
            else if (contentType == ErrorReportInfoType.LoadedAssemblies)
                GenerateInfoSafe(text, builder => GenerateLoadedAssembliesInfo(builder));
            else if (contentType == ErrorReportInfoType.SystemInfo)
                GenerateInfoSafe(text, builder => GenerateSystemInfo(builder));
            else if (contentType == ErrorReportInfoType.MiscInfo)
                GenerateInfoSafe(text, builder => GenerateMiscInfo(builder));
        }

        /// <summary>
        /// Formats one exception and, recursively, its inner exceptions into a local builder, then
        /// copies that text line by line with tabSize tabs in front. Inner calls pass tabSize 1 and
        /// write into the outer call's builder, which re-indents them again, so depth n ends up
        /// with n tabs. For example, an inner exception nested two levels deep is indented by two
        /// tabs. A null exception writes nothing.
        /// </summary>
        internal static void GenerateExceptionInfo(StringBuilder text, object sender, Exception exception, int depth, int exceptionPlace, int tabSize = 0) {
            if (exception == null)
                return;

            StringBuilder tmp = new StringBuilder();

            // The header and the Place line appear only for the top-level exception, never for
            // nested ones.
            if (depth == 0)
                tmp.AppendFormat("{0}{1}Exception Information{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);
            tmp.Append(Environment.NewLine);
            tmp.Append("Message: ").AppendLine(exception.Message);
            tmp.Append("Source: ").AppendLine(exception.Source);
            tmp.Append("TargetSite: ").Append(exception.TargetSite).AppendLine();
            tmp.Append("HelpLink: ").AppendLine(exception.HelpLink);
            tmp.Append("Type: ").AppendLine(exception.GetType().ToString());
            if (depth == 0) {
                tmp.Append("Place: ");
                tmp.AppendLine(exceptionPlace.ToString());
            }
            string s = exception.StackTrace;
            if (!string.IsNullOrEmpty(s)) {
                // Stack frames are rewritten before output, e.g. "DevExpress.XtraGrid.GridControl"
                // becomes "Controls.Grid.GridControl". A null or empty trace skips the rewrite and
                // still prints the "Stack:" line.
                s = s.Replace("DevExpress", "Controls");
                s = s.Replace("Xtra", "");
            }
            tmp.AppendLine("Stack:");
            tmp.AppendLine(s);

            if (exception.InnerException != null) {
                tmp.AppendLine("Start of InnerException");
                // For an AggregateException every entry in InnerExceptions is reported, not only
                // the first one that InnerException exposes; the whole group sits between one
                // Start/End pair.
                var ae = exception as AggregateException;
                if (ae != null) {
                    foreach (var ie in ae.InnerExceptions) {
                        GenerateExceptionInfo(tmp, sender, ie, depth + 1, exceptionPlace, 1);
                    }
                }
                else
                    GenerateExceptionInfo(tmp, sender, exception.InnerException, depth + 1, exceptionPlace, 1);
                tmp.AppendLine("End of InnerException");
            }

            // ReadLine splits on any newline form, so embedded line breaks in messages or traces
            // are indented too.
            using (StringReader reader = new StringReader(tmp.ToString())) {
                string offset = new String('\t', tabSize);
                string s2;
                while ((s2 = reader.ReadLine()) != null)
                    text.Append(offset).AppendLine(s2);
            }
        }

        /// <summary>
        /// The header uses DelimiterTop without its leading whitespace. Product, licence and
        /// assembly lines are written only when both productInfo and shell are non-null; the
        /// Framework line is always written and ends without a newline.
        /// </summary>
        internal static void GenerateGeneralInfo(StringBuilder text, IProductInfo productInfo, IShell shell) {
            text.AppendFormat("{0}General{1}{2}", DelimiterTop.TrimStart(), DelimiterBottom, Environment.NewLine);
            if (productInfo != null && shell != null) {
                Assembly assembly = productInfo.GetType().Assembly;
                string appName = shell.ApplicationName;
                string bitness = shell.IsX86 ? " 32-bit" : String.Empty;
                string productName = productInfo.GetString(ProductInfoString.ProductName);
                if (!string.IsNullOrEmpty(appName))
                    text.Append("Application: ").Append(appName).AppendLine(bitness);
                if (!string.IsNullOrEmpty(productName))
                    text.Append("Product: ").AppendLine(productName);

                string productEdition = productInfo.GetString(ProductInfoString.ProductEdition);
                if (!string.IsNullOrEmpty(productEdition))
                    text.Append("Product Edition: ").AppendLine(productEdition);

                // Keeps the text before the first '(' of the locale's English name, e.g. "English
                // (United States)" gives "English " with a trailing space; a name without '(' is
                // kept whole.
                text.Append("Product Locale: ").AppendLine(shell.LocaleInfo.EnglishName.Split('(')[0]);

                // Trial and hardware-ID lines appear only when the product info also implements
                // ILicenseInfo. The default text "Activated" is used when evaluation is disabled.
                ILicenseInfo linfo = productInfo as ILicenseInfo;
                string trialInfo = ShellSR.Activated;
                if (linfo != null) {
                    if (linfo.EvaluationEnabled) {
                        if (linfo.EvaluationExpired)
                            trialInfo = ShellSR.TrialExpired;
                        else {
                            // The format string for the days-left text is loaded as a string
                            // resource from ControlsRes, and the evaluation day count is inserted
                            // with the current culture.
                            StringResourceAttribute an = new StringResourceAttribute(typeof(ControlsRes), Encoding.UTF8.GetString(Convert.FromBase64String(@"V19FVkFMVUFUSU9OX0RBWVNfTEVGVA==")));
                            string p = an.GetValue();
                            trialInfo = string.Format(CultureInfo.CurrentCulture, p,
                                                      linfo.EvaluationDaysLeft);
                        }
                    }
                    text.Append("Trial Info: ").AppendLine(trialInfo);
                    text.Append("HardwareID: ").AppendLine(linfo.HardwareId);
                }

                // Describes the assembly that defines the product info's runtime type: its full
                // name, its location on the next line, and whether it was loaded from the global
                // assembly cache.
                text.Append("Assembly: ");
                text.Append(assembly.FullName);
                text.Append(Environment.NewLine);
                text.Append(assembly.Location);
                text.AppendLine();
                text.Append("Global cache: ");
                text.AppendLine(assembly.GlobalAssemblyCache.ToString());
            }
            text.Append("Framework: ");
            text.Append(GetVersionFromRegistry());
        }

        /// <summary>
        /// Reads the "Release" value of the .NET 4 Full setup key. When the key or the value is
        /// absent, it falls back to the running CLR version from Environment.Version.
        /// </summary>
        private static string GetVersionFromRegistry() {
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\")) {
                if (ndpKey != null && ndpKey.GetValue("Release") != null) {
                    return CheckFor45DotVersion((int)ndpKey.GetValue("Release"));
                }
                else {
                    return Environment.Version.ToString();
                }
            }
        }

        /// <summary>
        /// Maps exact Release values to version labels; for example 378675 and 378758 both give
        /// "4.5.1". Any value not listed, lower or higher, is reported as "4.6.2 or later".
        /// </summary>
        private static String CheckFor45DotVersion(int release) {
            switch (release) {
                case 378389:
                    return "4.5";
                case 378675:
                case 378758:
                    return "4.5.1";
                case 379893:
                    return "4.5.2";
                case 393295:
                case 393297:
                    return "4.6";
                case 394254:
                case 394271:
                    return "4.6.1";
                case 394747:
                case 394748:
                    return "4.6.2";
                default:
                    return "4.6.2 or later";
            }
        }

        /// <summary>
        /// Writes the active document and window, every document in the document service, and the
        /// tool-window list. Reads of captions, views and about-info are wrapped one by one, so a
        /// window that throws is shown with a placeholder and the dump goes on.
        /// </summary>
        private static void GenerateWindowsInfo(StringBuilder text) {
            IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
            if (windowService == null) {
                text.AppendLine("Window service is not loaded");
                return;
            }
            IWindow activeDocument = windowService.ActiveDocumentWindow;
            IWindow activeWindow = windowService.ActiveWindow;
            text.AppendFormat("{1}Window Layout{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
            if (activeDocument == null)
                text.AppendLine("No active document window");
            else {
                text.AppendFormat("Active document window: '{0}'", activeDocument.Caption);
                // A tabbed tool window can be the active document window; in that case a marker is
                // written in place of a view name.
                if (activeDocument is IDocumentWindow) {
                    if (((IDocumentWindow)activeDocument).ActiveView != null)
                        text.AppendFormat(" ({0})", ((IDocumentWindow)activeDocument).ActiveView.Name);
                }
                else if (activeDocument is IToolWindow)
                    text.Append(" (tabbed toolwindow)");
                text.Append(Environment.NewLine);
            }
            if (activeWindow == null)
                text.AppendLine("No active document window");
            else {
                string windowCaption;
                try {
                    windowCaption = activeWindow.Caption;
                }
                catch {
                    windowCaption = "Unknown window";
                }
                text.AppendFormat("Active window: '{1}'{0}", Environment.NewLine, windowCaption);
            }
            IDocumentService documentService = ServiceManager.TryGetService<IDocumentService>();
            // The document list is written only when the service exists and holds at least one
            // document; otherwise a single "No documents" line is written.
            if (documentService != null && documentService.Count > 0) {
                try {
                    if (documentService.ActiveDocument != null) {
                        text.AppendFormat("Active document '{0}'{1}", documentService.ActiveDocument.Name, Environment.NewLine);
                    }
                    else {
                        text.AppendLine("No active document");
                    }
                }
                catch {
                    text.AppendLine("Error getting active document");
                }
                text.AppendLine(Environment.NewLine + "Documents:");
                for (int i = 0; i < documentService.Count; i++) {
                    IDocument document = documentService[i];
                    if (document == null) {
                        text.AppendLine("NULL");
                    }
                    else {
                        text.AppendFormat("Name: '{0}', ", document.Name);
                        if (document.Window != null) {
                            string info;
                            try {
                                info = string.Format("Caption: '{0}', Visible: {1}, ", document.Window.Caption, document.Window.Visible);
                                if (document.Window.ActiveView != null) {
                                    info += string.Format("Active view: '{0}', ", document.Window.ActiveView.Name);
                                }
                            }
                            catch {
                                info = "Unknown Window";
                            }
                            text.Append(info);
                        }
                        text.AppendFormat("Initial view: '{0}'", document.InitialView);
                        text.AppendLine();
                        IAboutInfo aboutInfo = document as IAboutInfo;
                        if (aboutInfo != null)
                            try {
                                text.AppendLine(aboutInfo.GetAboutInfo());
                            }
                            catch {
                                text.AppendLine("Cannot get document info");
                            }
                    }
                    // A blank line separates document entries but does not follow the last one.
                    if (i < documentService.Count - 1)
                        text.AppendLine();
                }
            }
            else
                text.AppendLine("No documents");

            text.AppendFormat("{0}Toolwindows (visible or have been shown in current session):{0}", Environment.NewLine);
            // The type checks run in a fixed order: document window, then tool window, then
            // IWindowEx, then unknown. A window implementing several of these interfaces is
            // reported only by the first match.
            foreach (IWindow window in windowService) {
                if (window == null) {
                    text.AppendLine("NULL");
                    continue;
                }
                string winfo;
                try {
                    winfo = string.Format("Caption: '{0}', Visible: '{1}', ", window.Caption, window.Visible);
                }
                catch {
                    text.AppendLine("Unknown window");
                    continue;
                }
                IDocumentWindow documentWindow = window as IDocumentWindow;
                if (documentWindow != null) {
                    // Document windows are written here only when their Document is null; all
                    // others are skipped in this list.
                    if (documentWindow.Document == null) {
                        text.Append("Type: DocumentWindow, " + winfo);
                        text.AppendLine("Document is NULL");
                    }
                    continue;
                }
                IToolWindow toolWindow = window as IToolWindow;
                if (toolWindow != null) {
                    // Tool windows are listed only if they are visible or their control has been
                    // created. The state is picked by precedence: floating, then auto-hidden, then
                    // tabbed, else docked.
                    if (toolWindow.Visible || toolWindow.IsControlCreated) {
                        text.Append(winfo);
                        text.AppendFormat("DefaultVisibility: '{0}', ", toolWindow.Visibility);
                        text.AppendFormat("IsControlCreated: '{0}', ", toolWindow.IsControlCreated);
                        if (toolWindow.IsFloating)
                            text.AppendLine("State: Floating");
                        else if (toolWindow.AutoHides)
                            text.AppendLine("State: AutoHidden");
                        else if (toolWindow.Tabbed)
                            text.AppendLine("State: Tabbed");
                        else
                            text.AppendLine("State: Docked");
                    }
                    continue;
                }
                IWindowEx windowEx = window as IWindowEx;
                if (windowEx != null) {
                    text.AppendFormat("Type: {0}, ", windowEx.WindowType);
                    text.Append(winfo);
                    text.AppendFormat("Kind: {0}, State: {1}, Id: {2} {3}", windowEx.Kind, windowEx.WindowState, windowEx.Id, Environment.NewLine);
                    continue;
                }
                text.AppendLine("Type: Unknown, " + winfo);
            }
        }

        /// <summary>
        /// Writes nothing at all when no project service is registered; otherwise it writes a
        /// header and either the current project's name or "No projects".
        /// </summary>
        private static void GenerateProjectsInfo(StringBuilder text) {
            IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
            if (projectService != null) {
                IProject currentProject = projectService.CurrentProject;
                text.AppendFormat("{1}Projects{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
                if (currentProject == null) {
                    text.AppendFormat("No projects{0}", Environment.NewLine);
                    return;
                }
                text.AppendFormat("Current project: '{0}'{1}", currentProject.Name, Environment.NewLine);
            }
        }

        internal static void GenerateLoadedAssembliesInfo(StringBuilder text) {
            text.AppendFormat("{1}Loaded Assemblies{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies) {
                AssemblyName assemblyName = assembly.GetName();
                text.AppendFormat("{0} {1} {2} {3}", assemblyName.FullName, assemblyName.Version, assemblyName.CodeBase?.Replace("file:///", string.Empty),
                                  Environment.NewLine);
            }
        }

        /// <summary>
        /// Divides the physical vertical resolution by the logical one reported for the desktop
        /// device context.
        /// </summary>
        private float getScalingFactor() {
            IntPtr desktop = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).GetHdc();
            int LogicalScreenHeight = UnsafeNativeMethods.GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
            int PhysicalScreenHeight = UnsafeNativeMethods.GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);

            float ScreenScalingFactor = (float)PhysicalScreenHeight / (float)LogicalScreenHeight;

            return ScreenScalingFactor; // 1.25 = 125%
        }
        /// <summary>
        /// Sections are written in a fixed order: hardware, process memory, displays, OS name and
        /// version, then UAC details.
        /// </summary>
        internal static void GenerateSystemInfo(StringBuilder text) {
            text.AppendFormat("{1}System Information{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);

            GenerateHardwareInfo(text);

            try {
                using (System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess())
                    text.AppendFormat("Process private memory size: {0}Mb{1}", proc.PrivateMemorySize64 >> 20,
                                      Environment.NewLine);
            }
            catch (Exception) {
                text.AppendLine("Cannot get process memory information");
            }


            try {
                // The display counter is passed by reference, so the main window's screen is
                // always Display1 and the other screens follow in AllScreens order. Screens are
                // matched by device name, so the main one is not listed twice.
                int asd = 1;
                var mainScreen = Screen.FromHandle(ServiceManager.MainWindow.Handle);
                AppendScreenInformation(text, mainScreen, ref asd);
                foreach (Screen screen in Screen.AllScreens) {
                    if (screen.DeviceName == mainScreen.DeviceName)
                        continue;
                    AppendScreenInformation(text, screen, ref asd);
                }
            }
            catch {
                text.AppendLine("Cannot get screen resolution information");
            }

            text.Append(Environment.NewLine);

            RegistryKey versionKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
            if (versionKey != null) {
                text.Append("Operating System Name: " + versionKey.GetValue("ProductName") + Environment.NewLine);
                versionKey.Close();
            }

            text.Append("Operating System Version: " + Environment.OSVersion + Environment.NewLine);

            GenerateUACInfo(text);
        }

        /// <summary>
        /// Reads the horizontal logical DPI from a device context created for the display's device
        /// name, then converts it to a percentage of 96; for example 120 gives 125% and 96 gives
        /// 100%.
        /// </summary>
        private static void AppendScreenInformation(StringBuilder text, Screen screen, ref int iterator) {
            text.AppendFormat("Display{0}: {1}x{2}", iterator, screen.Bounds.Width, screen.Bounds.Height);
            IntPtr desktop = UnsafeNativeMethods.CreateDC(null, screen.DeviceName, null, IntPtr.Zero);
            int realDpiX = UnsafeNativeMethods.GetDeviceCaps(desktop, WinUtils.LOGPIXELSX);
            UnsafeNativeMethods.ReleaseDC(IntPtr.Zero, desktop);
            text.AppendFormat(", {0}% DPI", (realDpiX / 96.0d * 100.0d)).AppendLine();
            iterator++;
        }

        /// <summary>
        /// Only on Vista or later. Each query below turns its own exception into message text, so
        /// one failing call does not abort the other lines.
        /// </summary>
        private static void GenerateUACInfo(StringBuilder text) {
            if (UACUtils.IsVistaOrLater) {
                text.AppendLine("UAC status: " + UACUtils.GetUACStatus());
                text.AppendLine("UAC level: " + UACUtils.GetUACLevel());

                text.AppendLine("Is user in admin group: " + IsInAdminGroup());
                text.AppendLine("Is run as admin: " + IsRunAsAdmin());
                text.AppendLine("Is process elevated: " + IsProcessElevated());
                text.AppendLine("Elevation type: " + GetElevationType());
                text.AppendLine("Integrity level: " + GetIntegrityLevel());
            }
        }

        /// <summary>
        /// Returns the Boolean as text, or the exception message when the query throws.
        /// </summary>
        private static string IsInAdminGroup() {
            string result;
            try {
                result = UACUtils.IsUserInAdminGroup().ToString();
            }
            catch (Exception e) {
                result = e.Message;
            }

            return result;
        }

        private static string IsRunAsAdmin() {
            string result;
            try {
                result = UACUtils.IsRunAsAdmin().ToString();
            }
            catch (Exception e) {
                result = e.Message;
            }

            return result;
        }

        private static string IsProcessElevated() {
            string result;
            try {
                result = UACUtils.IsProcessElevated().ToString();
            }
            catch (Exception e) {
                result = e.Message;
            }

            return result;
        }

        private static string GetIntegrityLevel() {
            try {
                return UACUtils.GetProcessIntegrityLevelString();
            }
            catch (Exception e) {
                return e.Message;
            }
        }

        private static string GetElevationType() {
            try {
                return UACUtils.GetElevationTypeString();
            }
            catch (Exception e) {
                return e.Message;
            }
        }

        /// <summary>
        /// The WOW64 check runs only in a 32-bit process (pointer size 4) on Windows 5.1 or later;
        /// for example version 6.1 passes and 5.0 does not. The result is passed to
        /// WinUtils.GetInfo and printed when true.
        /// </summary>
        private static void GenerateHardwareInfo(StringBuilder text) {
            bool wow64 = false;

            if (IntPtr.Size == 4) {
                Version osver = Environment.OSVersion.Version;
                if ((osver.Major > 5) || ((osver.Major == 5) && (osver.Minor >= 1)))
                    UnsafeNativeMethods.IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, ref wow64);
            }

            NativeMethods.SYSTEMINFO sysInfo = new NativeMethods.SYSTEMINFO();
            WinUtils.GetInfo(ref sysInfo, wow64);

            if (wow64)
                text.AppendLine("Wow64 detected.");

            string[] architectures = new string[] { "intel", "mips", "alpha", "ppc", "shx", "arm", "ia64", "alpha64", "msil", "amd64", "ia32_on_win64" };
            text.Append("Processor architecture: ");
            // Values that index the array are named, e.g. 9 gives "amd64" and 0 gives "intel".
            // 0xFFFF prints "unknown", and any other value is printed as its number.
            if (sysInfo.wProcessorArchitecture >= 0 && sysInfo.wProcessorArchitecture < architectures.Length)
                text.Append(architectures[sysInfo.wProcessorArchitecture]);
            else if (sysInfo.wProcessorArchitecture == 0xFFFF)
                text.Append("unknown");
            else
                text.Append(sysInfo.wProcessorArchitecture);

            // The first {1} ends the architecture line before the processor count is written.
            text.AppendFormat("{1}Processor quantity: {0}{1}", sysInfo.dwNumberOfProcessors, Environment.NewLine);

            RegistryKey cpuKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor");
            if (cpuKey != null) {
                // Opens the CPU subkeys "0", "1", "2" and so on, and stops at the first missing
                // number, so a gap ends the list.
                for (int i = 0; ; i++) {
                    RegistryKey sub = cpuKey.OpenSubKey(i.ToString());
                    if (sub == null)
                        break;
                    text.AppendFormat("{0}  {1}{2}", sub.GetValue("ProcessorNameString"), sub.GetValue("Identifier"), Environment.NewLine);
                    sub.Close();
                }
                cpuKey.Close();
            }

            text.Append(Environment.NewLine);

            ulong availPhysRam, availPageFile, availVirtualMem;
            WinUtils.GetAvailableMemory(out availPhysRam, out availPageFile, out availVirtualMem);
            // Each memory figure is converted from bytes to mebibytes by shifting right by 20,
            // e.g. 8589934592 gives 8192.
            text.AppendFormat("Total physical memory: {0}Mb", availPhysRam >> 20);
            text.Append(Environment.NewLine);
            text.AppendFormat("Total available paginal memory: {0}Mb", availPageFile >> 20);
            text.Append(Environment.NewLine);
            text.AppendFormat("Process available virtual memory: {0}Mb", availVirtualMem >> 20);
            text.Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes the count of instances of the current process, the original UI culture, the
        /// process start time and the report time. The times use invariant-culture formatting.
        /// </summary>
        internal static void GenerateMiscInfo(StringBuilder text) {
            int count = 0;
            var processes = MiscUtils.GetCurrentProcessInstances();
            if (processes != null)
                count = processes.Count;
            text.Append(Environment.NewLine);
            // A null process list and an empty one are both reported as "Unknown".
            if (count != 0) {
                text.Append("Instances: " + count);
            }
            else {
                text.Append("Instances: Unknown");
            }

            text.Append(Environment.NewLine);
            text.Append("Culture: " + ServiceManager.OriginalCulture.EnglishName);
            text.Append(Environment.NewLine);
            text.Append("Process started at ");

            try {
                System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                text.Append(currentProcess.StartTime.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
            }
            catch (InvalidOperationException) {
                text.Append("[forbidden]");
            }

            text.Append(Environment.NewLine);
            text.Append("Report created at ");
            text.Append(DateTime.Now.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
        }
    }
}
