/*
 * Wraps the IVsDebuggerService obtained from ServiceManager: commands and queries are forwarded to
 * it, and its eight events are raised again with the wrapper as sender. StartDebug launches a
 * session through Visual Studio's IVsDebugger. It holds the IVsDebugger, DTE and DTE debugger
 * events only for that session and drops them when the launch fails or when the service raises
 * BeforeTerminate. The debugTarget and reRunDebug fields link Starting to AfterTerminate: while
 * reRunDebug is set, a start is cancelled and its target kept, and that target is launched again
 * asynchronously at the next termination. The constructor subscribes to the service, and Unload
 * removes that subscription before unloading the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Debugger;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Utils;
using EnvDTE;
using Devart.SytaTor.ZalbeLia.Integration;
using IDebugDocument = Devart.SytaTor.IDebugDocument;
using VsDebugTargetInfo = Microsoft.VisualStudio.Shell.Interop.VsDebugTargetInfo;
using EnvDTE90a;

internal partial class DebuggerServiceWrapper : IDebuggerService, IVsDebuggerEvents, IDebugEventCallback2
{
    #region Fields

    private IVsServiceProvider provider;
    private uint eventCookie;
    /// <summary>
    /// Target of the current or pending launch. StartDebug sets it, and so does a Starting event
    /// cancelled by reRunDebug. It is cleared when a launch fails and at every AfterTerminate.
    /// </summary>
    private DebugTarget debugTarget;
    /// <summary>
    /// Recomputed at each AfterTerminate as whether the service status is then None. While it is
    /// true, Starting events are cancelled instead of being passed on.
    /// </summary>
    private bool reRunDebug;
    private IVsDebugger vsDebugger;
    private DTE dte;
    private DebuggerEvents dbgEvents;
    private IVsDebuggerService service;
    /// <summary>
    /// Backing delegates for the public events. Each is null while it has no subscribers, which is
    /// why every OnService_ handler checks before invoking.
    /// </summary>
    private EventHandler<DebugStartingEventArgs> _starting;
    private EventHandler<DebugEventArgs> _started;
    private EventHandler<DebugEventArgs> _resuming;
    private EventHandler<DebugBreakEventArgs> _break;
    private EventHandler<EventArgs<DebugVariable>> _variableChanged;
    private EventHandler<DebugCancelEventArgs> _terminating;
    private EventHandler _beforeTerminate;
    private EventHandler _afterTerminate;

    #endregion Fields

    #region Constructors

    public DebuggerServiceWrapper(IVsServiceProvider provider)
    {
        TraceLog.SetServiceProvider(provider);
        TraceLog.TraceEnter();

        // Kept for the per-launch lookups of SVsShellDebugger and DTE in StartDebug.
        this.provider = provider;

        // Resets the global slot shared by StoreGlobalString and RestoreGlobalString each time a
        // wrapper is built.
        ServiceManager.Globals[CommandSet.co] = string.Empty;

        // The service must be stored before SubscribeEvents, which reaches it through
        // GetDebuggerService.
        InterceptService(ServiceManager.GetService<IVsDebuggerService>());
        SubscribeEvents(true);
    }

    #endregion Constructors

    #region Properties

    public DebugStatus Status
    {
        get { return GetDebuggerService().Status; }
    }

    public IDebugContext DebugContext
    {
        get { return GetDebuggerService().DebugContext; }
    }

    #endregion Properties

    #region Methods

    public IVsDebuggerService GetDebuggerService()
    {
        return service;
    }

    /// <summary>
    /// Returns its argument unchanged so the call can sit inside an expression while it records the
    /// value.
    /// </summary>
    public static string StoreGlobalString(string value)
    {
        ServiceManager.Globals[CommandSet.co] = value;
        return value;
    }

    /// <summary>
    /// Replaces the caller's value with the stored one only when the two match ignoring case, so
    /// the stored casing wins. For example, stored "Foo" and value "FOO" give "Foo"; stored "Bar"
    /// leaves "FOO" as it is.
    /// </summary>
    public static string RestoreGlobalString(string value)
    {
        if (!ServiceManager.Globals.GetVariableExists(CommandSet.co))
        {
            return value;
        }

        string stored = ServiceManager.Globals[CommandSet.co] as string;
        if (stored != null && string.Compare(stored, value, true) == 0)
        {
            value = stored;
        }

        return value;
    }

    public void StartPendingTarget()
    {
        // The cast to object forces a reference check and bypasses any == operator defined on
        // DebugTarget.
        if ((object)debugTarget != null)
        {
            GetDebuggerService().StartDebug(debugTarget);
        }
    }

    public bool IsDocumentDebugging(string moniker)
    {
        return GetDebuggerService().IsDocumentDebugging(moniker);
    }

    /// <summary>
    /// Records the target, acquires the shell debugger and DTE, and then asks the IDE to launch one
    /// custom-engine target. If any step inside the try fails, the session state is cleared again
    /// before the exception propagates.
    /// </summary>
    public void StartDebug(DebugTarget debugTarget)
    {
        TraceLog.TraceEnter();

        this.debugTarget = debugTarget;

        vsDebugger = provider.GetService(typeof (SVsShellDebugger)) as IVsDebugger;
        dte = provider.GetService(typeof (DTE)) as DTE;
        dbgEvents = dte.Events.DebuggerEvents;

        SubscribeDteEvents(true);

        DetectDebugContext();

        VsDebugTargetInfo info = new VsDebugTargetInfo();
        // cbSize must equal the marshaled size of the struct, and the same size is used for the
        // unmanaged buffer below.
        info.cbSize = (uint)Marshal.SizeOf(info);
        // The IDE routes the launch to the engine whose CLSID is given here. The executable name
        // is only a label for that engine.
        // The engine's class id, as its [Guid] gives it (078's Vs/VsDebugEngine, left out with the debug engine's files).
        info.clsidCustom = new Guid("60059D79-609C-4BEA-9EDC-993A347C0A1E");
        info.dlo = DEBUG_LAUNCH_OPERATION.DLO_CreateProcess;
        info.bstrCurDir = null;
        info.bstrExe = "Devart Debugger";
        info.bstrArg = null;
        info.bstrRemoteMachine = null;
        info.fSendStdoutToOutputWindow = 0;
        info.grfLaunch = 0;
        IntPtr ptr = Marshal.AllocCoTaskMem((int)info.cbSize);
        // Records whether StructureToPtr succeeded, so that DestroyStructure in the finally only
        // runs on memory that holds a written struct.
        bool structureWritten = false;

        try
        {
            Marshal.StructureToPtr(info, ptr, false);
            structureWritten = true;

            // The count of 1 matches the single VsDebugTargetInfo written at ptr.
            int res = vsDebugger.LaunchDebugTargets(1, ptr);
            TraceLog.LogMessage("IVsDebugger.LaunchDebugTargets() = " + res.ToString("X"));
            // A failing HRESULT becomes an exception, which the catch below logs, undoes the setup
            // for and passes on to the caller.
            Marshal.ThrowExceptionForHR(res);
        }
        catch (Exception exc)
        {
            TraceLog.LogException(exc);

            // Undoes the setup done before the try, so a failed launch leaves no DTE handlers and
            // no pending target behind.
            SubscribeDteEvents(false);
            this.debugTarget = null;
            vsDebugger = null;
            dte = null;
            dbgEvents = null;
            throw;
        }
        finally
        {
            if (structureWritten)
                Marshal.DestroyStructure(ptr, typeof(VsDebugTargetInfo));
            Marshal.FreeCoTaskMem(ptr);
        }
    }

    public void Continue(StepKind stepKind)
    {
        GetDebuggerService().Continue(stepKind);
    }

    public void CauseBreak()
    {
        GetDebuggerService().CauseBreak();
    }

    public void RunToCursor(IDebugDocument document, System.Drawing.Point cursorPosition)
    {
        GetDebuggerService().RunToCursor(document, cursorPosition);
    }

    public bool IsStarted()
    {
        return GetDebuggerService().IsStarted();
    }

    public bool IsWaiting()
    {
        return GetDebuggerService().IsWaiting();
    }

    public bool TerminateDebug(bool askUser)
    {
        return GetDebuggerService().TerminateDebug(askUser);
    }

    public void Restart()
    {
        GetDebuggerService().Restart();
    }

    public DebugVariable GetVariable(string name, IStackFrame frame)
    {
        return GetDebuggerService().GetVariable(name, frame);
    }

    public IEnumerable<DebugVariable> GetVariables(IStackFrame frame)
    {
        return GetDebuggerService().GetVariables(frame);
    }

    public void SetVariable(DebugVariable variable, IStackFrame frame, string newValue)
    {
        GetDebuggerService().SetVariable(variable, frame, newValue);
    }

    public System.Drawing.Point ValidateBreakpointPosition(System.Drawing.Point position, string documentMoniker)
    {
        return GetDebuggerService().ValidateBreakpointPosition(position, documentMoniker);
    }

    private void InterceptService(IVsDebuggerService debuggerService)
    {
        service = debuggerService;
    }

    private void DetectDebugContext()
    {
    }

    /// <summary>
    /// Attaches or detaches the same eight OnService_ handlers, so a true call and a later false
    /// call cancel each other out.
    /// </summary>
    private void SubscribeEvents(bool subscribe)
    {
        if (subscribe)
        {
            GetDebuggerService().Break += OnService_Break;
            GetDebuggerService().Resuming += OnService_Resuming;
            GetDebuggerService().Started += OnService_Started;
            GetDebuggerService().Starting += OnService_Starting;
            GetDebuggerService().BeforeTerminate += OnService_BeforeTerminate;
            GetDebuggerService().AfterTerminate += OnService_AfterTerminate;
            GetDebuggerService().Terminating += OnService_Terminating;
            GetDebuggerService().VariableChanged += OnService_VariableChanged;
        }
        else
        {
            GetDebuggerService().Break -= OnService_Break;
            GetDebuggerService().Resuming -= OnService_Resuming;
            GetDebuggerService().Started -= OnService_Started;
            GetDebuggerService().Starting -= OnService_Starting;
            GetDebuggerService().BeforeTerminate -= OnService_BeforeTerminate;
            GetDebuggerService().AfterTerminate -= OnService_AfterTerminate;
            GetDebuggerService().Terminating -= OnService_Terminating;
            GetDebuggerService().VariableChanged -= OnService_VariableChanged;
        }
    }

    #endregion Methods

    #region Events

    /// <summary>
    /// Subscribers are stored in the private delegates rather than on the service, so they see this
    /// wrapper, not the service, as sender.
    /// </summary>
    public event EventHandler<DebugStartingEventArgs> Starting
    {
        add { _starting += value; }
        remove { _starting -= value; }
    }

    public event EventHandler<DebugEventArgs> Started
    {
        add { _started += value; }
        remove { _started -= value; }
    }

    public event EventHandler<DebugEventArgs> Resuming
    {
        add { _resuming += value; }
        remove { _resuming -= value; }
    }

    public event EventHandler<DebugBreakEventArgs> Break
    {
        add { _break += value; }
        remove { _break -= value; }
    }

    public event EventHandler<EventArgs<DebugVariable>> VariableChanged
    {
        add { _variableChanged += value; }
        remove { _variableChanged -= value; }
    }

    public event EventHandler<DebugCancelEventArgs> Terminating
    {
        add { _terminating += value; }
        remove { _terminating -= value; }
    }

    public event EventHandler BeforeTerminate
    {
        add { _beforeTerminate += value; }
        remove { _beforeTerminate -= value; }
    }

    public event EventHandler AfterTerminate
    {
        add { _afterTerminate += value; }
        remove { _afterTerminate -= value; }
    }

    #endregion Events

    #region IDebuggerService implementation

    public IDebuggerInfo GetDebuggerInfo(Guid debuggerId)
    {
        return GetDebuggerService().GetDebuggerInfo(debuggerId);
    }

    #endregion IDebuggerService implementation

    #region IService implementation

    /// <summary>
    /// Detaches from the service's events before the service unloads, so no handler here runs
    /// during or after that unload.
    /// </summary>
    public void Unload()
    {
        SubscribeEvents(false);
        GetDebuggerService().Unload();
    }

    #endregion IService implementation

    #region IVsDebuggerEvents implementation

    /// <summary>
    /// Only traces the new mode; returning S_OK reports the notification as handled.
    /// </summary>
    public int OnModeChange(DBGMODE dbgmodeNew)
    {
        TraceLog.TraceEnter(dbgmodeNew);
        return VSConstants.S_OK;
    }

    #endregion IVsDebuggerEvents implementation

    #region IDebugEventCallback2 implementation

    /// <summary>
    /// Only traces the callback's arguments and returns 0, which is S_OK.
    /// </summary>
    public int Event(IDebugEngine2 pEngine, IDebugProcess2 pProcess, IDebugProgram2 pProgram, IDebugThread2 pThread, IDebugEvent2 pEvent,
                      ref Guid riidEvent, uint dwAttrib)
    {
        TraceLog.TraceEnter(pEngine, pProcess, pProgram, pThread, pEvent, riidEvent, dwAttrib);
        return 0;
    }

    #endregion IDebugEventCallback2 implementation

    #region EnvDTE..Debugger events handlers

    /// <summary>
    /// Maps the frame the IDE selects onto the call-stack manager's list, so that the matching
    /// IStackFrame becomes the current one.
    /// </summary>
    void dbgEvents_OnContextChanged(EnvDTE.Process NewProcess, EnvDTE.Program NewProgram, EnvDTE.Thread NewThread, EnvDTE.StackFrame NewStackFrame)
    {
        TraceLog.TraceEnter(NewProcess, NewProgram, NewThread, NewStackFrame);
        StackFrame2 sf = NewStackFrame as StackFrame2;
        if (sf != null)
        {
            // Depth is cast to int before the subtraction, so Depth 0 gives -1 and is skipped
            // instead of wrapping around. Depth 1 maps to index 0.
            int depth = (int)sf.Depth - 1;

            ICallStackManager manager = ServiceManager.GetService<ICallStackManager>();

            IList<IStackFrame> cs = manager.CallStack;

            if (depth >= 0)
            {
                // A depth beyond the manager's list, for example index 5 when it holds 3 frames,
                // leaves the current frame unchanged.
                if (cs.Count > depth)
                {
                    manager.CurrentFrame = cs[depth];
                }
            }
        }
    }

    #endregion EnvDTE..Debugger events handlers

    #region service event handlers

    private void OnService_Break(object sender, DebugBreakEventArgs e)
    {
        if (_break != null)
        {
            _break(this, e);
        }
    }

    private void OnService_Resuming(object sender, DebugEventArgs e)
    {
        if (_resuming != null)
        {
            _resuming(this, e);
        }
    }

    private void OnService_Started(object sender, DebugEventArgs e)
    {
        if (_started != null)
        {
            _started(this, e);
        }
    }

    /// <summary>
    /// When reRunDebug is set, the start is cancelled and its target kept in debugTarget, so that
    /// the next AfterTerminate can launch it. Subscribers to Starting do not see that start at all.
    /// </summary>
    private void OnService_Starting(object sender, DebugStartingEventArgs e)
    {
        if (reRunDebug)
        {
            e.Cancel = true;
            debugTarget = e.Target;
        }
        else if (_starting != null)
        {
            _starting(this, e);
        }
    }

    private void OnService_BeforeTerminate(object sender, System.EventArgs e)
    {
        // The finally runs the DTE cleanup even when a BeforeTerminate subscriber throws.
        try
        {
            if (_beforeTerminate != null)
            {
                _beforeTerminate(this, e);
            }
        }
        finally
        {
            SubscribeDteEvents(false);

            vsDebugger = null;
            dte = null;
            dbgEvents = null;
        }
    }

    private void OnService_AfterTerminate(object sender, System.EventArgs e)
    {
        // Takes the target before clearing it, because the relaunch below needs it after
        // subscribers have already seen debugTarget as null.
        DebugTarget target = debugTarget;
        debugTarget = null;

        if (_afterTerminate != null)
        {
            _afterTerminate(this, e);
        }

        // The flag's old value decides whether to relaunch now. The new value, true when the
        // service has gone idle, decides whether the next Starting is cancelled.
        bool tmp = reRunDebug;
        reRunDebug = (GetDebuggerService().Status == DebugStatus.None);
        if (tmp)
        {
            ISynchronizeInvoke invoke = ServiceManager.SyncInvoke;
            // The relaunch is posted through SyncInvoke, not called directly, so StartDebug runs
            // after this termination callback has returned.
            invoke.BeginInvoke(new Action<DebugTarget>(StartDebug), new object[] { target });
        }
    }

    private void OnService_Terminating(object sender, DebugCancelEventArgs e)
    {
        if (_terminating != null)
        {
            _terminating(this, e);
        }
    }

    private void OnService_VariableChanged(object sender, EventArgs<DebugVariable> e)
    {
        if (_variableChanged != null)
        {
            _variableChanged(this, e);
        }
    }

    #endregion service event handlers
}
