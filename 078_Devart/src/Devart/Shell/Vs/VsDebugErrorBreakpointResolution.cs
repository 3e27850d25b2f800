/*
 * Describes a breakpoint request that could not be bound, answering each query by reading back the
 * original IDebugBreakpointRequest2. The breakpoint type comes from the request's location type.
 * GetResolutionInfo translates the caller's requested resolution fields into request-info fields
 * and copies whatever the request supplies. Where the request gives no program or thread, it falls
 * back to the ones passed to the constructor.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell.SystemTypes;

namespace Devart.Shell.Vs
{
    public class VsDebugErrorBreakpointResolution : IDebugErrorBreakpointResolution2
    {
        private IDebugBreakpointRequest2 m_Request;
        private IDebugProgram2 m_Program;
        private IDebugThread2 m_Thread;

        public VsDebugErrorBreakpointResolution(IDebugBreakpointRequest2 request, IDebugProgram2 program, IDebugThread2 thread)
        {
            m_Request = request;
            m_Program = program;
            m_Thread = thread;
        }

        public int GetBreakpointType(out uint pBPType)
        {
            uint gotLocationType;
            int hr = m_Request.GetLocationType(out gotLocationType);

            // Keeps only the low 16 bits of the location type, e.g. 0x00120005 becomes 0x0005; the
            // request's result code is returned unchanged.
            pBPType = gotLocationType & 0xFFFFu;

            return hr;
        }

        public int GetResolutionInfo(uint dwFields, BP_ERROR_RESOLUTION_INFO[] pErrorResolutionInfo)
        {
            enum_BPRESI_FIELDS fields = (enum_BPRESI_FIELDS)dwFields;
            // Each requested resolution field asks for its counterpart on the request: location
            // for location, program for program, thread for thread.
            enum_BPREQI_FIELDS requestedRequestInfoFields = 0;
            if ((fields & enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION) != 0)
                requestedRequestInfoFields |= enum_BPREQI_FIELDS.BPREQI_BPLOCATION;

            if ((fields & enum_BPRESI_FIELDS.BPRESI_PROGRAM) != 0)
                requestedRequestInfoFields |= enum_BPREQI_FIELDS.BPREQI_PROGRAM;

            if ((fields & enum_BPRESI_FIELDS.BPRESI_THREAD) != 0)
                requestedRequestInfoFields |= enum_BPREQI_FIELDS.BPREQI_THREAD;

            enum_BPRESI_FIELDS filledResolutionInfoFields = 0;

            BP_REQUEST_INFO[] reqInfo = new BP_REQUEST_INFO[1];
            // If the request query fails nothing is filled and dwFields ends as 0, yet the method
            // still returns S_OK.
            if (m_Request.GetRequestInfo((uint)requestedRequestInfoFields, reqInfo) == VSConstants.S_OK)
            {
                enum_BPREQI_FIELDS filledRequestInfoFields = (enum_BPREQI_FIELDS)reqInfo[0].dwFields;

                // Program and thread are always marked filled when asked for, taking the request's
                // value if it supplied one and the stored one otherwise.
                if ((fields & enum_BPRESI_FIELDS.BPRESI_PROGRAM) != 0)
                {
                    filledResolutionInfoFields |= enum_BPRESI_FIELDS.BPRESI_PROGRAM;
                    pErrorResolutionInfo[0].pProgram = (filledRequestInfoFields & enum_BPREQI_FIELDS.BPREQI_PROGRAM) != 0 ? reqInfo[0].pProgram : m_Program;
                }

                if ((fields & enum_BPRESI_FIELDS.BPRESI_THREAD) != 0)
                {
                    filledResolutionInfoFields |= enum_BPRESI_FIELDS.BPRESI_THREAD;
                    pErrorResolutionInfo[0].pThread = (filledRequestInfoFields & enum_BPREQI_FIELDS.BPREQI_THREAD) != 0 ? reqInfo[0].pThread : m_Thread;
                }

                // The location has no fallback, so it is filled only when the request actually
                // returned one.
                if ((fields & enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION) != 0 && (filledRequestInfoFields & enum_BPREQI_FIELDS.BPREQI_BPLOCATION) != 0)
                {
                    filledResolutionInfoFields |= enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION;
                    pErrorResolutionInfo[0].bpResLocation.bpType = reqInfo[0].bpLocation.bpLocationType & 0xFFFFu;
                    pErrorResolutionInfo[0].bpResLocation.unionmember1 = reqInfo[0].bpLocation.unionmember1;
                    pErrorResolutionInfo[0].bpResLocation.unionmember2 = reqInfo[0].bpLocation.unionmember2;
                    pErrorResolutionInfo[0].bpResLocation.unionmember3 = reqInfo[0].bpLocation.unionmember3;
                    // The pointer-sized fourth member is converted through int before being stored
                    // as uint.
                    pErrorResolutionInfo[0].bpResLocation.unionmember4 = (uint)(int)reqInfo[0].bpLocation.unionmember4;
                }
            }

            // Only element 0 is written, so the caller's array needs at least one element.
            pErrorResolutionInfo[0].dwFields = (uint)filledResolutionInfoFields;

            return VSConstants.S_OK;
        }
    }
}
