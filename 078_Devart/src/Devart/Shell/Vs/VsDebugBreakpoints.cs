/*
 * Debugger interop helpers for breakpoints. VSDebugErrorBreakpointResolution describes a
 * breakpoint request that could not be bound. It reads the request's location type and request
 * info and copies the program, thread and location into the caller's BP_ERROR_RESOLUTION_INFO,
 * using its stored program when the request reports none. It adds a fixed type and message.
 * VsDebugBreakpointEnumerator walks an ArrayList of breakpoints through both the bound and the
 * error breakpoint enumeration interfaces, using one cursor that Next, Skip and Reset move.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Collections;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs
{
  public class VSDebugErrorBreakpointResolution : IDebugErrorBreakpointResolution2, IDisposable
  {
    IDebugBreakpointRequest2 request;
    VsDebugProgram program;

    public VSDebugErrorBreakpointResolution(VsDebugProgram program, IDebugBreakpointRequest2 request)
    {
      this.request = request;
      this.program = program;
    }

    /// <summary>
    /// Keeps only the low 16 bits of the request's location type, so 0x00020001 becomes 0x0001; the
    /// request's HRESULT is returned unchanged.
    /// </summary>
    public int GetBreakpointType(out uint pBPType)
    {
      uint locType;
      int hr = request.GetLocationType(out locType);

      pBPType = locType & 0x0000ffffu;
      return hr;
    }

    /// <summary>
    /// Only element 0 of the output array is written, so the caller must pass at least one element.
    /// Its dwFields is cleared first and gets a bit for each field actually filled. The method
    /// returns S_OK even when the request info call fails; in that case only the type and message
    /// can be filled.
    /// </summary>
    public int GetResolutionInfo(uint dwFields, BP_ERROR_RESOLUTION_INFO[] pErrorResolutionInfo)
    {
      int hr;

      uint flags = 0;

      pErrorResolutionInfo[0].dwFields = 0;

      // The three requested output fields are translated into the matching request-info flags; the
      // first test assigns and the others OR into flags.
      if (((uint)dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION) != 0)
        flags = (uint)(enum_BPREQI_FIELDS.BPREQI_BPLOCATION);
      if (((uint)dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_PROGRAM) != 0)
        flags |= (uint)(enum_BPREQI_FIELDS.BPREQI_PROGRAM);
      if (((uint)dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_THREAD) != 0)
        flags |= (uint)(enum_BPREQI_FIELDS.BPREQI_THREAD);

      BP_REQUEST_INFO[] reqInfo = new BP_REQUEST_INFO[1];

      hr = request.GetRequestInfo(flags, reqInfo);

      // If request info fails, program, thread and location are left unfilled.
      if (hr == DebugDefinitions.S_OK)
      {
        if (((uint)enum_BPREQI_FIELDS.BPREQI_PROGRAM & (uint)reqInfo[0].dwFields) != 0)
        {
          pErrorResolutionInfo[0].pProgram = reqInfo[0].pProgram;
          pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_PROGRAM;
        }
        else
          if (program != null)
          {
            // Falls back to the stored program when the request did not report one.
            pErrorResolutionInfo[0].pProgram = program;
            pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_PROGRAM;
          }
        if (((uint)enum_BPREQI_FIELDS.BPREQI_THREAD & (uint)reqInfo[0].dwFields) != 0)
        {
          pErrorResolutionInfo[0].pThread = reqInfo[0].pThread;
          pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_THREAD;
        }
        else if (program != null)
        {
          // The stored program also stands in for the thread; this compiles only because
          // VsDebugProgram can be assigned to the thread field's type.
          pErrorResolutionInfo[0].pThread = program;
          pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_THREAD;
        }

        if (((uint)reqInfo[0].dwFields & (uint)enum_BPREQI_FIELDS.BPREQI_BPLOCATION) != 0)
        {
          // The location type is masked to the low 16 bits as in GetBreakpointType, and the four
          // union members are copied across; the fourth passes through int to fit the uint field.
          pErrorResolutionInfo[0].bpResLocation.bpType = (uint)reqInfo[0].bpLocation.bpLocationType & 0x0000ffff;
          pErrorResolutionInfo[0].bpResLocation.unionmember1 = reqInfo[0].bpLocation.unionmember1;
          pErrorResolutionInfo[0].bpResLocation.unionmember2 = reqInfo[0].bpLocation.unionmember2;
          pErrorResolutionInfo[0].bpResLocation.unionmember3 = reqInfo[0].bpLocation.unionmember3;
          pErrorResolutionInfo[0].bpResLocation.unionmember4 = (uint)(int)reqInfo[0].bpLocation.unionmember4;
          pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION;
        }
      }

      // Type and message are filled whenever they are asked for, whether or not request info
      // succeeded.
      if (((uint)dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_TYPE) != 0)
      {
        pErrorResolutionInfo[0].dwType = 0x07000001u;
        pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_TYPE;
      }

      if (((uint)dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_MESSAGE) != 0)
      {
        pErrorResolutionInfo[0].bstrMessage = "The breakpoint couldn't be set in current location.";
        pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_MESSAGE;
      }

      return DebugDefinitions.S_OK;
    }

    public void Dispose()
    {
      request = null;
      program = null;
    }
  }

  public class VsDebugBreakpointEnumerator : IEnumDebugBoundBreakpoints2, IEnumDebugErrorBreakpoints2, IDisposable
	{
    ArrayList breakpoints;
    /// <summary>
    /// A single index shared by both Next implementations, Skip and Reset, so calls through either
    /// interface on one instance advance the same position.
    /// </summary>
    uint current = 0;

    public VsDebugBreakpointEnumerator(ArrayList breakpoints)
		{
      this.breakpoints = breakpoints;
		}

    #region IEnumDebugBoundBreakpoints2 Members

    /// <summary>
    /// Both Clone methods return an enumerator over the same list object, with its cursor at 0
    /// rather than at this one's position.
    /// </summary>
    int IEnumDebugBoundBreakpoints2.Clone(out IEnumDebugBoundBreakpoints2 ppEnum)
    {
      ppEnum = new VsDebugBreakpointEnumerator(breakpoints);
      return DebugDefinitions.S_OK;
    }

    int IEnumDebugErrorBreakpoints2.Clone(out IEnumDebugErrorBreakpoints2 ppEnum)
    {
      ppEnum = new VsDebugBreakpointEnumerator(breakpoints);
      return DebugDefinitions.S_OK;
    }

    /// <summary>
    /// Returns E_FAIL once the cursor is at the end, after setting pceltFetched to 0. Otherwise it
    /// copies up to celt items, and any element that is not a bound breakpoint becomes null. For
    /// example, with 5 items, current 3 and celt 4, it copies 2, leaves current at 5 and returns
    /// S_FALSE; the next call returns E_FAIL.
    /// </summary>
    int IEnumDebugBoundBreakpoints2.Next(uint celt, IDebugBoundBreakpoint2[] rgelt, ref uint pceltFetched)
    {
      pceltFetched = 0;
      if (current >= breakpoints.Count)
        return DebugDefinitions.E_FAIL;

      uint check = 0;
      while (check < celt && current < breakpoints.Count)
      {
        rgelt[check] = breakpoints[(int)current] as IDebugBoundBreakpoint2;
        pceltFetched++;
        check++;
        current++;
      }
      if (pceltFetched != celt)
        return DebugDefinitions.S_FALSE;

      return DebugDefinitions.S_OK;
    }

    /// <summary>
    /// Same walk as the bound version, casting each element to an error breakpoint instead.
    /// </summary>
    int IEnumDebugErrorBreakpoints2.Next(uint celt, IDebugErrorBreakpoint2[] rgelt, ref uint pceltFetched)
    {
      pceltFetched = 0;
      if (current >= breakpoints.Count)
        return DebugDefinitions.E_FAIL;

      uint check = 0;
      while (check < celt && current < breakpoints.Count)
      {
        rgelt[check] = breakpoints[(int)current] as IDebugErrorBreakpoint2;
        pceltFetched++;
        check++;
        current++;
      }
      if (pceltFetched != celt)
        return DebugDefinitions.S_FALSE;

      return DebugDefinitions.S_OK;
    }

    #endregion

    /// <summary>
    /// Counts the whole list, whatever the cursor position.
    /// </summary>
    public int GetCount(out uint pcelt)
    {
      pcelt = (uint)breakpoints.Count;
      return DebugDefinitions.S_OK;
    }

    public int Reset()
    {
      current = 0;
      return DebugDefinitions.S_OK;
    }

    /// <summary>
    /// The cursor is clamped to Count when it reaches or passes the end, and S_FALSE is returned.
    /// For example, with 5 items and current 1, Skip(4) leaves current at 5 and returns S_FALSE.
    /// </summary>
    public int Skip(uint celt)
    {
      if (current >= breakpoints.Count)
        return DebugDefinitions.E_FAIL;

      current += celt;
      if (current >= breakpoints.Count)
      {
        current = (uint)breakpoints.Count;
        return DebugDefinitions.S_FALSE;
      }
      return DebugDefinitions.S_OK;
    }

    /// <summary>
    /// Drops only this instance's reference; clones keep their own reference to the same list.
    /// </summary>
    public void Dispose()
    {
      breakpoints = null;
    }
  }
}
