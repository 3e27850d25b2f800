/*
 * Adapts a debugger service obtained from ServiceManager to Visual Studio. Most IDebuggerService
 * members forward to the wrapped Instance, and each of its events is re-raised with this object as
 * sender. StartDebug(DebugTarget) asks the shell's IVsDebugger to launch through the VsDebugEngine
 * class and stores the target in startTarget, which the parameterless StartDebug later hands to
 * the wrapped service. A restart spans several events: while isWaitingTerminate is set, a Starting
 * event is cancelled and its target kept, and AfterTerminate then queues a new launch of that
 * target. BeforeTerminate drops the shell references taken at launch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell;
using Devart.Shell.Debugger;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using EnvDTE;
using Devart.Shell.Operations;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Text;
using IServiceProvider = System.IServiceProvider;

namespace Devart.Shell.Vs
{
  partial class VsDebugger : IDebuggerService, IVsDebuggerEvents, IDebugEventCallback2
  {
    /// <summary>
    /// Sets the logger's provider before the first Trace call, then attaches this object's handlers
    /// to the wrapped service; Unload detaches them again.
    /// </summary>
    public VsDebugger(IVsServiceProvider serviceProvider)
    {
      VsLogger.ServiceProvider = serviceProvider;
      VsLogger.Trace();
      this.serviceProvider = serviceProvider;
      ServiceManager.Globals[GlobalKeys.ActiveConfiguration] = string.Empty;
      Instance = ServiceManager.GetService<IVsDebuggerService>();
      SubscribeInstanceEvents(true);
    }

    /// <summary>
    /// Adds or removes the same eight handlers, so a call with true followed by one with false
    /// leaves nothing of this object attached to Instance.
    /// </summary>
    private void SubscribeInstanceEvents(bool subscribe)
    {
      if (subscribe)
      {
        Instance.Break += DebuggerBreak;
        Instance.Resuming += DebuggerResuming;
        Instance.Started += DebuggerStarted;
        Instance.Starting += DebuggerStarting;
        Instance.BeforeTerminate += DebuggerBeforeTerminate;
        Instance.AfterTerminate += DebuggerAfterTerminate;
        Instance.Terminating += DebuggerTerminating;
        Instance.VariableChanged += Instance_OnVariableChanged;
      }
      else
      {
        Instance.Break -= DebuggerBreak;
        Instance.Resuming -= DebuggerResuming;
        Instance.Started -= DebuggerStarted;
        Instance.Starting -= DebuggerStarting;
        Instance.BeforeTerminate -= DebuggerBeforeTerminate;
        Instance.AfterTerminate -= DebuggerAfterTerminate;
        Instance.Terminating -= DebuggerTerminating;
        Instance.VariableChanged -= Instance_OnVariableChanged;
      }
    }

    public IDebuggerService Instance
    {
      get { return instance; }
      private set { instance = value; }
    }

    /// <summary>
    /// Stores s as the active configuration and returns it unchanged so it can be used inline.
    /// </summary>
    public static string SetCurrentConfiguration(string s)
    {
      ServiceManager.Globals[GlobalKeys.ActiveConfiguration] = s;
      return s;
    }

    /// <summary>
    /// Returns the stored configuration name in place of s when the two match ignoring case, so the
    /// stored spelling wins: with "Debug" stored, "DEBUG" gives "Debug" and "Release" gives
    /// "Release". If the global is missing or is not a string, s is returned as given.
    /// </summary>
    public static string GetCurrentConfiguration(string s)
    {
      if (!ServiceManager.Globals.GetVariableExists(GlobalKeys.ActiveConfiguration))
        return s;
      string copy = ServiceManager.Globals[GlobalKeys.ActiveConfiguration] as string;
      string up = copy;
      if (copy != null && (String.Compare(up, s, true) == 0))
        s = copy;
      return s;
    }

    /// <summary>
    /// Hands the target saved by StartDebug(DebugTarget) to the wrapped service; does nothing when
    /// no target is saved, as after AfterTerminate has cleared it.
    /// </summary>
    public void StartDebug()
    {
      if (this.startTarget != null)
        Instance.StartDebug(this.startTarget);
      return;
    }

    private void PrepareTraceLevel()
    {
    }

    public DebugStatus Status
    {
      get { return Instance.Status; }
    }

    public IDebugContext DebugContext
    {
      get { return Instance.DebugContext; }
    }

    public bool IsDocumentDebugging(string docPath)
    {
      return Instance.IsDocumentDebugging(docPath);
    }

    /// <summary>
    /// Launches through the Visual Studio shell rather than the wrapped service: saves the target,
    /// takes the shell debugger and DTE from the provider, subscribes to process events, then
    /// passes one VsDebugTargetInfo naming VsDebugEngine by its class GUID.
    /// </summary>
    public void StartDebug(DebugTarget target)
    {
      VsLogger.Trace();
      startTarget = target;
      debugger = serviceProvider.GetService(typeof(SVsShellDebugger)) as IVsDebugger;
      dteService = serviceProvider.GetService(typeof(DTE)) as DTE;
      devDebugger2 = ((_DTE)this.dteService).Events.DebuggerEvents;
      SubscribeProcessEvents(true);
      PrepareTraceLevel();
      VsDebugTargetInfo dbgInfo = new VsDebugTargetInfo();
      // cbSize carries the unmanaged size of the structure, measured from the value itself.
      dbgInfo.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(dbgInfo);
      dbgInfo.clsidCustom = typeof(VsDebugEngine).GUID;
      dbgInfo.dlo = DEBUG_LAUNCH_OPERATION.DLO_CreateProcess;
      dbgInfo.bstrCurDir = null;
      dbgInfo.bstrExe = "Devart Debugger";
      dbgInfo.bstrArg = null;
      dbgInfo.bstrRemoteMachine = null;
      dbgInfo.fSendStdoutToOutputWindow = 0;
      dbgInfo.grfLaunch = 0;

      // The structure is copied into unmanaged memory because LaunchDebugTargets takes a pointer;
      // the count of 1 below matches this single block.
      IntPtr pInfo = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)dbgInfo.cbSize);
      try
      {
        // false because the block is fresh and holds no earlier strings to free.
        System.Runtime.InteropServices.Marshal.StructureToPtr(dbgInfo, pInfo, false);

        int hr = debugger.LaunchDebugTargets(1, pInfo);
        VsLogger.Trace("IVsDebugger.LaunchDebugTargets() = " + hr.ToString("X"));
        // A failing HRESULT becomes an exception here, and the catch only logs it, so a failed
        // launch never reaches the caller.
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
      }
      catch (Exception ex)
      {
        VsLogger.TraceException(ex);
      }
      finally
      {
        // Frees the strings that StructureToPtr allocated inside the block before freeing the
        // block itself; this runs even when marshalling or the launch failed.
        System.Runtime.InteropServices.Marshal.DestroyStructure(pInfo, typeof(VsDebugTargetInfo));
        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pInfo);
      }
    }

    public void Continue(StepKind stepKind)
    {
      this.Instance.Continue(stepKind);
    }

    public void CauseBreak()
    {
      this.Instance.CauseBreak();
    }

    public void RunToCursor(IDebugDocument document, Point cursorPosition)
    {
      this.Instance.RunToCursor(document, cursorPosition);
    }

    public bool TerminateDebug(bool force)
    {
      return this.Instance.TerminateDebug(force);
    }

    public void Restart()
    {      
      this.Instance.Restart();
    }

    public DebugVariable GetVariable(string name, IStackFrame stackFrame)
    {
      return this.Instance.GetVariable(name, stackFrame);
    }

    public IEnumerable<DebugVariable> GetVariables(IStackFrame stackFrame)
    {
      return this.Instance.GetVariables(stackFrame);
    }

    public void SetVariable(DebugVariable dVar, IStackFrame stackFrame, string value)
    {
      this.Instance.SetVariable(dVar, stackFrame, value);
    }

    public Point ValidateBreakpointPosition(Point point, string fileName)
    {
      return this.Instance.ValidateBreakpointPosition(point, fileName);
    }

    public IDebuggerInfo GetDebuggerInfo(Guid engineId)
    {
      return this.Instance.GetDebuggerInfo(engineId);
    }

    public event EventHandler<DebugStartingEventArgs> Starting;
    public event EventHandler<DebugEventArgs> Started;
    public event EventHandler<DebugEventArgs> Resuming;
    public event EventHandler<DebugBreakEventArgs> Break;
    public event EventHandler<EventArgs<DebugVariable>> VariableChanged;
    public event EventHandler<DebugCancelEventArgs> Terminating;
    public event EventHandler BeforeTerminate;
    public event EventHandler AfterTerminate;

    public void Unload()
    {
      SubscribeInstanceEvents(false);
      Instance.Unload();
    }

    /// <summary>
    /// During a pending restart the new start is cancelled and its target kept for AfterTerminate
    /// to relaunch; otherwise the event passes on unchanged.
    /// </summary>
    private void DebuggerStarting(object sender, DebugStartingEventArgs e)
    {
      if (isWaitingTerminate)
      {
        e.Cancel = true;
        this.startTarget = e.Target;
      }
      else
      {
        if (Starting != null)
          Starting(this, e);
      }
    }

    private void DebuggerStarted(object sender, DebugEventArgs e)
    {
      if (Started != null)
        Started(this, e);
    }

    private void DebuggerResuming(object sender, DebugEventArgs e)
    {
      if (Resuming != null)
        Resuming(this, e);
    }

    private void DebuggerBreak(object sender, DebugBreakEventArgs e)
    {
      if (Break != null)
        Break(this, e);
    }

    /// <summary>
    /// The finally block unsubscribes process events and drops the shell references even if a
    /// handler throws, so the next StartDebug fetches them again.
    /// </summary>
    private void DebuggerBeforeTerminate(object sender, EventArgs e)
    {
      try
      {
        if (BeforeTerminate != null)
          BeforeTerminate(this, e);
      }
      finally
      {
        SubscribeProcessEvents(false);
        debugger = null;
        dteService = null;
        devDebugger2 = null;
      }
    }

    /// <summary>
    /// The target is taken and cleared before handlers run, so a handler calling StartDebug() finds
    /// nothing to start.
    /// </summary>
    private void DebuggerAfterTerminate(object sender, EventArgs e)
    {
      DebugTarget target = this.startTarget;
      this.startTarget = null;

      if (this.AfterTerminate != null)
        this.AfterTerminate(this, e);

      bool waitingTerminate = this.isWaitingTerminate;
      // A pending restart is carried to the next termination only while the wrapped service does
      // not yet report Dead.
      this.isWaitingTerminate = this.Instance.Status != DebugStatus.Dead;

      // The relaunch uses the flag as it was before the update above and is queued through
      // SyncInvoke.BeginInvoke instead of being called inline.
      if (waitingTerminate)
        ServiceManager.SyncInvoke.BeginInvoke(new Action<DebugTarget>(this.StartDebug), new object[] { target });
    }

    private void DebuggerTerminating(object sender, DebugCancelEventArgs e)
    {
      if (Terminating != null)
        Terminating(this, e);
    }

    private void Instance_OnVariableChanged(object sender, EventArgs<DebugVariable> e)
    {
      if (VariableChanged != null)
        VariableChanged(this, e);
    }


    #region IVsDebuggerEvents Members

    /// <summary>
    /// Only logs the new mode; returning 0 (S_OK) reports success.
    /// </summary>
    public int OnModeChange(DBGMODE dbgmodeNew)
    {
      VsLogger.Trace(dbgmodeNew);
      return 0;
    }

    #endregion

    #region IDebugEventCallback2 Members

    public int Event(IDebugEngine2 pEngine, IDebugProcess2 pProcess, IDebugProgram2 pProgram, IDebugThread2 pThread, IDebugEvent2 pEvent, ref Guid riidEvent, uint dwAttrib)
    {
      VsLogger.Trace(pEngine, pProcess, pProgram, pThread, pEvent, riidEvent, dwAttrib);
      return 0;
    }

    #endregion

    /// <summary>
    /// Maps the frame chosen in the DTE call stack onto the call stack manager, treating Depth as
    /// 1-based, so Depth 1 selects callStack[0]. A frame that is not StackFrame2, or whose index
    /// falls outside the list (Depth 0, or Depth 5 with four entries), leaves CurrentFrame
    /// unchanged.
    /// </summary>
    void handleCallStackStackFrameChanged(EnvDTE.Process process, EnvDTE.Program program, EnvDTE.Thread thread, EnvDTE.StackFrame frame)
    {
      VsLogger.Trace(process, program, thread, frame);
      StackFrame2 stackFrame = frame as StackFrame2;
      if (stackFrame == null)
        return;
      int num = (int)stackFrame.Depth - 1;
      ICallStackManager csm = ServiceManager.GetService<ICallStackManager>();
      IList<IStackFrame> callStack = csm.CallStack;
      if (num < 0 || callStack.Count <= num)
        return;
      csm.CurrentFrame = callStack[num];
    }

    IVsServiceProvider serviceProvider;
    uint eventCookie;

    /// <summary>
    /// Target of the last launch, kept for StartDebug() and for a relaunch after termination.
    /// </summary>
    DebugTarget startTarget;
    /// <summary>
    /// Set after termination while the wrapped service reports a status other than Dead; while it
    /// is set, new starts are deferred.
    /// </summary>
    bool isWaitingTerminate;

    /// <summary>
    /// Shell objects obtained in StartDebug(DebugTarget) and released in DebuggerBeforeTerminate.
    /// </summary>
    IVsDebugger debugger;
    DTE dteService;
    DebuggerEvents devDebugger2;

    IDebuggerService instance;
  }

}
