/*
 * Builds the text of an error report one section at a time for the shell. AddErrorReportText is
 * the single entry point. It picks one Generate helper by the requested section type, and that
 * helper appends a delimited heading and its lines to the StringBuilder the caller passed in. Data
 * comes from the shell and product info, the service registry, the running process, the loaded
 * assemblies, the Windows registry and native Win32 calls. Exception details are written
 * recursively down the inner-exception chain. The native token handle and unmanaged buffer used to
 * read elevation are released before that method returns.
 */
using System;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Globalization;
using Devart.Common;
using Devart.Common.Compatibility;
using Microsoft.Win32;

namespace Devart.Shell.ErrorReport {
  internal sealed class ShellErrorHandler : ErrorHandlerBase {

    /// <summary>
    /// Access mask passed to OpenProcessToken; it asks for query rights only, which is what
    /// GetTokenInformation needs.
    /// </summary>
    private const uint TokenQuery = 8;

    /// <summary>
    /// Releases the process token handle opened in GenerateElevationInfo; the result is ignored
    /// there.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(IntPtr handle);

    /// <summary>
    /// The shell goes to the base class; GenerateGeneralInfo later reads it through the inherited
    /// shell member.
    /// </summary>
    public ShellErrorHandler(IShell shell) : base(shell) {
    }

    /// <summary>
    /// XORs each input byte with the assembly's public key, cycling through the key. Byte i uses
    /// key byte i % keyLength, so a 7-byte input with a 160-byte key uses key bytes 0 to 6. The
    /// bytes are then read with the system default code page, so the text depends on the key the
    /// assembly is signed with.
    /// </summary>
    static private string DecodeString(byte[] bytes) {

      byte[] k = typeof(Devart.Shell.ErrorReport.ShellErrorHandler).Assembly.GetName().GetPublicKey();
      byte[] b = new byte[bytes.Length];
      for (int i = 0; i < b.Length; i++) {
        b[i] = (byte)(bytes[i] ^ k[i % k.Length]);
      }
      return Encoding.Default.GetString(b);
    }

    /// <summary>
    /// Handles one report section per call; a content type not listed here appends nothing.
    /// IDEConfiguration writes the window layout first and the projects second.
    /// </summary>
    public override void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, Exception exception, IProductInfo productInfo) {
      switch (contentType) {
        case ErrorReportInfoType.General:
          GenerateGeneralInfo(text, productInfo, shell);
          break;
        case ErrorReportInfoType.ExceptionInformation:
          GenerateExceptionInfo(text, sender, exception, 0);
          break;
        case ErrorReportInfoType.IDEConfiguration:
          GenerateWindowsInfo(text);
          GenerateProjectsInfo(text);
          break;
        case ErrorReportInfoType.LoadedAssemblies:
          GenerateLoadedAssembliesInfo(text);
          break;
        case ErrorReportInfoType.SystemInformation:
          GenerateSystemInfo(text);
          break;
        case ErrorReportInfoType.Miscellaneous:
          GenerateMiscInfo(text);
          break;
      }
    }

    /// <summary>
    /// Empty application or product names are left out. The locale is cut at the first '(', so
    /// "English (United States)" becomes "English " with a trailing space.
    /// </summary>
    static void GenerateGeneralInfo(StringBuilder text, IProductInfo productInfo, IShell shell) {
      Assembly assembly = productInfo.GetType().Assembly;
      String app = shell.ApplicationName;
      String product = productInfo.GetString(ProductInfoString.ProductAndVersion);

      // Only this heading has the leading whitespace of DelimiterTop trimmed.
      text.AppendFormat("{0}General{1}{2}", ErrorHandlerBase.DelimiterTop.TrimStart(), ErrorHandlerBase.DelimiterBottom, Environment.NewLine);

      if (!String.IsNullOrEmpty(app))
        text.Append("Application: " + app + Environment.NewLine);

      if (!String.IsNullOrEmpty(product))
        text.Append("Product: " + product + Environment.NewLine);

      text.Append("Product Locale: " + shell.LocaleInfo.EnglishName.Split('(')[0] + Environment.NewLine);

      text.Append("Assembly: ");
      text.Append(assembly.FullName);
      text.Append(Environment.NewLine);
      text.Append(assembly.Location);

      // The decoded suffix is added only when the product info implements ILaysenseInfo with a
      // status other than NotSupported; it lands on the same line as the assembly location.
      ILaysenseInfo laysenseInfo = productInfo as ILaysenseInfo;
      if (laysenseInfo != null && laysenseInfo.LaysenseStatus != LaysenseStatus.NotSupported) {
        text.Append(DecodeString(new byte[] { 44, 4, 84, 114, 109, 225, 108 }));
      }

      text.Append(Environment.NewLine);
      text.Append("Global cache: ");
      text.Append(assembly.GlobalAssemblyCache.ToString());
      text.Append(Environment.NewLine);
      text.Append("Framework: ");
      text.Append(Environment.Version);
    }

