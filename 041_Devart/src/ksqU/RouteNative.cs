/*
 * Wraps two entry points of a native library that fill one row of the route grid. Each wrapper
 * first makes sure the library is loaded. On first use it is loaded from an x64 or x86 subfolder
 * next to the executing assembly, before any native call is made.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using Devart.Interop.Win32;

namespace ksqU
{
	internal static class RouteNative
	{
		static volatile bool loaded;

		private static readonly object syncRoot = new Object();

		[DllImport("Devart.SytaTor.TextCompareNative.dll", EntryPoint = "GetSimpleRouteNative", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, ExactSpelling = true)]
		static extern int GetSimpleRouteNative(int value, IntPtr target, IntPtr previous, IntPtr current, int length, IntPtr result);

		[DllImport("Devart.SytaTor.TextCompareNative.dll", EntryPoint = "GetSimilarRouteNative", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, ExactSpelling = true)]
		static extern int GetSimilarRouteNative(IntPtr item, IntPtr target, IntPtr previous, IntPtr current, int length, int skipLast, IntPtr result);

		public static int GetSimpleRoute(int value, IntPtr target, IntPtr previous, IntPtr current, int length, IntPtr result)
		{
			EnsureLoaded();
			return GetSimpleRouteNative(value, target, previous, current, length, result);
		}
		
		public static int GetSimilarRoute(IntPtr item, IntPtr target, IntPtr previous, IntPtr current, int length, int skipLast, IntPtr result)
		{
			EnsureLoaded();
			return GetSimilarRouteNative(item, target, previous, current, length, skipLast, result);
		}

		private static void EnsureLoaded()
		{
			if (loaded)
			{
				return;
			}

			// The volatile flag lets later calls return without taking the lock, and the second
			// check inside the lock stops two threads from both loading the library.
			lock (syncRoot)
			{
				if (loaded)
				{
					return;
				}

				var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				// The subfolder follows the bitness of the process, not of the operating system.
				var arch = Environment.Is64BitProcess ? "x64" : "x86";

				var path = Path.Combine(folder, arch, "Devart.SytaTor.TextCompareNative.dll");

				Kernel32.LoadLibrary(path);

				loaded = true;
			}
		}
	}
}
