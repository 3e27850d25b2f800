/*
 * Turns a Visual Studio breakpoint request into a breakpoint created by the debug engine and
 * tracks the pending state. The constructor accepts only file-and-line requests: it reads the file
 * name and start position from the request's document position, finds the open document and asks
 * the engine to create an IBreakpoint, throwing if any step fails. Bind sorts that breakpoint into
 * a bound or an error wrapper and raises the matching engine event. Enable, Delete and the
 * enumerators then work on those lists. Each debugger interface member except GetBreakpointRequest
 * and GetState returns E_FAIL once the state is PBPS_DELETED.
 */
#region Using directives

using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections;
using System.Runtime.InteropServices;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Drawing;
using EnvDTE;

#endregion

namespace Devart.SytaTor.Vs
{
	public class VsDebugPendingBreakpoint : IDebugPendingBreakpoint2, IDisposable
	{
		private VsDebugEngine debugEngine;
		private IDebugBreakpointRequest2 bpRequest;
		/// <summary>
		/// Starts as the default struct, so state and flags stay zero until Enable, Virtualize or
		/// Delete changes them.
		/// </summary>
		private PENDING_BP_STATE_INFO stateInfo;
		private IBreakpoint bp;
		/// <summary>
		/// Bound and error wrappers accumulate across Bind calls; enumerators receive these same
		/// list objects, not copies.
		/// </summary>
		private ArrayList boundBreakpoints;
		private ArrayList errorBreakpoints;

		public VsDebugPendingBreakpoint(VsDebugEngine engine, IDebugBreakpointRequest2 bpRequest)
		{
			debugEngine = engine;
			this.bpRequest = bpRequest;

			int result;
			uint locType;
			enum_BP_LOCATION_TYPE supportLocType = enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE;
			BP_REQUEST_INFO[] bpReqInfo = new BP_REQUEST_INFO[1];

			result = this.bpRequest.GetLocationType(out locType);
			// Only BPLT_CODE_FILE_LINE requests are supported; any other type, or a failed query,
			// makes construction throw.
			if (result != VSConstants.S_OK || locType != (uint) supportLocType)
			{
				throw new Exception("PBP: Invalid breakpoint type or location type!");
			}
			result = this.bpRequest.GetRequestInfo((uint) enum_BPREQI_FIELDS.BPREQI_BPLOCATION, bpReqInfo);
			if (result != VSConstants.S_OK)
			{
				throw new Exception("PBP: Couldn't retrieve BP request info!");
			}

			if ((bpReqInfo[0].dwFields & (uint) enum_BPREQI_FIELDS.BPREQI_BPLOCATION) == 0)
			{
				throw new Exception("PBP: There is no 'Location' field in the request!");
			}
			// The location inside the request must carry the same type that GetLocationType
			// reported.
			if (bpReqInfo[0].bpLocation.bpLocationType != locType)
			{
				throw new Exception("PBP: Invalid breakpoint type or location type!");
			}

			string name = Marshal.PtrToStringUni(bpReqInfo[0].bpLocation.unionmember1);
			// unionmember2 holds an interface pointer to the document position; it is released
			// after wrapping, since the runtime wrapper holds its own reference.
			IDebugDocumentPosition2 docPos = Marshal.GetObjectForIUnknown(bpReqInfo[0].bpLocation.unionmember2) as IDebugDocumentPosition2;
			Marshal.Release(bpReqInfo[0].bpLocation.unionmember2);
			string fileName = String.Empty;

			result = docPos.GetFileName(out fileName);
			if (result != VSConstants.S_OK)
			{
				throw new Exception("PBP: Couldn't retrieve document moniker!");
			}

			// The document must already be known to the document manager; if
			// ServiceManager.Documents is not a VsDocumentManager, the cast throws.
			IDocument doc = ((VsDocumentManager)ServiceManager.Documents).FindDocument(fileName);
			if (doc == null)
			{
				throw new Exception("PBP: Document was not found!");
			}

			TEXT_POSITION[] begin = new TEXT_POSITION[1];
			TEXT_POSITION[] end = new TEXT_POSITION[1];
			// Only the begin position is used below.
			result = docPos.GetRange(begin, end);

			if (result != VSConstants.S_OK)
			{
				throw new Exception("PBP: Couldn't retrieve source range!");
			}

			string extension = String.Empty;
			if (VsDocumentManager.IsOwnDocument(doc))
			{
				extension = System.IO.Path.GetExtension(fileName).Trim('.').ToLower();
			}

			Guid languageID = Guid.Empty;
			// The language id comes from the document's connection provider, so the document must
			// implement IConnectable.
			languageID = (doc as IConnectable).ConnectionSupport.Provider;
			BreakpointRequest request = new BreakpointRequest(debugEngine.DebugEngine.GetType().GUID, fileName, languageID, new Point((int) begin[0].dwColumn, (int) begin[0].dwLine));

			bp = debugEngine.DebugEngine.CreateBreakpoint(request);
			if (bp == null)
				throw new Exception("PBP: Breakpoint couldn't be created!");

			boundBreakpoints = new ArrayList();
			errorBreakpoints = new ArrayList();
		}

		#region IDebugPendingBreakpoint2 Members

