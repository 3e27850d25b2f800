/*
 * Forwards two route computations to TextCompareNative.dll through P/Invoke with the Cdecl
 * convention. All buffers are passed as raw pointers that callers must allocate and keep valid for
 * the duration of the call. Before each call, Load maps the library from the folder of the
 * executing assembly, or from its x64 subfolder in a 64-bit process, so the later binding by file
 * name can use the module already in the process.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Common;

internal static class NativeRouter
{
	private const string NativeLibraryName = "TextCompareNative.dll";

	[DllImport(NativeLibraryName, EntryPoint = "GetSimpleRouteNative", ExactSpelling = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
	private static extern int GetSimpleRouteNative(
		int longTest,
		IntPtr longCommands,
		IntPtr shortOriginals,
		IntPtr longModifieds,
		int shortCommandCount,
		IntPtr shortCommands);

	[DllImport(NativeLibraryName, EntryPoint = "GetSimilarRouteNative", ExactSpelling = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
	private static extern int GetSimilarRouteNative(
		IntPtr longCommands,
		IntPtr shortOriginals,
		IntPtr longModifieds,
		IntPtr shortModifieds,
		int longCommandCount,
		int shortCommandCount,
		IntPtr shortCommands);

	private static bool loaded;

	public static int GetSimpleRoute(
		int longTest,
		IntPtr longCommands,
		IntPtr shortOriginals,
		IntPtr longModifieds,
		int shortCommandCount,
		IntPtr shortCommands)
	{
		Load();
		return GetSimpleRouteNative(
			longTest,
			longCommands,
			shortOriginals,
			longModifieds,
			shortCommandCount,
			shortCommands
			);
	}

	public static int GetSimilarRoute(
		IntPtr longCommands,
		IntPtr shortOriginals,
		IntPtr longModifieds,
		IntPtr shortModifieds,
		int longCommandCount,
		int shortCommandCount,
		IntPtr shortCommands)
	{
		Load();
		return GetSimilarRouteNative(
			longCommands,
			shortOriginals,
			longModifieds,
			shortModifieds,
			longCommandCount,
			shortCommandCount,
			shortCommands
			);
	}

	private static void Load()
	{
		if (loaded)
			return;
		string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
		// IntPtr.Size is 8 in a 64-bit process, which needs the x64 build of the library.
		if (IntPtr.Size != 4)
			path = System.IO.Path.Combine(path, "x64");
		path = System.IO.Path.Combine(path, NativeLibraryName);
		// The path is copied to unmanaged UTF-16 memory for LoadLibraryW and freed in finally,
		// even if the call throws.
		IntPtr pathPtr = Marshal.StringToHGlobalUni(path);
		try
		{
			UnsafeNativeMethods.LoadLibraryW(pathPtr);
		}
		finally
		{
			Marshal.FreeHGlobal(pathPtr);
		}
		loaded = true;
	}
}
