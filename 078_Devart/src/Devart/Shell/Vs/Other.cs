/*
 * Exposes lists of debugger objects through the COM enumerator interfaces the debugger asks for.
 * Each class only forwards its list to a base constructor and declares the matching IEnumDebug
 * interface; since none adds members, the base type must supply every interface method.
 */
using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
	internal class VsThreadsEnumerator : YX.lXD<IDebugThread2, IEnumDebugThreads2>, IEnumDebugThreads2
	{
		public VsThreadsEnumerator(System.Collections.Generic.IList<IDebugThread2> container)
			: base(container)
		{
		}
	}

	#region object VsPropertyInfoEnumerator : IEnumDebugPropertyInfo2
	/// <summary>
	/// This one derives from YX.kX1 rather than YX.lXD, with DEBUG_PROPERTY_INFO as its element
	/// type.
	/// </summary>
	internal class VsPropertyInfoEnumerator : YX.kX1<DEBUG_PROPERTY_INFO, IEnumDebugPropertyInfo2>, IEnumDebugPropertyInfo2
	{
		public VsPropertyInfoEnumerator(System.Collections.Generic.IList<DEBUG_PROPERTY_INFO> container)
			: base(container)
		{
		}
	}
	#endregion

	internal class VsErrorBreakpointsEnumerator : YX.lXD<IDebugErrorBreakpoint2, IEnumDebugErrorBreakpoints2>, IEnumDebugErrorBreakpoints2
	{
		public VsErrorBreakpointsEnumerator(System.Collections.Generic.IList<IDebugErrorBreakpoint2> container)
			: base(container)
		{
		}
	}

	internal class VsBoundBreakpointsEnumerator : YX.lXD<IDebugBoundBreakpoint2, IEnumDebugBoundBreakpoints2>, IEnumDebugBoundBreakpoints2
	{
		public VsBoundBreakpointsEnumerator(System.Collections.Generic.IList<IDebugBoundBreakpoint2> container)
			: base(container)
		{
		}
	}

	internal class VsProgramsEnumerator : YX.lXD<IDebugProgram2, IEnumDebugPrograms2>, IEnumDebugPrograms2
	{
		public VsProgramsEnumerator(System.Collections.Generic.IList<IDebugProgram2> container)
			: base(container)
		{
		}
	}
}