    /// <summary>
    /// Depth 0 writes the section heading. Each call writes one exception and then recurses on
    /// InnerException with depth + 1, and the null check ends the chain. A chain of three
    /// exceptions gives three blocks under one heading.
    /// </summary>
    static void GenerateExceptionInfo(StringBuilder text, object sender, Exception exception, int depth) {
      if (exception == null)
        return;

      if (depth == 0) {
        text.AppendFormat("{0}{1}Exception Information{2}", Environment.NewLine, ErrorHandlerBase.DelimiterTop, ErrorHandlerBase.DelimiterBottom);
      }
      text.Append(Environment.NewLine);
      text.Append("Message: ");
      text.Append(exception.Message);
      text.Append(Environment.NewLine);
      text.Append("Source: ");
      text.Append(exception.Source);
      text.Append(Environment.NewLine);
      text.Append("TargetSite: ");
      text.Append(exception.TargetSite);
      text.Append(Environment.NewLine);
      text.Append("HelpLink: ");
      text.Append(exception.HelpLink);
      text.Append(Environment.NewLine);
      text.Append("Type: ");
      text.Append(exception.GetType().ToString());
      text.Append(Environment.NewLine);
      // Two substrings are rewritten before the trace is written, so a frame containing
      // "XtraEditors" shows "Editors". A null or empty trace leaves the Stack section empty.
      string trace = exception.StackTrace;
      if (!string.IsNullOrEmpty(trace)) {
        trace = trace.Replace("DevExpress", "Controls");
        trace = trace.Replace("Xtra", "");
      }
      text.Append("Stack:");
      text.Append(Environment.NewLine);
      text.Append(trace);
      text.Append(Environment.NewLine);
      GenerateExceptionInfo(text, sender, exception.InnerException, depth + 1);
    }

