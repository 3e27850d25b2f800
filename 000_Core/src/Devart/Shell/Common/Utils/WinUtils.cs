using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Helpers over the window system: screen scaling, focus, keyboard state, window rectangles,
  /// system and memory information, standard icons.
  /// </summary>
  public static class WinUtils
  {
    /// <summary>
    /// GetDeviceCaps index of the horizontal logical pixels per inch.
    /// </summary>
    public const int LOGPIXELSX = 88;

    /// <summary>
    /// GetDeviceCaps index of the vertical logical pixels per inch.
    /// </summary>
    public const int LOGPIXELSY = 90;

    private const float StandardDpi = 96f;

    private static float scaleFactor;
    private static Font fontTahoma;

    /// <summary>
    /// The screen's logical pixels per inch divided by the standard 96: 1 at 100 %, 1.5 at 150 %.
    /// </summary>
    public static float ScaleFactor
    {
      get
      {
        if (scaleFactor == 0f)
        {
          float dpi = StandardDpi;
          try
          {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
              dpi = graphics.DpiX;
            }
          }
          catch (Exception e)
          {
            Tracer.WriteException(e);
          }
          scaleFactor = dpi > 0f ? dpi / StandardDpi : 1f;
        }
        return scaleFactor;
      }
    }

    /// <summary>
    /// The Tahoma font of the standard dialog size (8.25 points).
    /// </summary>
    public static Font FontTahoma
    {
      get
      {
        if (fontTahoma == null)
        {
          fontTahoma = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
        }
        return fontTahoma;
      }
    }

    /// <summary>
    /// A size in pixels at the standard 96 dpi scaled to the screen's dpi.
    /// </summary>
    public static int Scale(int value)
    {
      return (int)Math.Round(value * ScaleFactor);
    }

    /// <summary>
    /// Tells the system that the process draws for the screen's real dpi. Systems before Vista
    /// lack the call and are left as they are.
    /// </summary>
    public static void SetProcessDPIAware()
    {
      try
      {
        UnsafeNativeMethods.SetProcessDPIAware();
        scaleFactor = 0f;
      }
      catch (EntryPointNotFoundException)
      {
      }
      catch (DllNotFoundException)
      {
      }
    }

    /// <summary>
    /// Resets the floating point unit to its default state, which a native component loaded in
    /// the process may have changed.
    /// </summary>
    public static void FixFPU()
    {
      try
      {
        UnsafeNativeMethods._fpreset();
      }
      catch (EntryPointNotFoundException)
      {
      }
      catch (DllNotFoundException)
      {
      }
    }

    /// <summary>
    /// The control that has the keyboard focus in this thread's windows, or null.
    /// </summary>
    public static Control GetFocusedControl()
    {
      Control control = null;
      IntPtr handle = UnsafeNativeMethods.GetFocus();
      while (control == null && handle != IntPtr.Zero)
      {
        control = Control.FromChildHandle(handle);
        if (control == null)
        {
          handle = UnsafeNativeMethods.GetParent(handle);
        }
      }
      return control;
    }

    /// <summary>
    /// Which of the modifier keys are down.
    /// </summary>
    public static void GetControlKeys(out bool shift, out bool control, out bool alt)
    {
      Keys modifiers = Control.ModifierKeys;
      shift = (modifiers & Keys.Shift) != 0;
      control = (modifiers & Keys.Control) != 0;
      alt = (modifiers & Keys.Alt) != 0;
    }

    /// <summary>
    /// The window's bounds in screen coordinates.
    /// </summary>
    public static Rectangle GetWindowRect(IntPtr handle)
    {
      NativeMethods.RECT rect = new NativeMethods.RECT();
      UnsafeNativeMethods.GetWindowRect(handle, ref rect);
      return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
    }

    /// <summary>
    /// Whether this process is a 32-bit process on a 64-bit system.
    /// </summary>
    public static bool IsWow64()
    {
      return Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
    }

    /// <summary>
    /// The system information; of the machine itself for a 32-bit process on a 64-bit system.
    /// </summary>
    public static void GetInfo(ref NativeMethods.SYSTEMINFO info, bool isWow64)
    {
      if (isWow64)
      {
        UnsafeNativeMethods.GetNativeSystemInfo(ref info);
      }
      else
      {
        UnsafeNativeMethods.GetSystemInfo(ref info);
      }
    }

    /// <summary>
    /// The total physical memory, the available page file and the process's available virtual
    /// memory, in bytes.
    /// </summary>
    public static void GetAvailableMemory(out ulong totalPhysical, out ulong availablePageFile, out ulong availableVirtual)
    {
      NativeMethods.MEMORYSTATUSEX status = new NativeMethods.MEMORYSTATUSEX();
      status.dwLength = (uint)Marshal.SizeOf(typeof(NativeMethods.MEMORYSTATUSEX));
      if (!UnsafeNativeMethods.GlobalMemoryStatusEx(ref status))
      {
        throw new System.ComponentModel.Win32Exception();
      }
      totalPhysical = status.ullTotalPhys;
      availablePageFile = status.ullAvailPageFile;
      availableVirtual = status.ullAvailVirtual;
    }

    /// <summary>
    /// Whether the process can get <paramref name="bytes"/> more of memory: the process's available virtual memory
    /// and the available page file both hold it. Where the system does not tell (off Windows), true.
    /// </summary>
    public static bool CheckMemoryAvailable(ulong bytes)
    {
      ulong totalPhysical, availablePageFile, availableVirtual;
      try
      {
        GetAvailableMemory(out totalPhysical, out availablePageFile, out availableVirtual);
      }
      catch (Exception e)
      {
        if (e is DllNotFoundException || e is EntryPointNotFoundException || e is System.ComponentModel.Win32Exception)
          return true;
        throw;
      }
      return availableVirtual >= bytes && availablePageFile >= bytes;
    }

    /// <summary>The name of the user the process runs as, with the domain: DOMAIN\user (the Windows authentication login).</summary>
    public static string GetLoggedUserName()
    {
      string domain = Environment.UserDomainName;
      return string.IsNullOrEmpty(domain) ? Environment.UserName : domain + "\\" + Environment.UserName;
    }

    /// <summary>
    /// Enables or greys the command of the window's system menu (SC_CLOSE for the close box).
    /// </summary>
    public static void EnableMenuItem(IntPtr handle, int command, bool enabled)
    {
      IntPtr menu = UnsafeNativeMethods.GetSystemMenu(handle, false);
      if (menu != IntPtr.Zero)
      {
        UnsafeNativeMethods.EnableMenuItem(menu, (uint)command, NativeMethods.MF_BYCOMMAND | (enabled ? NativeMethods.MF_ENABLED : NativeMethods.MF_GRAYED));
      }
    }

    /// <summary>
    /// The system's icon for the message box icon kind; null for none.
    /// </summary>
    public static Icon LoadStdIcon(MessageBoxIcon icon)
    {
      switch (icon)
      {
        case MessageBoxIcon.Error:
          return SystemIcons.Error;
        case MessageBoxIcon.Question:
          return SystemIcons.Question;
        case MessageBoxIcon.Warning:
          return SystemIcons.Warning;
        case MessageBoxIcon.Information:
          return SystemIcons.Information;
        default:
          return null;
      }
    }

    /// <summary>
    /// An icon of the given square size holding the image as PNG.
    /// </summary>
    public static Icon PngIconFromImage(Image image, int size)
    {
      if (image == null)
      {
        return null;
      }
      byte[] png;
      using (Bitmap bitmap = new Bitmap(image, new Size(size, size)))
      using (MemoryStream pngStream = new MemoryStream())
      {
        bitmap.Save(pngStream, ImageFormat.Png);
        png = pngStream.ToArray();
      }
      using (MemoryStream iconStream = new MemoryStream())
      using (BinaryWriter writer = new BinaryWriter(iconStream))
      {
        // ICONDIR: reserved, type 1 (icon), one image.
        writer.Write((short)0);
        writer.Write((short)1);
        writer.Write((short)1);
        // ICONDIRENTRY: width and height (0 is 256), colours, reserved, planes, bits, size, offset.
        writer.Write((byte)(size >= 256 ? 0 : size));
        writer.Write((byte)(size >= 256 ? 0 : size));
        writer.Write((byte)0);
        writer.Write((byte)0);
        writer.Write((short)1);
        writer.Write((short)32);
        writer.Write(png.Length);
        writer.Write(6 + 16);
        writer.Write(png);
        writer.Flush();
        iconStream.Position = 0;
        return new Icon(iconStream);
      }
    }

    /// <summary>Whether the screen uses large fonts (more than the standard 96 dpi).</summary>
    public static bool SystemHasLargeFonts
    {
      get { return ScaleFactor > 1f; }
    }
    /// <summary>Whether the system is 64-bit, so that the registry has a 32-bit view beside the 64-bit one.</summary>
    public static bool IsUnderWin64()
    {
      return Environment.Is64BitOperatingSystem;
    }
  }
}
