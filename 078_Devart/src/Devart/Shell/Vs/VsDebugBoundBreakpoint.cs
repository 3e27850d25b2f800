/*
 * Represents a breakpoint bound from a VsDebugPendingBreakpoint and keeps its own BP state. After
 * Delete sets the state to deleted, Delete, Enable and GetBreakpointResolution return
 * E_BP_DELETED, while GetState and GetPendingBreakpoint still answer. Enabling forwards the flag
 * to the pending breakpoint's real breakpoint. Resolutions are built from the pending breakpoint's
 * request, its program and that program's current thread. Hit counts, conditions and pass counts
 * are reported as not implemented.
 */
using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
  public class VsDebugBoundBreakpoint : IDebugBoundBreakpoint2
  {
    VsDebugPendingBreakpoint pendingBreakpoint;
    enum_BP_STATE state;

    public VsDebugBoundBreakpoint(
      VsDebugPendingBreakpoint pendingBP, enum_BP_STATE state)
    {
      this.pendingBreakpoint = pendingBP;
      this.state = state;
    }

    #region IDebugBoundBreakpoint2 Members

    /// <summary>
    /// A second Delete fails with E_BP_DELETED. Only the local state changes here; the real
    /// breakpoint is left as it was.
    /// </summary>
    public int Delete()
    {
      if (state == enum_BP_STATE.BPS_DELETED)
        return VsDebugConstants.E_BP_DELETED;

      state = enum_BP_STATE.BPS_DELETED;
      return VsDebugConstants.S_OK;
    }

    /// <summary>
    /// Any nonzero fEnable counts as true, following the COM BOOL convention.
    /// </summary>
    public int Enable(int fEnable)
    {
      if (state == enum_BP_STATE.BPS_DELETED)
        return VsDebugConstants.E_BP_DELETED;

      bool ienable = (fEnable != 0);
      pendingBreakpoint.RealBreakpoint.Enabled = ienable;
      state = (ienable ? enum_BP_STATE.BPS_ENABLED : enum_BP_STATE.BPS_DISABLED);

      return VsDebugConstants.S_OK;
    }

    /// <summary>
    /// Builds a new resolution object on each call from the pending breakpoint's request.
    /// </summary>
    public int GetBreakpointResolution(out IDebugBreakpointResolution2 ppBPResolution)
    {
      if (state == enum_BP_STATE.BPS_DELETED)
      {
        ppBPResolution = null;
        return VsDebugConstants.E_BP_DELETED;
      }

      IDebugBreakpointRequest2 request;
      pendingBreakpoint.GetBreakpointRequest(out request);
      ppBPResolution = 
        new VsDebugBreakpointResolution(request, pendingBreakpoint.Program, 
        pendingBreakpoint.Program.DebugThread);
      return VsDebugConstants.S_OK;
    }

    public int GetHitCount(out uint pdwHitCount)
    {
      pdwHitCount = 0;
      return VsDebugConstants.E_NOTIMPL;
    }

    public int GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBreakpoint)
    {
      ppPendingBreakpoint = pendingBreakpoint;
      return VsDebugConstants.S_OK;
    }

    /// <summary>
    /// The enum value is returned as is, including BPS_DELETED after Delete.
    /// </summary>
    public int GetState(out uint pState)
    {
      pState = (uint)state;
      return VsDebugConstants.S_OK;
    }

    public int SetCondition(BP_CONDITION bpCondition)
    {
      return VsDebugConstants.E_NOTIMPL;
    }

    public int SetHitCount(uint dwHitCount)
    {
      return VsDebugConstants.E_NOTIMPL;
    }

    public int SetPassCount(BP_PASSCOUNT bpPassCount)
    {
      return VsDebugConstants.E_NOTIMPL;
    }

    #endregion
  }
}
