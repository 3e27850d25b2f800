using System;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// The COM library's calls (a new GUID, as the external compare tool's temporary file names take it); off Windows the runtime makes the GUID.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		[DllImport("ole32.dll", EntryPoint = "CoCreateGuid")]
		private static extern int NativeCoCreateGuid([In, Out] ref Guid guid);

		public static int CoCreateGuid(ref Guid guid)
		{
			if (OnWindows)
				return NativeCoCreateGuid(ref guid);
			guid = Guid.NewGuid();
			return 0;
		}
	}
}