    /// <summary>
    /// Without a window service, only one line is written, and documents and tool windows are
    /// skipped.
    /// </summary>
    static void GenerateWindowsInfo(StringBuilder text) {
      IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
      if (windowService == null) {
        text.AppendLine("Window service is not loaded");
        return;
      }

      IWindow activeDocument = windowService.ActiveDocumentWindow;
      IWindow activeWindow = windowService.ActiveWindow;
      text.AppendFormat("{1}Window Layout{2}{0}", Environment.NewLine, ErrorHandlerBase.DelimiterTop, ErrorHandlerBase.DelimiterBottom);
      if (activeDocument == null)
        text.AppendFormat("No active document{0}", Environment.NewLine);
      else {
        // When the active window is the active document, only this combined line is written; the
        // check at the "Active window" step suppresses a second line.
        if (activeWindow == activeDocument)
          text.AppendFormat("Active document window: '{0}'", activeDocument.Caption);
        else
          text.AppendFormat("Active document: '{0}'", activeDocument.Caption);

        // Document windows add their active view name in parentheses. Tool windows that are the
        // active document are marked as tabbed.
        if (activeDocument is IDocumentWindow) {
          if (((IDocumentWindow)activeDocument).ActiveView != null)
            text.AppendFormat(" ({0})", ((IDocumentWindow)activeDocument).ActiveView.Name);
        }
        else if (activeDocument is IToolWindow) {
          text.Append(" (tabbed toolwindow)");
        }

        text.Append(Environment.NewLine);
      }

      if (activeWindow == null)
        text.AppendFormat("No active window{0}", Environment.NewLine);
      else if (activeWindow != activeDocument)
        text.AppendFormat("Active window: '{1}'{0}", Environment.NewLine, activeWindow.Caption);

      // Every document is listed by index, and null entries print NULL so gaps remain visible.
      IDocumentService service2 = ServiceManager.TryGetService<IDocumentService>();
      if (service2 != null && service2.Count > 0) {
        text.AppendLine(Environment.NewLine + "Documents:");
        for (int i = 0; i < service2.Count; i++) {
         IDocument document = service2[i];
         if (document == null) {
           text.AppendLine("NULL");
         }
         else {
           text.AppendFormat("Name: '{0}', ", document.Name);
           if (document.Window != null) {
             text.AppendFormat("Caption: '{0}', Visible: {1}, ", document.Window.Caption, document.Window.Visible);
             if (document.Window.ActiveView != null)
               text.AppendFormat("Active view: '{0}', ", document.Window.ActiveView.Name);
           }
           text.AppendFormat("Initial view: '{0}'", document.InitialView);
           text.AppendLine();
         }
        }
      }
      else
        text.AppendLine("No documents");

      text.AppendFormat("{0}Toolwindows (visible or have been shown in current session):{0}", Environment.NewLine);
      for (int i = 0; i < windowService.Count; i++) {
        IWindow window = windowService[i];
        if (window == null) {
          text.AppendLine("NULL");
          continue;
        }
        string windowInfo;
        // Reading Caption or Visible can throw; such a window is reported as "Unknown window" and
        // the loop continues.
        try {
          windowInfo = String.Format("Caption: '{0}', Visible: '{1}', ", window.Caption, window.Visible);
        }
        catch {
          text.AppendLine("Unknown window");
          continue;
        }
        // Document windows print here only when their Document is null; those that have a document
        // print nothing in this list.
        IDocumentWindow wnd = window as IDocumentWindow;
        if (wnd != null) {
          if (wnd.Document == null) {
            text.Append("Type: DocumentWindow, " + windowInfo);
            text.AppendLine("Document is NULL");
            continue;
          }
        }
        else {
          IToolWindow wnd2 = window as IToolWindow;
          if (wnd2 != null) {
            // Tool windows that are hidden and whose control was never created are skipped, which
            // matches the heading. The state checks run Floating, AutoHidden, Docked, then Tabbed,
            // and the first match wins.
            if (wnd2.Visible || wnd2.IsControlCreated) {
              text.Append(windowInfo);
              text.AppendFormat("DefaultVisibility: '{0}', ", wnd2.Visibility);
              text.AppendFormat("IsControlCreated: '{0}', ", wnd2.IsControlCreated);
              if (wnd2.IsFloating)
                text.AppendLine("State: Floating");
              else if (wnd2.AutoHides)
                text.AppendLine("State: AutoHidden");
              else if (wnd2.Linkable)
                text.AppendLine("State: Docked");
              else
                text.AppendLine("State: Tabbed");
            }
          }
          else {
            text.AppendLine("Type: Unknown, " + windowInfo);
          }
        }
      }
    }

    /// <summary>
    /// Writes nothing, not even the heading, when the project service is unavailable.
    /// </summary>
    static void GenerateProjectsInfo(StringBuilder text) {
      IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
      if (projectService != null) {
        IProject currentProject = projectService.CurrentProject;
        text.AppendFormat("{1}Projects{2}{0}", Environment.NewLine, ErrorHandlerBase.DelimiterTop, ErrorHandlerBase.DelimiterBottom);
        if (currentProject == null)
          text.AppendFormat("No projects{0}", Environment.NewLine);
        else
          text.AppendFormat("Current project: '{0}'{1}", currentProject.Name, Environment.NewLine);
      }
    }

