/*
 * Answers the debugger's questions about where, and in which program and thread, a bound
 * breakpoint resolved, using the original breakpoint request. Requested resolution fields are
 * translated into request fields, fetched from the request, and copied back. Program and thread
 * fall back to the values given at construction when the request does not supply them.
 */
using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
  public class VsDebugBreakpointResolution : IDebugBreakpointResolution2
  {
    IDebugBreakpointRequest2 request;
    IDebugProgram2 program;
    IDebugThread2 thread;

    public VsDebugBreakpointResolution(
      IDebugBreakpointRequest2 request, IDebugProgram2 program, IDebugThread2 thread)
    {
      this.request = request;
      this.program = program;
      this.thread = thread;
    }

    #region IDebugBreakpointResolution2 Members

    /// <summary>
    /// Keeps only the low 16 bits of the request's location type and passes the call's HRESULT
    /// through. Example: 0x00010003 yields 0x0003.
    /// </summary>
    public int GetBreakpointType(out uint pBPType)
    {
      uint wholeRequestType;
      int result = request.GetLocationType(out wholeRequestType);
      pBPType = wholeRequestType & 0xffff;
      return result;
    }

    /// <summary>
    /// Fills only pBPResolutionInfo[0], which the caller must supply. It always returns S_OK, and
    /// dwFields reports which members were actually set.
    /// </summary>
    public int GetResolutionInfo(uint dwFields, BP_RESOLUTION_INFO[] pBPResolutionInfo)
    {
      enum_BPERESI_FIELDS resfields = (enum_BPERESI_FIELDS)dwFields;

      // Each requested resolution field is mapped onto the matching request field, so only the
      // data that is needed is asked for.
      enum_BPREQI_FIELDS reqfields = 0;
      if ((resfields & enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION) != 0)
        reqfields |= enum_BPREQI_FIELDS.BPREQI_BPLOCATION;
      if ((resfields & enum_BPERESI_FIELDS.BPERESI_PROGRAM) != 0)
        reqfields |= enum_BPREQI_FIELDS.BPREQI_PROGRAM;
      if ((resfields & enum_BPERESI_FIELDS.BPERESI_THREAD) != 0)
        reqfields |= enum_BPREQI_FIELDS.BPREQI_THREAD;

      enum_BPERESI_FIELDS setFields = 0;
      BP_REQUEST_INFO[] info = new BP_REQUEST_INFO[] { new BP_REQUEST_INFO() };
      // If GetRequestInfo returns anything other than zero, nothing is filled in and dwFields ends
      // up zero.
      if (request.GetRequestInfo((uint)reqfields, info) == 0)
      {
        // From here on, reqfields holds the fields the request actually filled, not the ones asked
        // for.
        reqfields = (enum_BPREQI_FIELDS)info[0].dwFields;

        // Program and thread are reported whenever they are asked for, using the constructor's
        // values when the request left them out.
        if ((resfields & enum_BPERESI_FIELDS.BPERESI_PROGRAM) != 0)
        {
          setFields |= enum_BPERESI_FIELDS.BPERESI_PROGRAM;
          pBPResolutionInfo[0].pProgram = 
            ((reqfields & enum_BPREQI_FIELDS.BPREQI_PROGRAM) != 0 ? 
            info[0].pProgram : program);
        }
        if ((resfields & enum_BPERESI_FIELDS.BPERESI_THREAD) != 0)
        {
          setFields |= enum_BPERESI_FIELDS.BPERESI_THREAD;
          pBPResolutionInfo[0].pThread = 
            (((reqfields & enum_BPREQI_FIELDS.BPREQI_THREAD) != 0) ? 
            info[0].pThread : thread);
        }
        // The location is reported only when the request supplied one; otherwise BPRESLOCATION
        // stays unset.
        if ((resfields & enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION) != 0)
        {
          if ((reqfields & enum_BPREQI_FIELDS.BPREQI_BPLOCATION) != 0)
          {
            setFields |= enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION;

            // Uses the same low-16-bit masking as GetBreakpointType. The union members are copied
            // across, with the fourth narrowed from IntPtr through ToInt32.
            pBPResolutionInfo[0].bpResLocation.bpType =
              info[0].bpLocation.bpLocationType & 0xffff;
            pBPResolutionInfo[0].bpResLocation.unionmember1 = 
              info[0].bpLocation.unionmember1;
            pBPResolutionInfo[0].bpResLocation.unionmember2 =
              info[0].bpLocation.unionmember2;
            pBPResolutionInfo[0].bpResLocation.unionmember3 =
              info[0].bpLocation.unionmember3;
            pBPResolutionInfo[0].bpResLocation.unionmember4 =
              (uint)info[0].bpLocation.unionmember4.ToInt32();
          }
        }
      }
      // Also written when the request call failed, so in that case callers see no fields set.
      pBPResolutionInfo[0].dwFields = (uint)setFields;
      return VsDebugConstants.S_OK;
    }

    #endregion
  }
}
