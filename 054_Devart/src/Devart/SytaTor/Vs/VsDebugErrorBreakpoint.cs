/*
 * Represents a breakpoint that failed to bind and holds its pending breakpoint, request and
 * program. GetBreakpointResolution builds a new VSDebugErrorBreakpointResolution from the request
 * and program on each call. After Dispose, GetPendingBreakpoint hands out null.
 */
#region Using directives

using System;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Debugger.Interop;

using Devart.SytaTor;
using Devart.SytaTor.Vs;

#endregion

namespace Devart.SytaTor.Vs
{
	public class VsDebugErrorBreakpoint : IDebugErrorBreakpoint2, IDisposable
	{
		private IDebugPendingBreakpoint2 pendingBP;
		private IDebugBreakpointRequest2 request;
		private VsDebugProgram program;

		public VsDebugErrorBreakpoint(VsDebugProgram program, IDebugPendingBreakpoint2 pendingBP, IDebugBreakpointRequest2 request)
		{
			this.pendingBP = pendingBP;
			this.request = request;
			this.program = program;
		}

		#region IDebugErrorBreakpoint2 Members

		public int GetBreakpointResolution(out IDebugErrorBreakpointResolution2 ppErrorResolution)
		{
			ppErrorResolution = new VSDebugErrorBreakpointResolution(program,request);
			return VSConstants.S_OK;
		}

		public int GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBreakpoint)
		{
			ppPendingBreakpoint = pendingBP;
			return VSConstants.S_OK;
		}

		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			pendingBP = null;
			request = null;
			program = null;
		}

		#endregion
	}
}
