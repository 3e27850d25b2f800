/*
 * Reports where a breakpoint could not be bound, and why, working much like the bound resolution.
 * Requested fields are mapped to request fields, the request is queried once, and program, thread
 * and location are copied from it. The owning program fills in a missing program or thread. A
 * fixed warning type and a fixed message are added whenever they are requested, whether or not the
 * request query succeeded.
 */
using System;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Debugger.Interop;

using Devart.SytaTor.Vs;
using Devart.SytaTor;
using Devart.SytaTor.Utils;


namespace Devart.SytaTor.Vs
{
	public class VSDebugErrorBreakpointResolution : IDebugErrorBreakpointResolution2, IDisposable
	{
		private IDebugBreakpointRequest2 request;
		private VsDebugProgram program;

		public VSDebugErrorBreakpointResolution(VsDebugProgram program, IDebugBreakpointRequest2 request)
		{
			this.request = request;
			this.program = program;
		}

		#region IDebugErrorBreakpointResolution2 Members

		public int GetBreakpointType(out uint pBPType)
		{
			uint localType;
			int returnVal = request.GetLocationType(out localType);
			pBPType = localType & 0xFFFF;
			return returnVal;
		}

		public int GetResolutionInfo(uint dwFields, BP_ERROR_RESOLUTION_INFO[] pErrorResolutionInfo)
		{
			int result;
			uint reqFields = 0;
			// Reset first so the output flags match exactly the fields set below;
			// pErrorResolutionInfo needs at least one element.
			pErrorResolutionInfo[0].dwFields = 0;

			if ((dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION) != 0)
				reqFields |= (uint)enum_BPREQI_FIELDS.BPREQI_BPLOCATION;
			if ((dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_PROGRAM) != 0)
				reqFields |= (uint)enum_BPREQI_FIELDS.BPREQI_PROGRAM;
			if ((dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_THREAD) != 0)
				reqFields |= (uint)enum_BPREQI_FIELDS.BPREQI_THREAD;

			BP_REQUEST_INFO[] reqInfo = new BP_REQUEST_INFO[1];
			// Location, program and thread come only from this query; if it fails they stay unset,
			// but type and message below are still filled.
			result = request.GetRequestInfo(reqFields, reqInfo);

			if (result == VSConstants.S_OK)
			{
				if ((reqInfo[0].dwFields & (uint)enum_BPREQI_FIELDS.BPREQI_PROGRAM) != 0)
				{
					pErrorResolutionInfo[0].pProgram = reqInfo[0].pProgram;
					pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_PROGRAM;
				}
				else if (program != null)
				{
					pErrorResolutionInfo[0].pProgram = program;
					pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_PROGRAM;
				}

				if ((reqInfo[0].dwFields & (uint)enum_BPREQI_FIELDS.BPREQI_THREAD) != 0)
				{
					pErrorResolutionInfo[0].pThread = reqInfo[0].pThread;
					pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_THREAD;
				}
				else if (program != null)
				{
					// The program object doubles as the thread when the request names none.
					pErrorResolutionInfo[0].pThread = program;
					pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_THREAD;
				}

				if ((reqInfo[0].dwFields & (uint)enum_BPREQI_FIELDS.BPREQI_BPLOCATION) != 0)
				{
					// The low 16 bits of the location type become the resolution type, as in
					// GetBreakpointType.
					pErrorResolutionInfo[0].bpResLocation.bpType = reqInfo[0].bpLocation.bpLocationType & 0xFFFF;
					pErrorResolutionInfo[0].bpResLocation.unionmember1 = reqInfo[0].bpLocation.unionmember1;
					pErrorResolutionInfo[0].bpResLocation.unionmember2 = reqInfo[0].bpLocation.unionmember2;
					pErrorResolutionInfo[0].bpResLocation.unionmember3 = reqInfo[0].bpLocation.unionmember3;
					// The fourth union member is converted through int to uint before it is
					// stored.
					pErrorResolutionInfo[0].bpResLocation.unionmember4 = (uint)(int)reqInfo[0].bpLocation.unionmember4;
					pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_BPRESLOCATION;
				}
			}

			// Type and message do not depend on the request, so they are set whenever they are
			// asked for, even after a failed GetRequestInfo.
			if ((dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_TYPE) != 0)
			{
				pErrorResolutionInfo[0].dwType = (uint)enum_BP_ERROR_TYPE.BPET_GENERAL_WARNING;
				pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_TYPE;
			}

			if ((dwFields & (uint)enum_BPERESI_FIELDS.BPERESI_MSG) != 0)
			{
				pErrorResolutionInfo[0].bstrMessage = "The breakpoint couldn't be set in current location.";
				pErrorResolutionInfo[0].dwFields |= (uint)enum_BPERESI_FIELDS.BPERESI_MSG;
			}

			// Always S_OK; callers must check dwFields to learn which values were filled.
			return VSConstants.S_OK;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			request = null;
			program = null;
		}

		#endregion
	}
}
