/*
 * Reference-count tracing helpers whose calls are compiled only when LANGTRACE is defined.
 */
namespace Microsoft.VisualStudio.Package
{
    using System;    
	using System.Diagnostics;
	using System.Runtime.InteropServices;

	internal static class Tracing
	{
		[Conditional("LANGTRACE")]
		public static void TraceRef(Object obj, string msg)
		{
            if (obj == null)
                return;
			IntPtr pUnk = Marshal.GetIUnknownForObject(obj);
			obj = null;
			TraceRef(pUnk, msg);
			Marshal.Release(pUnk);
		}

		[Conditional("LANGTRACE")]
		public static void TraceRef(IntPtr pUnk, string msg)
		{
			GC.Collect();
			if (pUnk == IntPtr.Zero)
				return;
			// AddRef then Release returns the current count: with 3 references, AddRef makes 4 and
			// Release reports 3.
			Marshal.AddRef(pUnk);
			int refCount = Marshal.Release(pUnk);
			Trace.WriteLine(msg + ": 0x" + pUnk.ToString("x") + "(ref=" + refCount + ")");
		}
	}
}
