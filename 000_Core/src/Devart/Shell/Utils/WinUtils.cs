using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// WinUtils under the namespace that the files of the shell's other version name it by;
  /// each member is that of Devart.Shell.Common.Utils.WinUtils.
  /// </summary>
  public static class WinUtils
  {
    public const int LOGPIXELSX = Devart.Shell.Common.Utils.WinUtils.LOGPIXELSX;
    public const int LOGPIXELSY = Devart.Shell.Common.Utils.WinUtils.LOGPIXELSY;

    public static int Scale(int value)
    {
      return Devart.Shell.Common.Utils.WinUtils.Scale(value);
    }

    public static void SetProcessDPIAware()
    {
      Devart.Shell.Common.Utils.WinUtils.SetProcessDPIAware();
    }

    public static void FixFPU()
    {
      Devart.Shell.Common.Utils.WinUtils.FixFPU();
    }

    public static Control GetFocusedControl()
    {
      return Devart.Shell.Common.Utils.WinUtils.GetFocusedControl();
    }

    public static void GetControlKeys(out bool shift, out bool control, out bool alt)
    {
      Devart.Shell.Common.Utils.WinUtils.GetControlKeys(out shift, out control, out alt);
    }

    public static Rectangle GetWindowRect(IntPtr handle)
    {
      return Devart.Shell.Common.Utils.WinUtils.GetWindowRect(handle);
    }

    public static bool IsWow64()
    {
      return Devart.Shell.Common.Utils.WinUtils.IsWow64();
    }

    public static void GetInfo(ref NativeMethods.SYSTEMINFO info, bool isWow64)
    {
      Devart.Shell.Common.Utils.WinUtils.GetInfo(ref info, isWow64);
    }

    public static void GetAvailableMemory(out ulong totalPhysical, out ulong availablePageFile, out ulong availableVirtual)
    {
      Devart.Shell.Common.Utils.WinUtils.GetAvailableMemory(out totalPhysical, out availablePageFile, out availableVirtual);
    }

    public static void EnableMenuItem(IntPtr handle, int command, bool enabled)
    {
      Devart.Shell.Common.Utils.WinUtils.EnableMenuItem(handle, command, enabled);
    }

    public static Icon LoadStdIcon(MessageBoxIcon icon)
    {
      return Devart.Shell.Common.Utils.WinUtils.LoadStdIcon(icon);
    }

    public static Icon PngIconFromImage(Image image, int size)
    {
      return Devart.Shell.Common.Utils.WinUtils.PngIconFromImage(image, size);
    }

    public static float ScaleFactor
    {
      get { return Devart.Shell.Common.Utils.WinUtils.ScaleFactor; }
    }

    public static Font FontTahoma
    {
      get { return Devart.Shell.Common.Utils.WinUtils.FontTahoma; }
    }

    private static Font fontTahomaBold;

    public static Font FontTahomaBold
    {
      get { return fontTahomaBold ?? (fontTahomaBold = new Font(FontTahoma, FontStyle.Bold)); }
    }

    public static bool SystemHasLargeFonts
    {
      get { return Devart.Shell.Common.Utils.WinUtils.SystemHasLargeFonts; }
    }
  }
}
