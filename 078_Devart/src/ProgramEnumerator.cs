/*
 * Typed COM enumerators for the debugger interop interfaces. Each class pairs an element type with
 * its enumerator interface and passes the given list straight to a generic base class, so all
 * enumeration behaviour comes from that base. Only the property-info enumerator derives from
 * BaseEnumeratorOut, and the rest derive from BaseEnumeratorRef.
 */
using Devart.Shell.Vs;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Collections;

internal class ModuleEnumerator : BaseEnumeratorRef<IDebugModule2, IEnumDebugModules2>, IEnumDebugModules2
{
	public ModuleEnumerator(IList<IDebugModule2> list)
		: base(list)
	{
	}
}

internal class FrameInfoEnumerator : BaseEnumeratorRef<FRAMEINFO, IEnumDebugFrameInfo2>, IEnumDebugFrameInfo2
{
	public FrameInfoEnumerator(IList<FRAMEINFO> list)
		: base(list)
	{
	}
}

internal class ThreadEnumerator : BaseEnumeratorRef<IDebugThread2, IEnumDebugThreads2>, IEnumDebugThreads2
{
	public ThreadEnumerator(IList<IDebugThread2> list)
		: base(list)
	{
	}
}

internal class PropertyInfoEnumerator : BaseEnumeratorOut<DEBUG_PROPERTY_INFO, IEnumDebugPropertyInfo2>, IEnumDebugPropertyInfo2
{
	public PropertyInfoEnumerator(IList<DEBUG_PROPERTY_INFO> list)
		: base(list)
	{
	}
}

internal class ErrorBreakpointEnumerator : BaseEnumeratorRef<IDebugErrorBreakpoint2, IEnumDebugErrorBreakpoints2>, IEnumDebugErrorBreakpoints2
{
	public ErrorBreakpointEnumerator(IList<IDebugErrorBreakpoint2> list)
		: base(list)
	{
	}
}

internal class BoundBreakpointEnumerator : BaseEnumeratorRef<IDebugBoundBreakpoint2, IEnumDebugBoundBreakpoints2>, IEnumDebugBoundBreakpoints2
{
	public BoundBreakpointEnumerator(IList<IDebugBoundBreakpoint2> list)
		: base(list)
	{
	}
}

internal class ProgramEnumerator: BaseEnumeratorRef<IDebugProgram2, IEnumDebugPrograms2>, IEnumDebugPrograms2
{
	public ProgramEnumerator(IList<IDebugProgram2> list)
		: base(list)
	{
	}
}