    static void GenerateLoadedAssembliesInfo(StringBuilder text) {
      text.AppendFormat("{1}Loaded Assemblies{2}{0}", Environment.NewLine, ErrorHandlerBase.DelimiterTop, ErrorHandlerBase.DelimiterBottom);
      foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
        AssemblyName asmName = asm.GetName();
        text.AppendFormat("{0} {1} {2} {3}", asmName.FullName, asmName.Version, (asmName.CodeBase ?? String.Empty).Replace("file:///", String.Empty), Environment.NewLine);
      }
    }

    /// <summary>
    /// Hardware comes first, then the OS name from the registry and the version string. UAC and
    /// elevation follow only on major version 6 and above.
    /// </summary>
    static void GenerateSystemInfo(StringBuilder text) {
      text.AppendFormat("{1}System Information{2}{0}", Environment.NewLine, ErrorHandlerBase.DelimiterTop, ErrorHandlerBase.DelimiterBottom);
      GenerateHardwareInfo(text);

      text.Append(Environment.NewLine);

      RegistryKey registryKey;
      registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
      if (registryKey != null) {
        text.Append("Operating System Name: " + registryKey.GetValue("ProductName") + Environment.NewLine);
        registryKey.Close();
      }

      text.Append("Operating System Version: " + Environment.OSVersion + Environment.NewLine);
      if (Environment.OSVersion.Version.Major >= 6) {
        string uacStatus = "Disabled/Unknown";
        registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System");
        if (registryKey != null) {
          // "0" maps to Disabled, "1" to Enabled, and anything else to Unknown. A missing key or
          // value leaves "Disabled/Unknown".
          object o = registryKey.GetValue("EnableLUA");
          if (o != null) {
            if (o.ToString() == "0")
              uacStatus = "Disabled";
            else if (o.ToString() == "1")
              uacStatus = "Enabled";
            else
              uacStatus = "Unknown";
          }
          registryKey.Close();
        }
        text.Append("UAC: " + uacStatus + Environment.NewLine);
        GenerateElevationInfo(text);
      }
    }

    /// <summary>
    /// Each failing step writes a one-line reason and returns without an Elevation Level line.
    /// </summary>
    static void GenerateElevationInfo(StringBuilder text) {
      IntPtr ptrToken = IntPtr.Zero;
      Process cp = Process.GetCurrentProcess();
      IntPtr ptr = IntPtr.Zero;
      try {
        ptr = cp.Handle;
        // A zero handle is turned into InvalidOperationException so it shares the catch path with
        // failures thrown by Process.Handle.
        if (ptr == IntPtr.Zero) {
          throw new InvalidOperationException("Handle is empty");
        }
      }
      catch (NotSupportedException e) {
        text.AppendFormat("Cannot get process handle: '{0}'{1}", e.Message, Environment.NewLine);
        return;
      }
      catch (InvalidOperationException e) {
        text.AppendFormat("Cannot get process handle: '{0}'{1}", e.Message, Environment.NewLine);
        return;
      }
      // The token handle obtained here is closed in the finally block below.
      if (!UnsafeNativeMethods.OpenProcessToken(ptr, TokenQuery, out ptrToken)) {
        text.AppendLine("Cannot get token");
        return;
      }
      NativeMethods.TOKEN_ELEVATION_TYPE tet = NativeMethods.TOKEN_ELEVATION_TYPE.Default;
      // The elevation type is a 32-bit enum, so the buffer is sizeof(int) bytes, and the call must
      // report exactly that many bytes written.
      uint tett = (uint)Marshal.SizeOf(typeof(int));
      uint retlen = 0;
      IntPtr tokInfLength = Marshal.AllocHGlobal((int)tett);
      try {
        bool success = UnsafeNativeMethods.GetTokenInformation(
                                              ptrToken,
                                              NativeMethods.TOKEN_INFORMATION_CLASS.TokenElevationType,
                                              tokInfLength, tett, out retlen);
        // A return inside this try still runs the finally, so the buffer and token are freed on
        // every path from here on.
        if (!success || tett != retlen) {
          text.AppendLine("Cannot get token info");
          return;
        }
        tet = (NativeMethods.TOKEN_ELEVATION_TYPE)Marshal.ReadInt32(tokInfLength);
        // Any value other than Full or Limited prints "Default".
        string tetText = "Default";
        if (tet == NativeMethods.TOKEN_ELEVATION_TYPE.Full)
          tetText = "Full";
        if (tet == NativeMethods.TOKEN_ELEVATION_TYPE.Limited)
          tetText = "Limited";
        text.AppendLine("Elevation Level: " + tetText);
      }
      finally {
        Marshal.FreeHGlobal(tokInfLength);
        CloseHandle(ptrToken);
      }
    }

    /// <summary>
    /// A 32-bit process under WOW64 needs GetNativeSystemInfo to report the real architecture. At
    /// first isW64 only says the OS is 5.1 or newer, which is what IsWow64Process needs; that call
    /// then overwrites it with the actual WOW64 state.
    /// </summary>
    static void GenerateHardwareInfo(StringBuilder text) {
      Version osVers = Environment.OSVersion.Version;
      NativeMethods.SYSTEMINFO sysinfo = new NativeMethods.SYSTEMINFO();
      bool isW64 = osVers.Major > 5 || (osVers.Major == 5 && osVers.Minor >= 1); // if x64 or x86 XP (or above)

      if (isW64) {
        if (UnsafeNativeMethods.IsWow64Process(Process.GetCurrentProcess().Handle, ref isW64)) {
          if (isW64) {
            text.Append("Wow64 detected." + Environment.NewLine);
            UnsafeNativeMethods.GetNativeSystemInfo(ref sysinfo);
          }
        }
      }

      // Reached when the OS is older than 5.1 or when IsWow64Process succeeded and reported no
      // WOW64.
      if (!isW64)
        UnsafeNativeMethods.GetSystemInfo(ref sysinfo);

      // Indexed by the Win32 processor architecture value, so 0 gives "intel" and 9 gives "amd64".
      // 0xFFFF is the Win32 unknown value, and other out-of-range numbers are printed raw.
      string[] architectures = new string[] {"intel", "mips", "alpha", "ppc", "shx", "arm",
        "ia64", "alpha64", "msil", "amd64", "ia32_on_win64"};
      text.Append("Processor architecture: ");
      if (sysinfo.wProcessorArchitecture >= 0 && sysinfo.wProcessorArchitecture < architectures.Length)
        text.Append(architectures[sysinfo.wProcessorArchitecture]);
      else if (sysinfo.wProcessorArchitecture == 0xFFFF)
        text.Append("unknown");
      else
        text.Append(sysinfo.wProcessorArchitecture);
      text.AppendFormat("{1}Processor quantity: {0}{1}", sysinfo.dwNumberOfProcessors, Environment.NewLine);

      // Processor subkeys are named 0, 1, 2 and so on. The loop prints name and identifier for
      // each one and stops at the first missing index.
      RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor");
      if (registryKey != null) {
        int i = 0;
        while (true) {
          RegistryKey processorKey = registryKey.OpenSubKey(i.ToString());
          if (processorKey == null)
            break;
          text.AppendFormat("{0}  {1}{2}", processorKey.GetValue("ProcessorNameString"), processorKey.GetValue("Identifier"), Environment.NewLine);
          processorKey.Close();
          i++;
        }
        registryKey.Close();
      }

      text.Append(Environment.NewLine);

      // Going by the assignments below, availPhys holds total physical memory and availPage holds
      // the available page file. Both stay 0 if GlobalMemoryStatusEx fails.
      ulong availPhys = 0;
      ulong availPage = 0;
      if (osVers.Major >= 5) {
        NativeMethods.MEMORYSTATUSEX memStatus = new NativeMethods.MEMORYSTATUSEX();
        // GlobalMemoryStatusEx requires dwLength to be set to the structure size before the call.
        memStatus.dwLength = (uint)Marshal.SizeOf(memStatus);
        if (UnsafeNativeMethods.GlobalMemoryStatusEx(ref memStatus)) {
          availPhys = memStatus.ullTotalPhys;
          availPage = memStatus.ullAvailPageFile;
        }
      }
      else {
        NativeMethods.MEMORYSTATUS memStatus = new NativeMethods.MEMORYSTATUS();
        UnsafeNativeMethods.GlobalMemoryStatus(ref memStatus);
        availPhys = memStatus.dwTotalPhys;
        availPage = memStatus.dwAvailPageFile;
      }

      // Shifting right by 20 gives whole megabytes, truncated: 8589934592 >> 20 = 8192.
      text.AppendFormat("Total physical memory: {0}Mb", (availPhys >> 20));
      text.Append(Environment.NewLine);
      text.AppendFormat("Available virtual memory: {0}Mb", (availPage >> 20));
      text.Append(Environment.NewLine);
    }

    /// <summary>
    /// A null instance list and a count of 0 both print "Unknown". Both times use the invariant
    /// culture's format.
    /// </summary>
    static void GenerateMiscInfo(StringBuilder text) {
      int instanceCount = 0;
      var instances = Devart.Shell.Utils.MiscUtils.GetCurrentProcessInstances();
      if (instances != null)
        instanceCount = instances.Count;

      text.Append(Environment.NewLine);
      if (instanceCount != 0)
        text.Append("Instances: " + instanceCount);
      else
        text.Append("Instances: Unknown");
      text.Append(Environment.NewLine);
      text.Append("Culture: " + ServiceManager.OriginalCulture.EnglishName);
      text.Append(Environment.NewLine);
      text.Append("Process started at ");
      try {
        Process p = Process.GetCurrentProcess();
        text.Append(p.StartTime.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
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
