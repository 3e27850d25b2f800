/*
 * Describes where a breakpoint resolved by reading back the original breakpoint request.
 * GetBreakpointType masks the request's location type. GetResolutionInfo maps the requested
 * resolution fields onto request fields, queries the request once and copies back what it
 * supplies. When the request lacks a program or a thread, the owning VsDebugProgram fills both
 * slots, so the same object serves as program and as thread.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.SytaTor.Vs;
using Devart.SytaTor;

namespace Devart.SytaTor.Vs
{
	public class VsDebugBreakpointResolution : IDebugBreakpointResolution2, IDisposable
	{
		private IDebugBreakpointRequest2 request;
		private VsDebugProgram program;

		public VsDebugBreakpointResolution(VsDebugProgram program,IDebugBreakpointRequest2 request)
		{
			this.request = request;
			this.program = program;
		}

		#region IDebugBreakpointResolution2 Members

		public int GetBreakpointType(out uint pBPType)
		{
			uint localType;

			int returnVal = request.GetLocationType(out localType);
			// Keeps only the low 16 bits of the location type, e.g. 0x00010004 becomes 0x0004.
			pBPType = localType & 0xFFFF;

			return returnVal;
		}

		public int GetResolutionInfo(uint dwFields, BP_RESOLUTION_INFO[] pBPResolutionInfo)
		{
			int Result;
			uint ReqFields = 0;
			// Cleared first so the output flags list only the fields filled below;
			// pBPResolutionInfo must have at least one element.
			pBPResolutionInfo[0].dwFields = 0;

			// Each requested BPRESI flag is translated to the matching BPREQI flag, so the request
			// is asked only for what is needed.
			if ((dwFields & (uint)enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION) != 0)
				ReqFields |= (uint)enum_BPREQI_FIELDS.BPREQI_BPLOCATION;
			if ((dwFields & (uint)enum_BPRESI_FIELDS.BPRESI_PROGRAM) != 0)
				ReqFields |= (uint)enum_BPREQI_FIELDS.BPREQI_PROGRAM;
			if ((dwFields & (uint)enum_BPRESI_FIELDS.BPRESI_THREAD) != 0)
				ReqFields |= (uint)enum_BPREQI_FIELDS.BPREQI_THREAD;

			BP_REQUEST_INFO[] ReqInfo = new BP_REQUEST_INFO[1];
			Result = request.GetRequestInfo(ReqFields, ReqInfo);
			// If the request query fails, the method still returns S_OK with dwFields left at
			// zero, so callers see no filled fields.
			if (Result == VSConstants.S_OK)
			{
				if ((ReqInfo[0].dwFields & (uint)enum_BPREQI_FIELDS.BPREQI_PROGRAM) != 0)
				{
					pBPResolutionInfo[0].pProgram = ReqInfo[0].pProgram;
					pBPResolutionInfo[0].dwFields |= (uint)enum_BPRESI_FIELDS.BPRESI_PROGRAM;
				}
				else if (program != null)
				{
					pBPResolutionInfo[0].pProgram = program;
					pBPResolutionInfo[0].dwFields |= (uint)enum_BPRESI_FIELDS.BPRESI_PROGRAM;
				}

				if ((ReqInfo[0].dwFields & (uint)enum_BPREQI_FIELDS.BPREQI_THREAD) != 0)
				{
					pBPResolutionInfo[0].pThread = ReqInfo[0].pThread;
					pBPResolutionInfo[0].dwFields |= (uint)enum_BPRESI_FIELDS.BPRESI_THREAD;
				}
				else if (program != null)
				{
					// The program object is stored as the thread too, which requires
					// VsDebugProgram to implement the thread interface as well.
					pBPResolutionInfo[0].pThread = program;
					pBPResolutionInfo[0].dwFields |= (uint)enum_BPRESI_FIELDS.BPRESI_THREAD;
				}

				if ((ReqInfo[0].dwFields & (uint)enum_BPREQI_FIELDS.BPREQI_BPLOCATION) != 0)
				{
					// The location type is masked to 16 bits as in GetBreakpointType; the first
					// three union members are copied unchanged.
					pBPResolutionInfo[0].bpResLocation.bpType = ReqInfo[0].bpLocation.bpLocationType & 0xFFFF;
					pBPResolutionInfo[0].bpResLocation.unionmember1 = ReqInfo[0].bpLocation.unionmember1;
					pBPResolutionInfo[0].bpResLocation.unionmember2 = ReqInfo[0].bpLocation.unionmember2;
					pBPResolutionInfo[0].bpResLocation.unionmember3 = ReqInfo[0].bpLocation.unionmember3;
					// The fourth union member is converted through int to uint before it is
					// stored.
					pBPResolutionInfo[0].bpResLocation.unionmember4 = (uint)(int)ReqInfo[0].bpLocation.unionmember4;
					pBPResolutionInfo[0].dwFields |= (uint)enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION;
				}
			}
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