		public int Bind()
		{
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				// A breakpoint still in DoBind status is bound first; its status afterwards
				// decides which wrapper is made.
				if (bp.Status == BreakpointStatus.DoBind)
					bp.Bind();
				if (bp.Status == BreakpointStatus.Bound)
					boundBreakpoints.Add(new VsDebugBoundBreakpoint(debugEngine.DebugProgram, this, bp, bpRequest, debugEngine, stateInfo.state));
				else if (bp.Status == BreakpointStatus.BindError)
					errorBreakpoints.Add(new VsDebugErrorBreakpoint(debugEngine.DebugProgram, this, bpRequest));
				else
					return -2147467259;
								
				// The events look at the whole lists, so a repeated Bind reports earlier wrappers
				// again; the error event carries a new wrapper, not the stored one.
				if (errorBreakpoints.Count > 0)
					debugEngine.SendEvent(DebugEvent.BreakpointError, new VsDebugErrorBreakpoint(debugEngine.DebugProgram, this, bpRequest));
				if (boundBreakpoints.Count > 0)
					debugEngine.SendEvent(DebugEvent.BreakpointBound, new VsDebugBreakpointEnumerator(boundBreakpoints), this);
				
				result = VSConstants.S_OK;
			}

			return result;
		}

		public int CanBind(out IEnumDebugErrorBreakpoints2 ppErrorEnum)
		{
			ppErrorEnum = null;
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				// For any non-deleted breakpoint this returns E_NOTIMPL and no error enumerator.
				result = VSConstants.E_NOTIMPL; // For now it always bind
			}

			return result;
		}

		public int Delete()
		{
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED) 
			{
				// Bound wrappers are deleted before Dispose clears and nulls the list they are
				// read from.
				for (int i = 0; i < boundBreakpoints.Count; i++)
				{
					(boundBreakpoints[i] as IDebugBoundBreakpoint2).Delete();
				}

				Dispose();
				// Set after Dispose, so later calls fail with E_FAIL without touching the nulled
				// fields.
				stateInfo.state = (uint) enum_PENDING_BP_STATE.PBPS_DELETED;
				result = VSConstants.S_OK;
			}

			return result;
		}

		public int EnumBoundBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
		{
			ppEnum = null;
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				ppEnum = new VsDebugBreakpointEnumerator(boundBreakpoints);
				result = VSConstants.S_OK;
			}

			return result;
		}

		public int EnumErrorBreakpoints(uint bpErrorType, out IEnumDebugErrorBreakpoints2 ppEnum)
		{
			ppEnum = null;
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				// Every error wrapper is enumerated, whatever bpErrorType asks for.
				ppEnum = new VsDebugBreakpointEnumerator(errorBreakpoints);
				result = VSConstants.S_OK;
			}

			return result;
		}

		public int GetBreakpointRequest(out IDebugBreakpointRequest2 ppBPRequest)
		{
			ppBPRequest = bpRequest;
			return VSConstants.S_OK;
		}

		public int GetState(PENDING_BP_STATE_INFO[] pState)
		{
			// Copies the struct into the caller's first element, so pState must have at least one
			// element.
			pState[0] = stateInfo;
			return VSConstants.S_OK;
		}

		public int SetCondition(BP_CONDITION bpCondition)
		{
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				result = VSConstants.E_NOTIMPL;
			}

			return result;
		}

		public int SetPassCount(BP_PASSCOUNT bpPassCount)
		{
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				result = VSConstants.E_NOTIMPL;
			}

			return result;
		}
		public int Enable(int fEnable)
		{
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				// The pending state, the engine breakpoint and each bound wrapper are all set, so
				// the states stay in step.
				if (fEnable != 0)
					stateInfo.state = (uint) enum_PENDING_BP_STATE.PBPS_ENABLED;
				else
					stateInfo.state = (uint)enum_PENDING_BP_STATE.PBPS_DISABLED;

				bool enabled = fEnable == 0 ? false: true;
				if (enabled != bp.Enabled)
					bp.Enabled = enabled;

				for (int i = 0; i < boundBreakpoints.Count; i++)
				{
					(boundBreakpoints[i] as IDebugBoundBreakpoint2).Enable(fEnable);
				}

				result = VSConstants.S_OK;
			}

			return result;
		}
		public int Virtualize(int fVirtualize)
		{
			int result = VSConstants.E_FAIL;

			if (stateInfo.state != (uint) enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				// Only the virtualized flag bit changes; the other flag bits are kept.
				if (fVirtualize != 0)
					stateInfo.Flags |= (uint)enum_PENDING_BP_STATE_FLAGS.PBPSF_VIRTUALIZED;
				else
					stateInfo.Flags &= ~((uint)enum_PENDING_BP_STATE_FLAGS.PBPSF_VIRTUALIZED);

				result = VSConstants.S_OK;
			}

			return result;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// The null checks let Dispose run more than once; stateInfo is left unchanged, so
			// Delete sets the deleted state itself.
			if (boundBreakpoints != null)
			{
				boundBreakpoints.Clear();
				boundBreakpoints = null;
			}
			if (errorBreakpoints != null)
			{
				errorBreakpoints.Clear();
				errorBreakpoints = null;
			}
			bp = null;
			debugEngine = null;
			bpRequest = null;
		}

		#endregion
	}
}
