/*
 * Builds the plain-text sections of an error report: general product data, exception chains,
 * window and document layout, the current project, loaded assemblies, hardware and OS details, and
 * process facts. AddErrorReportText is the single entry point; it maps each report info type to
 * one or two static appenders and runs each through AppendSafely. Each appender writes into a
 * scratch builder that is copied into the caller's report only if it finishes, so a failing
 * section leaves an error block instead of half-written text. The appenders share no state beyond
 * the delimiter strings from the base class and the services looked up through ServiceManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.ErrorReport;
using Devart.Shell;
using Devart.Shell.Utils;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Assembly = System.Reflection.Assembly;

namespace YX
{
  /// <summary>
  /// Error handler for the shell that supplies report text section by section; the base class
  /// decides which info types are requested and in what order.
  /// </summary>
  internal sealed class ShellErrorHandler : ErrorHandlerBase
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ShellErrorHandler(IShell shellAbs)
      : base(shellAbs)
    {
    }

    /// <summary>
    /// XORs each byte of data with the assembly's public key, cycling the key from its start when
    /// data is longer, and reads the result as text in the system default code page.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string DecodeString(byte[] data)
    {
      byte[] publicKey = typeof (ShellErrorHandler).Assembly.GetName().GetPublicKey();
      byte[] ret = new byte[data.Length];
      for (int index = 0; index < ret.Length; ++index)
        ret[index] = (byte) ((uint) data[index] ^ (uint) publicKey[index % publicKey.Length]);
      return Encoding.Default.GetString(ret);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendSafely(StringBuilder target, Action<StringBuilder> appender)
    {
      // A separate builder keeps a section's partial output out of the report when the appender
      // throws midway.
      StringBuilder section = new StringBuilder();
      try
      {
        // A null appender adds nothing to the report.
        if (appender != null)
        {
          appender(section);
          target.Append(section.ToString());
        }
      }
      catch (Exception ex)
      {
        // On failure the report gets its own heading followed by the caught exception's details
        // instead of the lost section.
        target.AppendFormat("{0}{1}Error Report Exception Information{2}", (object) Environment.NewLine, (object) ShellErrorHandler.DelimiterTop, (object) ShellErrorHandler.DelimiterBottom);
        // Level 1 suppresses the "Exception Information" heading and the Place line that
        // AppendExceptionInfo writes only at level 0.
        AppendExceptionInfo(target, (object) null, ex, 1, 1);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void AddErrorReportText(ErrorReportInfoType infoType, StringBuilder builder, object sender, Exception exception, IProductInfo productInfo, int exceptionPlace)
    {
      // Application, Exception, Layout, LoadedAssemblies, SystemInfo and Other each get their own
      // appender; any other info type adds nothing.
      if (infoType == ErrorReportInfoType.Application)
      {
        this.AppendSafely(builder, (Action<StringBuilder>) (sb => YX.ShellErrorHandler.AppendGeneralInfo(sb, productInfo, this.shell)));
      }
      else
      {
        if (infoType == ErrorReportInfoType.Exception)
        {
          this.AppendSafely(builder, (Action<StringBuilder>) (sb => YX.ShellErrorHandler.AppendExceptionInfo(sb, sender, exception, 0, exceptionPlace)));
        }
        else
        {
          if (infoType == ErrorReportInfoType.Layout)
          {
            // Window layout and projects are guarded separately, so a failure in one still lets
            // the other be written.
            this.AppendSafely(builder, (Action<StringBuilder>) (sb => YX.ShellErrorHandler.AppendWindowLayout(sb)));
            this.AppendSafely(builder, (Action<StringBuilder>) (sb => YX.ShellErrorHandler.AppendProjects(sb)));
          }
          else
          {
            if (infoType == ErrorReportInfoType.LoadedAssemblies)
              this.AppendSafely(builder, (Action<StringBuilder>) (sb => YX.ShellErrorHandler.AppendLoadedAssemblies(sb)));
            else if (infoType == ErrorReportInfoType.SystemInfo)
              this.AppendSafely(builder, (Action<StringBuilder>) (sb => YX.ShellErrorHandler.AppendSystemInfo(sb)));
            else if (infoType == ErrorReportInfoType.Other)
              this.AppendSafely(builder, (Action<StringBuilder>) (sb => YX.ShellErrorHandler.AppendOtherInfo(sb)));
          }
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendGeneralInfo(StringBuilder sb, IProductInfo productInfo, IShell shell)
    {
      Assembly productAssembly = productInfo.GetType().Assembly;
      string applicationName = shell.ApplicationName;
      // The bitness suffix is appended to the application name only, and only for x86 builds.
      string bitness = productInfo.IsX86 ? " 32-bit" : "";
      string productName = productInfo.GetString(ProductInfoString.Name);
      // TrimStart with an empty char array strips leading white space from the top delimiter,
      // unlike the other sections, which prefix a newline to it.
      sb.AppendFormat("{0}General{1}{2}", (object) ShellErrorHandler.DelimiterTop.TrimStart(new char[0]), (object) ShellErrorHandler.DelimiterBottom, (object) Environment.NewLine);
      if (!string.IsNullOrEmpty(applicationName))
        sb.Append("Application: " + applicationName + bitness + Environment.NewLine);
      if (!string.IsNullOrEmpty(productName))
        sb.Append("Product: " + productName + Environment.NewLine);
      string edition = productInfo.GetString(ProductInfoString.Edition);
      if (!string.IsNullOrEmpty(edition))
        sb.Append("Product Edition: " + edition + Environment.NewLine);
      // Empty unless the product info also implements ILaysenseInfo with a status other than
      // Unlicensed; otherwise it is the text produced by DecodeString and is appended right after
      // the assembly location.
      string licenseMark = (object) productInfo as ILaysenseInfo != null ? (((ILaysenseInfo) productInfo).LaysenseStatus == LaysenseStatus.Unlicensed ? "" : DecodeString(new byte[7]{44, 4, 84, (byte) 114, 109, (byte) 225, (byte) 108})) : "";
      // Keeps only the part before the first parenthesis, so "English (United States)" becomes
      // "English ".
      sb.Append("Product Locale: " + shell.LocaleInfo.EnglishName.Split('(')[0] + Environment.NewLine);
      sb.Append("Assembly: ");
      sb.Append(productAssembly.FullName);
      sb.Append(Environment.NewLine);
      sb.Append(productAssembly.Location);
      sb.Append(licenseMark);
      sb.Append(Environment.NewLine);
      sb.Append("Global cache: ");
      sb.AppendLine(productAssembly.GlobalAssemblyCache.ToString());
      sb.Append("Framework: ");
      // No newline follows the framework version; the next section supplies its own leading
      // separator.
      sb.Append((object) Environment.Version);
    }

    /// <summary>
    /// Writes one block per exception and recurses into InnerException with level + 1 until it
    /// reaches null, so a chain of three exceptions yields three blocks.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendExceptionInfo(StringBuilder sb, object sender, Exception ex, int level, int place)
    {
      if (ex == null)
        return;
      // Only the outermost call (level 0) writes the section heading and the Place value.
      if (level == 0)
        sb.AppendFormat("{0}{1}Exception Information{2}", (object) Environment.NewLine, (object) ShellErrorHandler.DelimiterTop, (object) ShellErrorHandler.DelimiterBottom);
      sb.Append(Environment.NewLine);
      sb.Append("Message: ");
      sb.Append(ex.Message);
      sb.Append(Environment.NewLine);
      sb.Append("Source: ");
      sb.Append(ex.Source);
      sb.Append(Environment.NewLine);
      sb.Append("TargetSite: ");
      sb.Append((object) ex.TargetSite);
      sb.Append(Environment.NewLine);
      sb.Append("HelpLink: ");
      sb.Append(ex.HelpLink);
      sb.Append(Environment.NewLine);
      sb.Append("Type: ");
      sb.Append(ex.GetType().ToString());
      sb.Append(Environment.NewLine);
      if (level == 0)
      {
        sb.Append("Place: ");
        sb.AppendLine(place.ToString());
      }
      string stackTrace = ex.StackTrace;
      if (!string.IsNullOrEmpty(stackTrace))
      {
        // Two library-name substrings are rewritten in the stack trace before it is written.
        stackTrace = stackTrace.Replace("DevExpress", "Controls");
        stackTrace = stackTrace.Replace("Xtra", "");
      }
      sb.Append("Stack:");
      sb.Append(Environment.NewLine);
      sb.Append(stackTrace);
      sb.Append(Environment.NewLine);
      // Recursion ends when InnerException is null, which the null check at the top handles.
      AppendExceptionInfo(sb, sender, ex.InnerException, level + 1, place);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendWindowLayout(StringBuilder sb)
    {
      // TryGetService returns null when the window service is not available, and the section then
      // reduces to a single line.
      IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
      if (windowService == null)
      {
        sb.AppendLine("Window service is not loaded");
      }
      else
      {
        IWindow iDocumentWindow = windowService.ActiveDocumentWindow;
        IWindow activeWindow = windowService.ActiveWindow;
        sb.AppendFormat("{1}Window Layout{2}{0}", (object) Environment.NewLine, (object) ShellErrorHandler.DelimiterTop, (object) ShellErrorHandler.DelimiterBottom);
        if (iDocumentWindow == null)
        {
          sb.AppendFormat("No active document{0}", (object) Environment.NewLine);
        }
        else
        {
          // Reference equality detects that the active window is the active document itself; that
          // case is labelled "Active document window" and the separate "Active window" line below
          // is skipped.
          if ((object) activeWindow == (object) iDocumentWindow)
            sb.AppendFormat("Active document window: '{0}'", (object) iDocumentWindow.Caption);
          else
            sb.AppendFormat("Active document: '{0}'", (object) iDocumentWindow.Caption);
          // A document window adds its active view name in parentheses when one exists; a tool
          // window docked among documents is marked as tabbed.
          if (iDocumentWindow is IDocumentWindow)
          {
            if (((IDocumentWindow) iDocumentWindow).ActiveView != null)
              sb.AppendFormat(" ({0})", (object) ((IDocumentWindow) iDocumentWindow).ActiveView.Name);
          }
          else if (iDocumentWindow is IToolWindow)
            sb.Append(" (tabbed toolwindow)");
          sb.Append(Environment.NewLine);
        }
        if (activeWindow == null)
        {
          sb.AppendFormat("No active window{0}", (object) Environment.NewLine);
        }
        else
        {
          if ((object) activeWindow != (object) iDocumentWindow)
            sb.AppendFormat("Active window: '{1}'{0}", (object) Environment.NewLine, (object) activeWindow.Caption);
        }
        IDocumentService documentService = ServiceManager.TryGetService<IDocumentService>();
        // The document service is read through ICollection for its count and through its indexer
        // for each entry; a null service or a count of zero both print "No documents".
        if (documentService != null && ((ICollection) documentService).Count > 0)
        {
          sb.AppendLine(Environment.NewLine + "Documents:");
          for (int index = 0; index < ((ICollection) documentService).Count; ++index)
          {
            IDocument iDocument = documentService[index];
            if (iDocument == null)
            {
              sb.AppendLine("NULL");
            }
            else
            {
              sb.AppendFormat("Name: '{0}', ", (object) iDocument.Name);
              if (iDocument.Window != null)
              {
                sb.AppendFormat("Caption: '{0}', Visible: {1}, ", (object) ((IWindow) iDocument.Window).Caption, (object) ((IWindow) iDocument.Window).Visible);
                if (iDocument.Window.ActiveView != null)
                  sb.AppendFormat("Active view: '{0}', ", (object) iDocument.Window.ActiveView.Name);
              }
              // Initial view is written for every non-null document, even one without a window.
              sb.AppendFormat("Initial view: '{0}'", (object) iDocument.InitialView);
              sb.AppendLine();
            }
          }
        }
        else
          sb.AppendLine("No documents");
        sb.AppendFormat("{0}Toolwindows (visible or have been shown in current session):{0}", (object) Environment.NewLine);
        // Every window the service holds is visited, but only some produce output, as the branches
        // below show.
        for (int index = 0; index < ((ICollection) windowService).Count; ++index)
        {
          IWindow iWindow = windowService[index];
          if (iWindow == null)
          {
            sb.AppendLine("NULL");
          }
          else
          {
            string str;
            // Reading Caption or Visible can throw for a window in a bad state; such a window is
            // reported as "Unknown window" and the loop moves on.
            try
            {
              str = string.Format("Caption: '{0}', Visible: '{1}', ", (object) iWindow.Caption, (object) iWindow.Visible);
            }
            catch
            {
              sb.AppendLine("Unknown window");
              continue;
            }
            // Document windows are listed here only when their Document is null; healthy ones
            // already appear in the document list above.
            if (iWindow is IDocumentWindow)
            {
              if (((IDocumentWindow) iWindow).Document == null)
              {
                sb.Append("Type: DocumentWindow, " + str);
                sb.AppendLine("Document is NULL");
              }
            }
            else if (iWindow is IToolWindow)
            {
              // A tool window that is hidden and has never created its control is skipped, which
              // matches the heading about windows shown in this session.
              if (((IToolWindow) iWindow).Visible || ((IToolWindow) iWindow).IsControlCreated)
              {
                sb.Append(str);
                sb.AppendFormat("DefaultVisibility: '{0}', ", (object) ((IToolWindow) iWindow).Visibility);
                sb.AppendFormat("IsControlCreated: '{0}', ", (object) ((IToolWindow) iWindow).IsControlCreated);
                // The checks run in order Floating, AutoHidden, Tabbed, so a window that is both
                // floating and tabbed is reported as Floating.
                if (((IToolWindow) iWindow).IsFloating)
                  sb.AppendLine("State: Floating");
                else if (((IToolWindow) iWindow).AutoHides)
                  sb.AppendLine("State: AutoHidden");
                else if (((IToolWindow) iWindow).Tabbed)
                  sb.AppendLine("State: Tabbed");
                else
                  sb.AppendLine("State: Docked");
              }
            }
            else
              sb.AppendLine("Type: Unknown, " + str);
          }
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendProjects(StringBuilder sb)
    {
      IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
      // Without a project service the Projects section is left out entirely, with no heading.
      if (projectService == null)
        return;
      IProject currentProject = projectService.CurrentProject;
      sb.AppendFormat("{1}Projects{2}{0}", (object) Environment.NewLine, (object) ShellErrorHandler.DelimiterTop, (object) ShellErrorHandler.DelimiterBottom);
      if (currentProject == null)
      {
        sb.AppendFormat("No projects{0}", (object) Environment.NewLine);
      }
      else
      {
        sb.AppendFormat("Current project: '{0}'{1}", (object) currentProject.Name, (object) Environment.NewLine);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendLoadedAssemblies(StringBuilder sb)
    {
      sb.AppendFormat("{1}Loaded Assemblies{2}{0}", (object) Environment.NewLine, (object) ShellErrorHandler.DelimiterTop, (object) ShellErrorHandler.DelimiterBottom);
      // Assemblies are listed in the order the current AppDomain returns them, one line each with
      // full name, version and path.
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        AssemblyName name = assembly.GetName();
        string codeBase;
        try
        {
          codeBase = name.CodeBase.Replace("file:///", string.Empty);
        }
        catch (Exception)
        {
          codeBase = string.Empty;
        }
        object[] objArray = new object[4]{ (object) name.FullName, (object) name.Version, (object) codeBase, (object) Environment.NewLine };
        sb.AppendFormat("{0} {1} {2} {3}", objArray);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private float GetDpiScale()
    {
      IntPtr hdc = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).GetHdc();
      int logicalHeight = Devart.Common.UnsafeNativeMethods.GetDeviceCaps(hdc, 10);
      int physicalHeight = Devart.Common.UnsafeNativeMethods.GetDeviceCaps(hdc, 117);
      return (float) physicalHeight / (float) logicalHeight;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendSystemInfo(StringBuilder sb)
    {
      sb.AppendFormat("{1}System Information{2}{0}", (object) Environment.NewLine, (object) ShellErrorHandler.DelimiterTop, (object) ShellErrorHandler.DelimiterBottom);
      // Hardware details come first, directly under the System Information heading.
      YX.ShellErrorHandler.AppendHardwareInfo(sb);
      try
      {
        using (Process currentProcess = Process.GetCurrentProcess())
          sb.AppendFormat("Process private memory size: {0}Mb{1}", (object) (currentProcess.PrivateMemorySize64 >> 20), (object) Environment.NewLine);
      }
      catch (Exception)
      {
        sb.AppendLine("Cannot get process memory information");
      }
      try
      {
        int displayNumber = 1;
        // The screen holding the main window is numbered Display1; the loop below numbers the rest
        // in AllScreens order and skips the main screen by device name so it is not listed twice.
        Screen mainScreen = Screen.FromHandle(ServiceManager.MainWindow.Handle);
        YX.ShellErrorHandler.AppendScreenInfo(sb, mainScreen, ref displayNumber);
        foreach (Screen allScreen in Screen.AllScreens)
        {
          if (!(allScreen.DeviceName == mainScreen.DeviceName))
            YX.ShellErrorHandler.AppendScreenInfo(sb, allScreen, ref displayNumber);
        }
      }
      catch
      {
        sb.AppendLine("Cannot get screen resolution information");
      }
      sb.Append(Environment.NewLine);
      RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
      if (registryKey != null)
      {
        // A missing ProductName value turns into an empty string through the null-conditional
        // call.
        sb.Append("Operating System Name: " + registryKey.GetValue("ProductName")?.ToString() + Environment.NewLine);
        registryKey.Close();
      }
      sb.Append("Operating System Version: " + Environment.OSVersion?.ToString() + Environment.NewLine);
      YX.ShellErrorHandler.AppendUacInfo(sb);
    }

    /// <summary>
    /// Releases the device context that AppendScreenInfo creates with CreateDC.
    /// </summary>
    [DllImport("gdi32.dll")]
    private static extern bool DeleteDC(IntPtr hdc);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendScreenInfo(StringBuilder sb, Screen screen, ref int displayNumber)
    {
      // displayNumber is passed by ref so consecutive calls number the displays 1, 2, 3 and so on.
      sb.AppendFormat("Display{0}: {1}x{2}", (object) displayNumber, (object) screen.Bounds.Width, (object) screen.Bounds.Height);
      IntPtr srcDC = UnsafeNativeMethods.CreateDC((string) null, screen.DeviceName, (string) null, IntPtr.Zero);
      int deviceCaps = UnsafeNativeMethods.GetDeviceCaps(srcDC, WinUtils.LOGPIXELSX);
      YX.ShellErrorHandler.DeleteDC(srcDC);
      // DPI is shown as a percentage of 96 pixels per inch, e.g. 144 / 96 * 100 = 150%.
      sb.AppendFormat(", {0}% DPI", (object) ((double) deviceCaps / 96.0 * 100.0)).AppendLine();
      ++displayNumber;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendUacInfo(StringBuilder sb)
    {
      // Nothing is written unless bd.dIK() returns true.
      if (!bd.dIK())
        return;
      sb.AppendLine("UAC status: " + bd.LIC());
      sb.AppendLine("UAC level: " + bd.BIW());
      // Each Get helper turns an exception into its message text, so one failed query does not
      // drop the remaining UAC lines.
      sb.AppendLine("Is user in admin group: " + YX.ShellErrorHandler.GetIsUserInAdminGroup());
      sb.AppendLine("Is run as admin: " + YX.ShellErrorHandler.GetIsRunAsAdmin());
      sb.AppendLine("Is process elevated: " + YX.ShellErrorHandler.GetIsProcessElevated());
      sb.AppendLine("Elevation type: " + YX.ShellErrorHandler.GetElevationType());
      sb.AppendLine("Integrity level: " + YX.ShellErrorHandler.GetIntegrityLevel());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetIsUserInAdminGroup()
    {
      string str;
      try
      {
        // The exception message replaces the value, so the report shows why the query failed.
        str = bd.fI8().ToString();
      }
      catch (Exception ex)
      {
        str = ex.Message;
      }
      return str;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetIsRunAsAdmin()
    {
      string str;
      try
      {
        str = bd.kIb().ToString();
      }
      catch (Exception ex)
      {
        str = ex.Message;
      }
      return str;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetIsProcessElevated()
    {
      string str;
      try
      {
        str = bd.yI3().ToString();
      }
      catch (Exception ex)
      {
        str = ex.Message;
      }
      return str;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetIntegrityLevel()
    {
      try
      {
        return bd.FIx();
      }
      catch (Exception ex)
      {
        return ex.Message;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetElevationType()
    {
      try
      {
        return bd.SIs();
      }
      catch (Exception ex)
      {
        return ex.Message;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendHardwareInfo(StringBuilder sb)
    {
      bool bWow64Process = false;
      // The WOW64 check runs only in a 32-bit process (IntPtr.Size is 4) on Windows version 5.1 or
      // later; otherwise the flag stays false.
      if (IntPtr.Size == 4)
      {
        Version version = Environment.OSVersion.Version;
        if (version.Major > 5 || version.Major == 5 && version.Minor >= 1)
          UnsafeNativeMethods.IsWow64Process(Process.GetCurrentProcess().Handle, ref bWow64Process);
      }
      NativeMethods.SYSTEMINFO info;
      // The WOW64 flag is passed on so GetInfo can pick the system info call that fits the
      // process.
      WinUtils.GetInfo(out info, bWow64Process);
      if (bWow64Process)
        sb.AppendLine("Wow64 detected.");
      string[] strArray = new string[11]{ "intel", "mips", "alpha", "ppc", "shx", "arm", "ia64", "alpha64", "msil", "amd64", "ia32_on_win64" };
      sb.Append("Processor architecture: ");
      // Values 0 through 10 index the name table, e.g. 9 prints "amd64"; 0xFFFF prints "unknown";
      // any other value, such as 12, is printed as its number.
      if (info.wProcessorArchitecture >= (ushort) 0 && info.wProcessorArchitecture < (ushort) strArray.Length)
        sb.Append(strArray[(int) info.wProcessorArchitecture]);
      else if (info.wProcessorArchitecture == ushort.MaxValue)
        sb.Append("unknown");
      else
        sb.Append((int) info.wProcessorArchitecture);
      // The leading newline ends the architecture line before the processor count is written.
      sb.AppendFormat("{1}Processor quantity: {0}{1}", (object) info.dwNumberOfProcessors, (object) Environment.NewLine);
      RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor");
      if (registryKey != null)
      {
        int index = 0;
        // CPU subkeys are named "0", "1", "2" and so on; enumeration stops at the first missing
        // index, so a gap hides every processor after it.
        while (true)
        {
          RegistryKey subKey = registryKey.OpenSubKey(index.ToString());
          if (subKey != null)
          {
            sb.AppendFormat("{0}  {1}{2}", subKey.GetValue("ProcessorNameString"), subKey.GetValue("Identifier"), (object) Environment.NewLine);
            subKey.Close();
            ++index;
          }
          else
            break;
        }
        registryKey.Close();
      }
      sb.Append(Environment.NewLine);
      ulong num1;
      ulong num2;
      ulong num3;
      // The three out values are total physical, available page file and available virtual memory
      // in bytes; each is shifted right by 20 to print megabytes.
      WinUtils.GetAvailableMemory(out num1, out num2, out num3);
      sb.AppendFormat("Total physical memory: {0}Mb", (object) (num1 >> 20));
      sb.Append(Environment.NewLine);
      sb.AppendFormat("Total available paginal memory: {0}Mb", (object) (num2 >> 20));
      sb.Append(Environment.NewLine);
      sb.AppendFormat("Process available virtual memory: {0}Mb", (object) (num3 >> 20));
      sb.Append(Environment.NewLine);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendOtherInfo(StringBuilder sb)
    {
      int count = 0;
      IList<Process> currentProcessInstances = MiscUtils.GetCurrentProcessInstances();
      // A null list and an empty list both leave count at 0, which is printed as "Unknown".
      if (currentProcessInstances != null)
        count = currentProcessInstances.Count;
      sb.Append(Environment.NewLine);
      if (count != 0)
        sb.Append("Instances: " + count.ToString());
      else
        sb.Append("Instances: Unknown");
      sb.Append(Environment.NewLine);
      sb.Append("Culture: " + ServiceManager.OriginalCulture.EnglishName);
      sb.Append(Environment.NewLine);
      sb.Append("Process started at ");
      try
      {
        Process currentProcess = Process.GetCurrentProcess();
        // StartTime can throw InvalidOperationException, which is reported as "[forbidden]"; other
        // exceptions go up to AppendSafely.
        sb.Append(currentProcess.StartTime.ToString((IFormatProvider) CultureInfo.InvariantCulture.DateTimeFormat));
      }
      catch (InvalidOperationException)
      {
        sb.Append("[forbidden]");
      }
      sb.Append(Environment.NewLine);
      sb.Append("Report created at ");
      // Both times use the invariant culture's date format so reports read the same whatever the
      // user's locale.
      sb.Append(DateTime.Now.ToString((IFormatProvider) CultureInfo.InvariantCulture.DateTimeFormat));
    }
  }
}
