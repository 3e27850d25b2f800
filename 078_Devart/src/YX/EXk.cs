/*
 * Wraps an IDebuggerService taken from ServiceManager, re-raising each of its events with itself
 * as sender and passing queries and commands straight to it. The constructor stores the provider,
 * resets a global string keyed by sT.Cmc, takes the inner service and subscribes to it. StartDebug
 * records the target and asks the Visual Studio debugger, through IVsDebugger.LaunchDebugTargets,
 * to launch a session with the VsDebugEngine CLSID. A restartPending flag, set in OnAfterTerminate
 * when the inner status is not yet Terminated, makes OnStarting cancel the next start and keep its
 * target. The following OnAfterTerminate then queues StartDebug for that target on
 * ServiceManager.SyncInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Debugger;
using Devart.Shell.Vs;
using EnvDTE;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using OLE = global::Microsoft.VisualStudio.OLE.Interop;
using VsShell = global::Microsoft.VisualStudio.Shell.Interop;
using DebugEngine = global::Microsoft.VisualStudio.Debugger.Interop;
namespace YX
{
	internal partial class EXk : IDebuggerService, IVsDebuggerEvents, IDebugEventCallback2
	{
		/// <summary>
		/// Read live from the wrapped service on every access, so it reflects the inner state even
		/// while this wrapper is deferring a start.
		/// </summary>
		public DebugStatus Status
		{
			get
			{
				return Tbp().Status;
			}
		}
		public IDebugContext DebugContext
		{
			get
			{
				return Tbp().DebugContext;
			}
		}
		/// <summary>
		/// Every event here uses the same lock-free accessor: read the field, build a new combined
		/// delegate, and publish it only if the field still holds the snapshot.
		/// </summary>
		public event EventHandler<DebugStartingEventArgs> Starting
		{
			add
			{
				EventHandler<DebugStartingEventArgs> eventHandler = startingHandler;
				EventHandler<DebugStartingEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugStartingEventArgs> value2 = (EventHandler<DebugStartingEventArgs>)Delegate.Combine(eventHandler2, value);
					// CompareExchange returns the value it actually found; if another add or
					// remove changed the field in between, that value differs from the snapshot
					// and the loop rebuilds against it, so no handler is lost.
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugStartingEventArgs>>(ref startingHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<DebugStartingEventArgs> eventHandler = startingHandler;
				EventHandler<DebugStartingEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					// Delegate.Remove yields null once the last handler is removed, which is why
					// each On* method checks for null before invoking.
					EventHandler<DebugStartingEventArgs> value2 = (EventHandler<DebugStartingEventArgs>)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugStartingEventArgs>>(ref startingHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
		public event EventHandler<DebugEventArgs> Started
		{
			add
			{
				EventHandler<DebugEventArgs> eventHandler = startedHandler;
				EventHandler<DebugEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugEventArgs> value2 = (EventHandler<DebugEventArgs>)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugEventArgs>>(ref startedHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<DebugEventArgs> eventHandler = startedHandler;
				EventHandler<DebugEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugEventArgs> value2 = (EventHandler<DebugEventArgs>)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugEventArgs>>(ref startedHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
		public event EventHandler<DebugEventArgs> Resuming
		{
			add
			{
				EventHandler<DebugEventArgs> eventHandler = resumingHandler;
				EventHandler<DebugEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugEventArgs> value2 = (EventHandler<DebugEventArgs>)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugEventArgs>>(ref resumingHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<DebugEventArgs> eventHandler = resumingHandler;
				EventHandler<DebugEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugEventArgs> value2 = (EventHandler<DebugEventArgs>)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugEventArgs>>(ref resumingHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
		public event EventHandler<DebugBreakEventArgs> Break
		{
			add
			{
				EventHandler<DebugBreakEventArgs> eventHandler = breakHandler;
				EventHandler<DebugBreakEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugBreakEventArgs> value2 = (EventHandler<DebugBreakEventArgs>)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugBreakEventArgs>>(ref breakHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<DebugBreakEventArgs> eventHandler = breakHandler;
				EventHandler<DebugBreakEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugBreakEventArgs> value2 = (EventHandler<DebugBreakEventArgs>)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugBreakEventArgs>>(ref breakHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
		public event EventHandler<EventArgs<DebugVariable>> VariableChanged
		{
			add
			{
				EventHandler<EventArgs<DebugVariable>> eventHandler = variableChangedHandler;
				EventHandler<EventArgs<DebugVariable>> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<EventArgs<DebugVariable>> value2 = (EventHandler<EventArgs<DebugVariable>>)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs<DebugVariable>>>(ref variableChangedHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<EventArgs<DebugVariable>> eventHandler = variableChangedHandler;
				EventHandler<EventArgs<DebugVariable>> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<EventArgs<DebugVariable>> value2 = (EventHandler<EventArgs<DebugVariable>>)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs<DebugVariable>>>(ref variableChangedHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
		public event EventHandler<DebugCancelEventArgs> Terminating
		{
			add
			{
				EventHandler<DebugCancelEventArgs> eventHandler = terminatingHandler;
				EventHandler<DebugCancelEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugCancelEventArgs> value2 = (EventHandler<DebugCancelEventArgs>)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugCancelEventArgs>>(ref terminatingHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<DebugCancelEventArgs> eventHandler = terminatingHandler;
				EventHandler<DebugCancelEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<DebugCancelEventArgs> value2 = (EventHandler<DebugCancelEventArgs>)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DebugCancelEventArgs>>(ref terminatingHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
		public event EventHandler BeforeTerminate
		{
			add
			{
				EventHandler eventHandler = beforeTerminateHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref beforeTerminateHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = beforeTerminateHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref beforeTerminateHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
		public event EventHandler AfterTerminate
		{
			add
			{
				EventHandler eventHandler = afterTerminateHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref afterTerminateHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = afterTerminateHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref afterTerminateHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
		/// <summary>
		/// SetDebuggerService must run before Subscribe, because Subscribe reaches the inner
		/// service through Tbp() and would dereference a null field otherwise.
		/// </summary>
		public EXk(IVsServiceProvider c)
		{
			XXK.ServiceProvider = c;
			XXK.L3Y(new object[0]);
			this.serviceProvider = c;
			// Resets the global that fbK writes and Rbt reads to an empty string, so Rbt only
			// returns a stored spelling after fbK has run in this session.
			ServiceManager.Globals[sT.Cmc] = string.Empty;
			this.SetDebuggerService(ServiceManager.GetService<IVsDebuggerService>());
			this.Subscribe(true);
		}
		/// <summary>
		/// Starts the last remembered target through the inner service, skipping the VS launch path
		/// in StartDebug; does nothing when no target is pending, for example right after
		/// OnAfterTerminate cleared it.
		/// </summary>
		public void Abj()
		{
			if (pendingTarget != null)
			{
				Tbp().StartDebug(pendingTarget);
			}
		}
		/// <summary>
		/// Stores the given string in the shared global and returns it unchanged, so a caller can
		/// record and use it in one expression.
		/// </summary>
		public static string fbK(string c)
		{
			ServiceManager.Globals[sT.Cmc] = c;
			return c;
		}
		/// <summary>
		/// Returns the stored spelling when it matches c ignoring case, otherwise c itself.
		/// Example: stored "Orders", c "ORDERS" gives "Orders"; c "Items" gives "Items"; a missing
		/// or non-string global gives c.
		/// </summary>
		public static string Rbt(string c)
		{
			if (!ServiceManager.Globals.GetVariableExists(sT.Cmc))
			{
				return c;
			}
			string text = ServiceManager.Globals[sT.Cmc] as string;
			string text2 = text;
			if (text != null)
			{
				if (string.Compare(text2, c, true) == 0)
				{
					c = text;
				}
			}
			return c;
		}
		private void Nop()
		{
		}
		/// <summary>
		/// Every forwarding member and every subscription goes through this accessor, so replacing
		/// debuggerService redirects them all.
		/// </summary>
		public IDebuggerService Tbp()
		{
			return debuggerService;
		}
		private void SetDebuggerService(IDebuggerService c)
		{
			debuggerService = c;
		}
		/// <summary>
		/// True attaches all eight inner events, false detaches them; the delegates built from the
		/// same instance methods compare equal, so each -= removes the handler added here.
		/// </summary>
		private void Subscribe(bool c)
		{
			if (c)
			{
				Tbp().Break += new EventHandler<DebugBreakEventArgs>(this.OnBreak);
				Tbp().Resuming += new EventHandler<DebugEventArgs>(this.OnResuming);
				Tbp().Started += new EventHandler<DebugEventArgs>(this.OnStarted);
				Tbp().Starting += new EventHandler<DebugStartingEventArgs>(this.OnStarting);
				Tbp().BeforeTerminate += new EventHandler(this.OnBeforeTerminate);
				Tbp().AfterTerminate += new EventHandler(this.OnAfterTerminate);
				Tbp().Terminating += new EventHandler<DebugCancelEventArgs>(this.OnTerminating);
				Tbp().VariableChanged += new EventHandler<EventArgs<DebugVariable>>(this.OnVariableChanged);
				return;
			}
			Tbp().Break -= new EventHandler<DebugBreakEventArgs>(this.OnBreak);
			Tbp().Resuming -= new EventHandler<DebugEventArgs>(this.OnResuming);
			Tbp().Started -= new EventHandler<DebugEventArgs>(this.OnStarted);
			Tbp().Starting -= new EventHandler<DebugStartingEventArgs>(this.OnStarting);
			Tbp().BeforeTerminate -= new EventHandler(this.OnBeforeTerminate);
			Tbp().AfterTerminate -= new EventHandler(this.OnAfterTerminate);
			Tbp().Terminating -= new EventHandler<DebugCancelEventArgs>(this.OnTerminating);
			Tbp().VariableChanged -= new EventHandler<EventArgs<DebugVariable>>(this.OnVariableChanged);
		}
		/// <summary>
		/// Re-raises with this wrapper as sender, so subscribers see EXk rather than the inner
		/// service; with no subscribers the event is dropped.
		/// </summary>
		private void OnBreak(object c, DebugBreakEventArgs e)
		{
			if (breakHandler != null)
			{
				breakHandler(this, e);
			}
		}
		private void OnResuming(object c, DebugEventArgs e)
		{
			if (resumingHandler != null)
			{
				resumingHandler(this, e);
			}
		}
		private void OnStarted(object c, DebugEventArgs e)
		{
			if (startedHandler != null)
			{
				startedHandler(this, e);
			}
		}
		/// <summary>
		/// While a restart is pending, the incoming start is cancelled and its target kept instead
		/// of reaching Starting subscribers; OnAfterTerminate later relaunches that target.
		/// </summary>
		private void OnStarting(object c, DebugStartingEventArgs e)
		{
			if (this.restartPending)
			{
				e.Cancel = true;
				this.pendingTarget = e.Target;
				return;
			}
			if (startingHandler != null)
			{
				startingHandler(this, e);
			}
		}
		/// <summary>
		/// The finally block drops the VS debugger, DTE and debugger-events references and calls
		/// Ebs(false) even if a subscriber throws; StartDebug fetches them again on the next
		/// launch.
		/// </summary>
		private void OnBeforeTerminate(object c, EventArgs e)
		{
			try
			{
				if (beforeTerminateHandler != null)
				{
					beforeTerminateHandler(this, e);
				}
			}
			finally
			{
				this.Ebs(false);
				this.vsDebugger = null;
				dte = null;
				debuggerEvents = null;
			}
		}
		/// <summary>
		/// Trace: with restartPending false and the inner status still not Terminated, the flag
		/// becomes true and nothing relaunches. A start that arrives then is cancelled and its
		/// target T stored. On the next call the old flag is true, the status is Terminated so the
		/// flag clears, and StartDebug(T) is queued.
		/// </summary>
		private void OnAfterTerminate(object c, EventArgs e)
		{
			// The target is taken and cleared before subscribers run, so a start recorded during
			// their callbacks is not lost or relaunched by mistake.
			DebugTarget debugTarget = this.pendingTarget;
			this.pendingTarget = null;
			if (afterTerminateHandler != null)
			{
				afterTerminateHandler(this, e);
			}
			// The old flag decides whether to relaunch now. The new flag is set when the wrapped
			// service does not yet report Terminated at this point, so a start arriving afterwards is
			// deferred again.
			bool flag = this.restartPending;
			this.restartPending = (this.Tbp().Status != DebugStatus.Terminated);
			// BeginInvoke on ISynchronizeInvoke returns at once, so StartDebug runs later on the
			// synchronizing context instead of inside this terminate notification.
			if (flag)
			{
				((System.ComponentModel.ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(new Action<DebugTarget>(this.StartDebug), new object[]{debugTarget});
			}
		}
		private void OnTerminating(object c, DebugCancelEventArgs e)
		{
			if (terminatingHandler != null)
			{
				terminatingHandler(this, e);
			}
		}
		private void OnVariableChanged(object c, EventArgs<DebugVariable> e)
		{
			if (variableChangedHandler != null)
			{
				variableChangedHandler(this, e);
			}
		}
		/// <summary>
		/// These members pass their arguments to the wrapped service unchanged and return its
		/// result, adding no checks of their own.
		/// </summary>
		public IDebuggerInfo GetDebuggerInfo(Guid c)
		{
			return Tbp().GetDebuggerInfo(c);
		}
		public IEnumerable<DebugVariable> GetVariables(IStackFrame c)
		{
			return Tbp().GetVariables(c);
		}
		public void SetVariable(DebugVariable c, IStackFrame e, string i)
		{
			Tbp().SetVariable(c, e, i);
		}
		public Point ValidateBreakpointPosition(Point c, string e)
		{
			return Tbp().ValidateBreakpointPosition(c, e);
		}
		public bool IsDocumentDebugging(string c)
		{
			return Tbp().IsDocumentDebugging(c);
		}
		public DebugVariable GetVariable(string c, IStackFrame e)
		{
			return Tbp().GetVariable(c, e);
		}
		public bool TerminateDebug(bool c)
		{
			return Tbp().TerminateDebug(c);
		}
		public void Restart()
		{
			Tbp().Restart();
		}
		/// <summary>
		/// Unlike the forwarding members, this launches through Visual Studio itself and does not
		/// call the inner service's StartDebug; pendingTarget is set first so the target is known
		/// to later handlers.
		/// </summary>
		public void StartDebug(DebugTarget c)
		{
			XXK.L3Y(new object[0]);
			this.pendingTarget = c;
			this.vsDebugger = ((System.IServiceProvider)serviceProvider).GetService(typeof(VsShell.SVsShellDebugger)) as VsShell.IVsDebugger;
			dte = ((System.IServiceProvider)serviceProvider).GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
			// If the DTE service is not available, dte is null and this line throws before any
			// launch is attempted or any buffer is allocated.
			debuggerEvents = dte.Events.DebuggerEvents;
			this.Ebs(true);
			this.Nop();
			VsShell.VsDebugTargetInfo vsDebugTargetInfo = default(VsShell.VsDebugTargetInfo);
			// LaunchDebugTargets reads cbSize to learn the structure size, so it must equal the
			// marshaled size, which is computed from the struct itself.
			vsDebugTargetInfo.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf((object)vsDebugTargetInfo);
			// The engine is chosen by the GUID of the VsDebugEngine type, so Visual Studio starts
			// that engine rather than a built-in one.
			vsDebugTargetInfo.clsidCustom = typeof(VsDebugEngine).GUID;
			vsDebugTargetInfo.dlo = VsShell.DEBUG_LAUNCH_OPERATION.DLO_CreateProcess;
			vsDebugTargetInfo.bstrCurDir = null;
			vsDebugTargetInfo.bstrExe = "Devart Debugger";
			vsDebugTargetInfo.bstrArg = null;
			vsDebugTargetInfo.bstrRemoteMachine = null;
			vsDebugTargetInfo.fSendStdoutToOutputWindow = 0;
			vsDebugTargetInfo.grfLaunch = 0u;
			// One unmanaged block the size of a single structure, matching the count of 1 passed
			// to LaunchDebugTargets.
			IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)vsDebugTargetInfo.cbSize);
			// Guards DestroyStructure so it only frees string fields that StructureToPtr actually
			// allocated; the buffer itself is always freed.
			bool structureWritten = false;
			try
			{
				System.Runtime.InteropServices.Marshal.StructureToPtr((object)vsDebugTargetInfo, intPtr, false);
				structureWritten = true;
				// The HRESULT is passed to XXK.B3f as hex text (success, 0, appears as "0");
				// ThrowExceptionForHR turns a failure code into an exception, which the catch
				// hands to XXK.p3m, so StartDebug does not throw on a failed launch.
				int num = this.vsDebugger.LaunchDebugTargets(1u, intPtr);
				XXK.B3f("IVsDebugger.LaunchDebugTargets() = " + num.ToString("X"));
				System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(num);
			}
			catch (System.Exception e)
			{
				XXK.p3m(e);
			}
			finally
			{
				if (structureWritten)
				{
					System.Runtime.InteropServices.Marshal.DestroyStructure(intPtr, typeof(VsShell.VsDebugTargetInfo));
				}
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(intPtr);
			}
		}
		public void Continue(StepKind c)
		{
			Tbp().Continue(c);
		}
		public void RunToCursor(IDebugDocument c, Point e)
		{
			Tbp().RunToCursor(c, e);
		}
		public void CauseBreak()
		{
			Tbp().CauseBreak();
		}
		/// <summary>
		/// Detaching first means events the inner service raises while unloading are not re-raised
		/// to this wrapper's subscribers.
		/// </summary>
		public void Unload()
		{
			this.Subscribe(false);
			Tbp().Unload();
		}
		/// <summary>
		/// IDebugEventCallback2 handler: the arguments go to XXK.L3Y and 0 (S_OK) is returned for
		/// every event.
		/// </summary>
		public int Event(DebugEngine.IDebugEngine2 c, DebugEngine.IDebugProcess2 e, DebugEngine.IDebugProgram2 i, DebugEngine.IDebugThread2 m, DebugEngine.IDebugEvent2 o, ref Guid p, uint r)
		{
			XXK.L3Y(new object[]{c, e, i, m, o, p, r});
			return 0;
		}
		/// <summary>
		/// IVsDebuggerEvents handler: the new mode goes to XXK.L3Y and 0 (S_OK) is returned for
		/// every mode change.
		/// </summary>
		public int OnModeChange(DBGMODE c)
		{
			XXK.L3Y(new object[]{c});
			return 0;
		}
		/// <summary>
		/// Keeps the call stack manager's current frame in step with the frame selected in Visual
		/// Studio; frames of any other type are ignored.
		/// </summary>
		private void OnContextChanged(EnvDTE.Process c, EnvDTE.Program e, EnvDTE.Thread i, EnvDTE.StackFrame m)
		{
			XXK.L3Y(new object[]{c, e, i, m});
			Devart.Shell.Vs.StackFrame2 stackFrame = m as Devart.Shell.Vs.StackFrame2;
			if (stackFrame != null)
			{
				// Depth is treated as 1-based: depth 1 selects index 0, depth 0 gives -1 and is
				// skipped, and a depth beyond the stack's count is skipped too.
				int num = (int)stackFrame.Depth - 1;
				ICallStackManager service = ServiceManager.GetService<ICallStackManager>();
				System.Collections.Generic.IList<IStackFrame> callStack = service.CallStack;
				if (num >= 0 && callStack.Count > num)
				{
					service.CurrentFrame = callStack[num];
				}
			}
		}
		private IVsServiceProvider serviceProvider;
		private uint eventsCookie;
		/// <summary>
		/// Target of the last start request, set by StartDebug or a cancelled OnStarting and
		/// cleared in OnAfterTerminate.
		/// </summary>
		private DebugTarget pendingTarget;
		/// <summary>
		/// True after a session ended while the inner status was not Terminated; while set,
		/// OnStarting cancels starts and keeps their target.
		/// </summary>
		private bool restartPending;
		private VsShell.IVsDebugger vsDebugger;
		private EnvDTE.DTE dte;
		private EnvDTE.DebuggerEvents debuggerEvents;
		/// <summary>
		/// Inner service that receives every forwarded call and whose events are re-raised here.
		/// </summary>
		private IDebuggerService debuggerService;
		private EventHandler<DebugStartingEventArgs> startingHandler;
		private EventHandler<DebugEventArgs> startedHandler;
		private EventHandler<DebugEventArgs> resumingHandler;
		private EventHandler<DebugBreakEventArgs> breakHandler;
		private EventHandler<EventArgs<DebugVariable>> variableChangedHandler;
		private EventHandler<DebugCancelEventArgs> terminatingHandler;
		private EventHandler beforeTerminateHandler;
		private EventHandler afterTerminateHandler;
	}
}
