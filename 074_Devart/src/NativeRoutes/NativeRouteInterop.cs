/*
 * Wraps two functions of a native comparison library and loads that library from a fixed path
 * before the first call, so the DllImport binding later finds the module already loaded. The load
 * happens at most once per process, guarded by a volatile flag and a lock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Devart.Common;

namespace NativeRoutes
{
    internal static class NativeRouteInterop
    {
        /// <summary>
        /// Cdecl entry points resolved by exact name. Each public wrapper below loads the library
        /// before calling into it.
        /// </summary>
        [DllImport("Devart.TextCompareNative.dll", EntryPoint = "GetSimpleRouteNative", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSimpleRouteNative(int p0, IntPtr p1, IntPtr p2, IntPtr p3, int p4, IntPtr p5);

        [DllImport("Devart.TextCompareNative.dll", EntryPoint = "GetSimilarRouteNative", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSimilarRouteNative(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, int p4, int p5, IntPtr p6);


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetSimpleRoute(int p0, IntPtr p1, IntPtr p2, IntPtr p3, int p4, IntPtr p5)
        {
            // Must run before the extern call; without it the library would be looked up by name
            // along the default search path.
            EnsureLibraryLoaded();
            return GetSimpleRouteNative(p0, p1, p2, p3, p4, p5);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetSimilarRoute(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, int p4, int p5, IntPtr p6)
        {
            EnsureLibraryLoaded();
            return GetSimilarRouteNative(p0, p1, p2, p3, p4, p5, p6);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EnsureLibraryLoaded()
        {
            // Double-checked locking: once the library is loaded, callers skip the lock. The
            // second check inside the lock stops two threads that both saw false from loading
            // twice.
            if (libraryLoaded)
            {
                return;
            }
            lock (syncRoot)
            {
                if (libraryLoaded)
                {
                    return;
                }
                var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // A pointer size other than 4 bytes means a 64-bit process, which loads the copy
                // in the x64 subfolder beside this assembly. A 32-bit process loads the copy in
                // the assembly's own folder.
                if (IntPtr.Size != 4)
                {
                    path = Path.Combine(path, "x64");
                }
                path = Path.Combine(path, "Devart.TextCompareNative.dll");
                UnsafeNativeMethods.LoadLibraryW(path);
                libraryLoaded = true;
            }
        }

        private static volatile bool libraryLoaded;

        private static readonly object syncRoot = new object();
    }
}
