/*
 * Wraps an IBreakpoint as a Visual Studio bound breakpoint and keeps its state as a uint holding
 * an enum_BP_STATE value. Delete, Enable, GetBreakpointResolution and GetPendingBreakpoint return
 * E_FAIL once the state is BPS_DELETED. Delete forwards to the wrapped breakpoint, drops the
 * references through Dispose and only then marks the state deleted. The condition and hit-count
 * members return E_NOTIMPL.
 */
#region Using directives

using System;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Debugger.Interop;

using Devart.SytaTor.Vs;
using Devart.SytaTor;
using Devart.SytaTor.Utils;

#endregion

namespace Devart.SytaTor.Vs
{
	public class VsDebugBoundBreakpoint : IDebugBoundBreakpoint2, IDisposable
	{
		IDebugPendingBreakpoint2 pendingBP;
		IBreakpoint bp;
		VsDebugProgram program;
		uint state;

		/// <summary>
		/// The initial state is taken from the caller, such as the pending breakpoint's current
		/// state, rather than derived here.
		/// </summary>
		public VsDebugBoundBreakpoint(VsDebugProgram program, IDebugPendingBreakpoint2 pendingBP, IBreakpoint bp, IDebugBreakpointRequest2 requst, VsDebugEngine debugEngine, uint state)
		{
			this.pendingBP = pendingBP;
			this.bp = bp;
			this.program = program;
			this.state = state;
		}

		#region IDebugBoundBreakpoint2 Members

		public int Delete()
		{
			int result = VSConstants.E_FAIL;

			if (state != (uint) enum_BP_STATE.BPS_DELETED)
			{
				// The wrapped breakpoint must be deleted before Dispose nulls bp, or this call
				// would dereference null.
				bp.Delete();

				Dispose();
				// Set after Dispose, so later calls see BPS_DELETED and return E_FAIL without
				// touching the nulled fields.
				state = (uint) enum_BP_STATE.BPS_DELETED;
				result = VSConstants.S_OK;
			}

			return result;
		}

		public int Enable(int fEnable)
		{
			int result = VSConstants.E_FAIL;

			if (state != (uint) enum_BP_STATE.BPS_DELETED)
			{
				bool enabled = fEnable == 0 ? false: true;
				// Enabled is written only when it differs, but the local state below is updated
				// either way.
				if (enabled != bp.Enabled)
					bp.Enabled = enabled;

				state = (uint)(fEnable != 0 ? enum_BP_STATE.BPS_ENABLED : enum_BP_STATE.BPS_DISABLED);
				result = VSConstants.S_OK;
			}

			return result;
		}

		public int GetBreakpointResolution(out IDebugBreakpointResolution2 ppBPResolution)
		{
			ppBPResolution = null;
			int result = VSConstants.E_FAIL;

			if (state != (uint) enum_BP_STATE.BPS_DELETED)
			{
				IDebugBreakpointRequest2 bpRequest;
				// A new resolution is built on each call from the pending breakpoint's request,
				// not cached.
				pendingBP.GetBreakpointRequest(out bpRequest);
				ppBPResolution = new VsDebugBreakpointResolution(program, bpRequest);
				result = VSConstants.S_OK;
			}

			return result;
		}

		public int GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBreakpoint)
		{
			ppPendingBreakpoint = null;
			int result = VSConstants.E_FAIL;

			if (state != (uint) enum_BP_STATE.BPS_DELETED)
			{
				ppPendingBreakpoint = pendingBP;
				result = VSConstants.S_OK;
			}

			return result;
		}

		public int GetState(out uint pState)
		{
			// Works even after deletion, so callers can still read BPS_DELETED.
			pState = state;
			return VSConstants.S_OK;
		}

		public int SetCondition(BP_CONDITION bpCondition)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int GetHitCount(out uint pdwHitCount)
		{
			pdwHitCount = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int SetHitCount(uint dwHitCount)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int SetPassCount(BP_PASSCOUNT bpPassCount)
		{
			return VSConstants.E_NOTIMPL;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			pendingBP = null;
			bp = null;
			program = null;
		}

		#endregion
	}
}
