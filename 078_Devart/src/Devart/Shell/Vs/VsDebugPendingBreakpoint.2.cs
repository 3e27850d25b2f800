/*
 * Turns a Visual Studio breakpoint request for a file-and-line location into a breakpoint
 * registered with the IBreakpointManager service, and then tracks what came of it. The constructor
 * validates the request, resolves its document by moniker and registers the breakpoint. Bind reads
 * that breakpoint's Status and adds either a bound breakpoint to e or an error breakpoint to f,
 * raising Bound or Error. The state in d gates most calls: once Delete sets PBPS_DELETED they
 * return E_BP_DELETED. Delete also tears down the bound breakpoints, raises Deleted and removes
 * the registered breakpoint through pred.
 */
namespace Devart.Shell.Vs
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Devart.Shell.Controls;
	using Devart.Shell.Debugger;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Debugger.Interop;
	using Microsoft.VisualStudio.Shell.Interop;

	/// <summary>
	/// Implementation of <see cref="IDebugPendingBreakpoint2"/> interface for VS debugger.
	/// </summary>
	public class VsDebugPendingBreakpoint : IDebugPendingBreakpoint2
	{
		/// <summary>
		/// Each check throws a plain Exception, so no instance exists unless every step succeeds.
		/// The location type read here is later compared with the one inside the request info.
		/// </summary>
		public VsDebugPendingBreakpoint(IDebugBreakpointRequest2 bpRequest, VsDebugProgram program)
		{
			this.rl = bpRequest;
			this.c = program;
			uint type;

			// Only BPLT_CODE_FILE_LINE is accepted. A failed read or any other location type
			// throws.
			if (rl.GetLocationType(out type) != VSConstants.S_OK || type != (uint)enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE)
				throw new Exception("PBP: Invalid breakpoint type or location type!");

			var rqInfo = new BP_REQUEST_INFO[1];
			// The interop call fills a caller-supplied array, hence the one-element array. Only
			// the location field is requested.
			if (rl.GetRequestInfo((uint)enum_BPREQI_FIELDS.BPREQI_BPLOCATION, rqInfo) != VSConstants.S_OK)
				throw new Exception("PBP: Couldn't retrieve BP request info!");
			// An S_OK result is not enough: dwFields must also carry the location bit before
			// bpLocation can be read.
			if ((rqInfo[0].dwFields & (uint)enum_BPREQI_FIELDS.BPREQI_BPLOCATION) == 0)
				throw new Exception("PBP: There is no 'Location' field in the request!");
			if (rqInfo[0].bpLocation.bpLocationType != type)
				throw new Exception("PBP: Invalid breakpoint type or location type!");

			// For a file-line location, unionmember2 holds the IUnknown pointer of the document
			// position, which is turned into a runtime object and cast.
			var pos = Marshal.GetObjectForIUnknown(rqInfo[0].bpLocation.unionmember2) as IDebugDocumentPosition2;
			string moniker = string.Empty;
			if (pos.GetFileName(out moniker) != VSConstants.S_OK)
				throw new Exception("PBP: Couldn't retrieve document moniker!");

			// The document service is cast through object to the concrete VsDocumentService to
			// reach FindDocument. An unknown moniker throws.
			var doc = ((VsDocumentService)(object)ServiceManager.Documents).FindDocument(moniker);
			if (doc == null)
				throw new Exception("PBP: Document was not found!");

			var begin = new TEXT_POSITION[1];
			var end = new TEXT_POSITION[1];
			// Both ends of the range are read, but only begin is used below.
			if (pos.GetRange(begin, end) != VSConstants.S_OK)
				throw new Exception("PBP: Couldn't retrieve source range!");

			var loc = new BreakpointLocation(doc.EditorFactoryId, moniker, new System.Drawing.Point((int)begin[0].dwColumn, (int)begin[0].dwLine));
			// The breakpoint is registered as Explicit and Unassigned. Bind later acts on whatever
			// Status it has reached.
			this.rm = ServiceManager.GetService<IBreakpointManager>().AddBreakpoint(loc, BreakpointKind.Explicit, BreakpointStatus.Unassigned);
			if (rm == null)
				throw new Exception("PBP: Breakpoint couldn't be created!");
		}

		public IBreakpoint RealBreakpoint
		{
			get { return this.rm; }
		}

		public VsDebugProgram Program
		{
			get { return this.c; }
		}

		/// <summary>
		/// Reads and writes d.state, so a change here is what GetState reports.
		/// </summary>
		private enum_PENDING_BP_STATE State
		{
			get { return (enum_PENDING_BP_STATE)this.d.state; }
			set { this.d.state = (uint)value; }
		}

		/// <summary>
		/// Flags in d. Only Virtualize changes them.
		/// </summary>
		private enum_PENDING_BP_STATE_FLAGS StateFlags
		{
			get { return (enum_PENDING_BP_STATE_FLAGS)this.d.Flags; }
			set { this.d.Flags = (uint)value; }
		}

		public event EventHandler<BreakpointBoundEventArgs> Bound
		{
			add { this.g += value; }
			remove { this.g -= value; }
		}

		public event EventHandler<BreakpointErrorEventArgs> Error
		{
			add { this.h += value; }
			remove { this.h -= value; }
		}

		public event EventHandler<PendingBreakpointEventArgs> Deleted
		{
			add { this.i += value; }
			remove { this.i -= value; }
		}

		/// <summary>
		/// Each call with Active status adds another bound breakpoint; repeated calls are not
		/// deduplicated. A status other than Active or Invalid returns E_FAIL and adds nothing.
		/// </summary>
		public int Bind()
		{
			TraceLog.TraceEnter();

			if (State == enum_PENDING_BP_STATE.PBPS_DELETED)
				return VsDebugConstants.E_BP_DELETED;

			if (rm.Status == BreakpointStatus.Active)
			{
				// The pending state's numeric value is reused as the bound breakpoint's
				// enum_BP_STATE.
				var bound = new VsDebugBoundBreakpoint(this, (enum_BP_STATE)d.state);
				this.e.Add(bound);

				if (this.g != null)
					this.g(this, new BreakpointBoundEventArgs(this.rm, this, bound));
			}
			else if (this.rm.Status == BreakpointStatus.Invalid)
			{
				// The error breakpoint gets the original request rl, the program c and its single
				// DebugThread.
				var error = new VsDebugErrorBreakpoint(this, this.rl, c, c.DebugThread);
				this.f.Add(error);

				if (this.h != null)
					this.h(this, new BreakpointErrorEventArgs(this.rm, this, error));
			}
			else
				return VSConstants.E_FAIL;

			return VSConstants.S_OK;
		}

		public int CanBind(out IEnumDebugErrorBreakpoints2 ppErrorEnum)
		{
			ppErrorEnum = null;

			if (this.State == enum_PENDING_BP_STATE.PBPS_DELETED)
				return VsDebugConstants.E_BP_DELETED;

			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// The deleted check makes a second call fail, so teardown runs only once. State is set
		/// before any side effect.
		/// </summary>
		public int Delete()
		{
			TraceLog.TraceEnter();

			if (State == enum_PENDING_BP_STATE.PBPS_DELETED)
				return VsDebugConstants.E_BP_DELETED;

			State = enum_PENDING_BP_STATE.PBPS_DELETED;

			// Bound breakpoints are deleted one by one. Error breakpoints are only dropped from f.
			foreach (IDebugBoundBreakpoint2 bound in this.e)
				bound.Delete();
			this.e.Clear();
			this.f.Clear();

			if (this.i != null)
				this.i(this, new PendingBreakpointEventArgs(this.rm, this));

			// The manager is given pred, which matches only the breakpoint this instance
			// registered.
			ServiceManager.GetService<IBreakpointManager>().RemoveBreakpoints(pred);

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Interfaces cannot overload ==, so this is a reference comparison with RealBreakpoint.
		/// The same result is also written into cont.
		/// </summary>
		private bool pred(IBreakpoint bp, ref bool cont)
		{
			return cont = RealBreakpoint == bp;
		}

		/// <summary>
		/// Any nonzero fEnable means enabled. The pending state, the registered breakpoint and
		/// every bound breakpoint in e are all updated. The original fEnable value is forwarded to
		/// the bound breakpoints.
		/// </summary>
		public int Enable(int fEnable)
		{
			TraceLog.TraceEnter();

			if (State == enum_PENDING_BP_STATE.PBPS_DELETED)
				return VsDebugConstants.E_BP_DELETED;

			bool enabled = fEnable != 0;
			State = enabled ? enum_PENDING_BP_STATE.PBPS_ENABLED : enum_PENDING_BP_STATE.PBPS_DISABLED;
			rm.Enabled = enabled;

			foreach (IDebugBoundBreakpoint2 bound in this.e)
				bound.Enable(fEnable);

			return VSConstants.S_OK;
		}

		public int EnumBoundBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
		{
			TraceLog.TraceEnter();

			if (State == enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				ppEnum = null;
				return VsDebugConstants.E_BP_DELETED;
			}

			ppEnum = new BoundBreakpointEnumerator(this.e);
			return VSConstants.S_OK;
		}

		public int EnumErrorBreakpoints(uint bpErrorType, out IEnumDebugErrorBreakpoints2 ppEnum)
		{
			TraceLog.TraceEnter();

			if (State == enum_PENDING_BP_STATE.PBPS_DELETED)
			{
				ppEnum = null;
				return VsDebugConstants.E_BP_DELETED;
			}

			ppEnum = new ErrorBreakpointEnumerator(this.f);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// There is no deleted check, so the request is still returned after Delete.
		/// </summary>
		public int GetBreakpointRequest(out IDebugBreakpointRequest2 ppBPRequest)
		{
			TraceLog.TraceEnter();

			ppBPRequest = this.rl;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// pState must have at least one element. Since there is no deleted check, this reports
		/// PBPS_DELETED after Delete.
		/// </summary>
		public int GetState(PENDING_BP_STATE_INFO[] pState)
		{
			TraceLog.TraceEnter();

			pState[0] = this.d;
			return VSConstants.S_OK;
		}

		public int SetCondition(BP_CONDITION bpCondition)
		{
			TraceLog.TraceEnter(string.Format(
				"Condition:'{0}', Context:'{1}', StyleCondition:'{2}', Radix:'{3}'",
				bpCondition.bstrCondition,
				bpCondition.bstrContext,
				bpCondition.styleCondition,
				bpCondition.nRadix));

			if (State == enum_PENDING_BP_STATE.PBPS_DELETED)
				return VsDebugConstants.E_BP_DELETED;

			return VSConstants.E_NOTIMPL;
		}

		public int SetPassCount(BP_PASSCOUNT bpPassCount)
		{
			TraceLog.TraceEnter(string.Format("PassCount:'{0}', StylePassCount:'{1}'", bpPassCount.dwPassCount, bpPassCount.stylePassCount));

			if (State == enum_PENDING_BP_STATE.PBPS_DELETED)
				return VsDebugConstants.E_BP_DELETED;

			return VSConstants.E_NOTIMPL;
		}

		public int Virtualize(int fVirtualize)
		{
			TraceLog.TraceEnter();

			if (State == enum_PENDING_BP_STATE.PBPS_DELETED)
				return VsDebugConstants.E_BP_DELETED;

			// Only the PBPSF_VIRTUALIZED bit is set or cleared; other flag bits are kept.
			if (fVirtualize != 0)
				StateFlags |= enum_PENDING_BP_STATE_FLAGS.PBPSF_VIRTUALIZED;
			else
				StateFlags &= ~enum_PENDING_BP_STATE_FLAGS.PBPSF_VIRTUALIZED;

			return VSConstants.S_OK;
		}

		private IDebugBreakpointRequest2 rl;
		private IBreakpoint rm;
		/// <summary>
		/// Bound breakpoints added by Bind, deleted and cleared by Delete.
		/// </summary>
		private List<IDebugBoundBreakpoint2> e = new List<IDebugBoundBreakpoint2>();
		/// <summary>
		/// Error breakpoints added by Bind, cleared by Delete.
		/// </summary>
		private List<IDebugErrorBreakpoint2> f = new List<IDebugErrorBreakpoint2>();
		private VsDebugProgram c;

		/// <summary>
		/// Pending-breakpoint state, viewed through State and StateFlags and copied out by
		/// GetState.
		/// </summary>
		private PENDING_BP_STATE_INFO d;
		/// <summary>
		/// Backing delegates for the Bound, Error and Deleted events.
		/// </summary>
		private EventHandler<BreakpointBoundEventArgs> g;
		private EventHandler<BreakpointErrorEventArgs> h;
		private EventHandler<PendingBreakpointEventArgs> i;
	}
}
