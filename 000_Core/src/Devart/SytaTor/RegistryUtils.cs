using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Devart.SytaTor
{
  /// <summary>
  /// Registry keys opened in a given view (32-bit or 64-bit) and held by a handle, as the server lists read the
  /// installed SQL Server instances: open, read a value, close.
  /// </summary>
  public static class RegistryUtils
  {
    /// <summary>Opens the key for reading; IntPtr.Zero where it is missing.</summary>
    public static IntPtr RegOpenKey(RegistryHive hive, string path, RegistryView view)
    {
      using (RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
      {
        RegistryKey key = root.OpenSubKey(path);
        return key == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(key));
      }
    }

    /// <summary>The value of the opened key, or <paramref name="defaultValue"/> where it has none of that name.</summary>
    public static object RegQueryValue(IntPtr key, string name, object defaultValue)
    {
      return ((RegistryKey)GCHandle.FromIntPtr(key).Target).GetValue(name, defaultValue);
    }

    public static void CloseKey(IntPtr key)
    {
      GCHandle handle = GCHandle.FromIntPtr(key);
      ((RegistryKey)handle.Target).Dispose();
      handle.Free();
    }
  }
}
