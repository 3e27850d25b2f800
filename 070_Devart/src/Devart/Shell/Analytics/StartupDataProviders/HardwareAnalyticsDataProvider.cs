/*
 * Builds the startup analytics record about the machine: the OS product name from the registry,
 * the first CPU's name, the processor architecture and count, screen count and resolutions, and
 * total physical memory. GetData takes each part from a private helper or from WinUtils and packs
 * them into one anonymous object. The helpers share no state, so they can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Microsoft.Win32;

namespace Devart.Shell.Analytics.StartupDataProviders {

  [AnalyticsStartupDataSource]
  public class HardwareAnalyticsDataProvider : IAnalyticsDataSource {

    #region " WinMSD "

    /// <summary>
    /// True only for a 32-bit process (IntPtr.Size 4) on Windows 5.1 or later where IsWow64Process
    /// reports WOW64. A 64-bit process or an older OS gets false without any native call.
    /// </summary>
    private bool WinMSD_IsWow64() {
      bool lpSystemInfo = false;
      if (IntPtr.Size == 4) {
        Version version = Environment.OSVersion.Version;
        if ((version.Major > 5) || ((version.Major == 5) && (version.Minor >= 1))) {
          UnsafeNativeMethods.IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, ref lpSystemInfo);
        }
      }
      return lpSystemInfo;
    }

    /// <summary>
    /// Returns a text name for the processor architecture and outputs the processor count, both
    /// from the SYSTEMINFO that WinUtils.GetInfo fills using the WOW64 flag. The architecture value
    /// indexes the name table: 0 gives intel, 9 gives amd64 and 10 gives ia32_on_win64. 0xffff
    /// gives unknown, and any other value, such as 12, comes back as its decimal text.
    /// </summary>
    private string WinMSD_GetActiveProcessorType(out int actProcCount) {
      string[] items = new string[] { "intel", "mips", "alpha", "ppc", "shx", "arm", "ia64", "alpha64", "msil", "amd64", "ia32_on_win64" };
      NativeMethods.SYSTEMINFO info = new NativeMethods.SYSTEMINFO {
        wProcessorArchitecture = 0,
        lpMinimumApplicationAddress = IntPtr.Zero,
        lpMaximumApplicationAddress = IntPtr.Zero,
        dwActiveProcessorMask = IntPtr.Zero,
        dwNumberOfProcessors = 0,
        dwProcessorType = 0,
        dwAllocationGranularity = 0,
        wProcessorLevel = 0,
        wProcessorRevision = 0
      };
      WinUtils.GetInfo(ref info, this.WinMSD_IsWow64());
      // Set actual processor count  
      actProcCount = info.dwNumberOfProcessors;
      // Return our own text version of processor type
      if ((info.wProcessorArchitecture >= 0) && (info.wProcessorArchitecture < items.Length)) {
        return items[info.wProcessorArchitecture];
      }
      if (info.wProcessorArchitecture == 0xffff) {
        return "unknown";
      }
      return info.wProcessorArchitecture.ToString();
    }

    class WinMSD_ProcessorClass {
      public string Name { get; set; }
      public string Identifier {get; set; }
    }

    /// <summary>
    /// Lazily yields one entry per numbered subkey 0, 1, 2 and so on, and stops at the first
    /// missing number, so a gap ends the list. Each subkey is closed when the caller moves past it.
    /// The parent key is closed when enumeration ends or the enumerator is disposed, which
    /// FirstOrDefault does after the first item.
    /// </summary>
    private IEnumerable<WinMSD_ProcessorClass> WinMSD_GetProcessorDescription() {
      RegistryKey procSubKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor");
      if (procSubKey != null) {
        try {
        for (int i = 0; ; i++) {
          RegistryKey procSubKeyID = procSubKey.OpenSubKey(i.ToString());
          if (procSubKeyID == null) {
            break;
          }
          try {
          yield return new WinMSD_ProcessorClass() {
            Name = procSubKeyID.GetValue("ProcessorNameString").ToString(),
            Identifier = procSubKeyID.GetValue("Identifier").ToString()
          };
          } finally {
          procSubKeyID.Close();
          }
        }
        } finally {
        procSubKey.Close();
        }
      }
    }

    /// <summary>
    /// Returns the OS product name from the Windows NT CurrentVersion key, which GetData reports as
    /// OsBit, or null when the key can't be opened.
    /// </summary>
    private string GetWin64() {
      RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
      if (key != null) {
        using (key) {
          return key.GetValue("ProductName").ToString();
        }
      }
      return null;
    }
    #endregion
    public object GetData() {

      int ActiveProcessorCount;
      string actProcType = WinMSD_GetActiveProcessorType(out ActiveProcessorCount);
      
      ulong availableMemory;
      ulong totalMemory;
      ulong pageSize;
      // Only totalMemory reaches the result; available memory and page size are read but not
      // reported.
      WinUtils.GetAvailableMemory(out totalMemory, out availableMemory, out pageSize);

      // Each screen is keyed Screen_ followed by its index, and the primary screen is also stored
      // under PrimaryScreen. With a primary 1920x1080 listed first and a second 1280x1024 display,
      // PrimaryScreen and Screen_0 hold 1920x1080 and Screen_1 holds 1280x1024.
      Dictionary<string, string> screens = new Dictionary<string, string>();
      Screen[] allScreens = Screen.AllScreens;
      for (int i = 0; i < allScreens.Length; i++) {
        Screen screen = allScreens[i];
        string value = string.Format("{0}x{1}", screen.Bounds.Width, screen.Bounds.Height);
        if (screen == Screen.PrimaryScreen) {
          screens["PrimaryScreen"] = value;
        }
        screens["Screen_" + i] = value;
      }
      // CpuName falls back to Unknown when the processor key is missing or has no subkey 0.
      return new {
        OsBit = this.GetWin64(),
        CpuName = this.WinMSD_GetProcessorDescription().FirstOrDefault()?.Name ?? "Unknown",
        CpuArchitecture = actProcType,
        CpusCount = ActiveProcessorCount,
        ScreensCount = allScreens.Length,
        Screens = screens,
        TotalMemory = totalMemory
      };
    }
  }
}
