/*
 * Loads the native compare library at most once per process, from an x64 or x86 folder next to
 * this assembly, using double-checked locking on a volatile flag.
 */
using Devart.Interop.Win32;
using System;
using System.IO;
using System.Reflection;

namespace Devart.SytaTor.TextComparer
{
  internal static partial class NativeMethods
  {
    private const string NativeLibraryName = "Devart.SytaTor.TextCompareNative.dll";

    private static volatile bool _init;
    private static readonly object _root = new object();

    private static void EnsureLoaded()
    {
      if (_init)
        return;
      lock (_root)
      {
        if (_init)
          return;
        Kernel32.LoadLibrary(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Environment.Is64BitProcess ? "x64" : "x86", "Devart.SytaTor.TextCompareNative.dll"));
        _init = true;
      }
    }
  }
}
