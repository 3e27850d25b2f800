/*
 * Implements a debug engine that Visual Studio drives through IDebugEngine2 and
 * IDebugEngineLaunch2. It forwards run control (break, continue, step, terminate) to the shared
 * IDebuggerService and turns that service's events back into Visual Studio debug events. On
 * launch, LaunchSuspended records the port, event callback and process, and ResumeProcess then
 * creates the program and registers it with the port. Attach instead creates its own event sender
 * and starts the pending target. Every event goes out through the EventsSender created in
 * LaunchSuspended or Attach, so nothing can be reported before one of those runs. Pending
 * breakpoints are kept in a map keyed by the service's own breakpoint, so that a hit can be traced
 * back to its Visual Studio object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using PtmStatement = Microsoft.VisualStudio.TextManager.Interop.Statement;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Diagnostics;
using Devart.Shell.Debugger;
using Microsoft.Win32;
using Devart.Shell.SystemTypes;
using Devart.Shell.Compiler;

namespace Devart.Shell.Vs
{
    /// <summary>
    /// COM-visible with a fixed GUID; both Id and GetEngineId read it through GetType().GUID, so
    /// changing it changes the engine identity reported to the debugger.
    /// </summary>
    [ComVisible(true)]
    [Guid("60059D79-609C-4BEA-9EDC-993A347C0A1E")]
    public class VsDebugEngine : IDebugEngine2, IDebugEngineLaunch2
    {
        private const string EngineName = "DevartDebugEngine";
        
        /// <summary>
        /// Created in Attach or LaunchSuspended and used by every handler below, so it is null
        /// until one of those calls has run.
        /// </summary>
        private EventsSender m_Events;
        private IDebugPort2 m_Port;
        private VsDebugProcess m_Process;
        /// <summary>
        /// Set in ResumeProcess and handed to each pending breakpoint created afterwards.
        /// </summary>
        private VsDebugProgram m_Program;
        private IDebuggerService m_DebuggerService;
        /// <summary>
        /// Maps each service-side breakpoint to the pending breakpoint made for it; filled in
        /// CreatePendingBreakpoint, emptied in OnBreakpointDeleted, and read in OnBreak to find the
        /// bound breakpoints to report.
        /// </summary>
        private Dictionary<IBreakpoint, VsDebugPendingBreakpoint> m_PendingBreakpointsMap = new Dictionary<IBreakpoint, VsDebugPendingBreakpoint>();

        public VsDebugEngine()
        {
            TraceLog.TraceEnter();
            m_DebuggerService = ServiceManager.Debugger;
            // Subscribes to the service events at construction; they are unsubscribed only in
            // OnDebugFinished.
            HookDebugger(true);
        }

        public string Name
        {
            get { return EngineName; }
        }

        public Guid Id
        {
            get { return GetType().GUID; }
        }

        public VsDebugProcess DebugProcess
        {
            get { return m_Process; }
        }

        public VsDebugProgram DebugProgram
        {
            get { return m_Program; }
        }

        public EventsSender EventsSender
        {
            get { return m_Events; }
        }

        /// <summary>
        /// Adds or removes the same three handlers, so the subscribe and unsubscribe sets stay in
        /// step.
        /// </summary>
        private void HookDebugger(bool fHook)
        {
            if (fHook)
            {
                m_DebuggerService.Break += OnBreak;
                m_DebuggerService.Started += OnStarted;
                m_DebuggerService.BeforeTerminate += OnDebugFinished;
            }
            else
            {
                m_DebuggerService.Break -= OnBreak;
                m_DebuggerService.Started -= OnStarted;
                m_DebuggerService.BeforeTerminate -= OnDebugFinished;
            }
        }

        /// <summary>
        /// Counts a match when TextSpan.Contains returns 0 for the position against the span built
        /// from the statement rectangle.
        /// </summary>
        private bool TextLocationEquals(Rectangle range, Point textPosition)
        {
            return TextSpan.FromRectangle(range).Contains(textPosition) == 0;
        }

        /// <summary>
        /// Turns one service break into one event: StepComplete for a step, Breakpoint with the
        /// bound breakpoints when a known breakpoint sits at the current statement, otherwise a
        /// plain Break.
        /// </summary>
        private void OnBreak(object sender, DebugBreakEventArgs e)
        {
            DebugEvent eventInfo = DebugEvent.Break;
            object param = null;

            if (e.BreakReason == Shell.Debugger.BreakReason.Step)
            {
                eventInfo = DebugEvent.StepComplete;
            }
            else if (e.BreakReason == Shell.Debugger.BreakReason.Breakpoint)
            {
                // Index 0 of the call stack is the frame where execution stopped.
                IStackFrame stackFrame = e.CallStack[0];
                IList<IBreakpoint> list = ServiceManager.GetService<IBreakpointManager>()
                    .GetBreakpoints((IBreakpoint bp, ref bool stop) =>
                    {
                        // A breakpoint matches when it is in the frame's document and its position
                        // lies in the frame's statement range; the result is written to stop as
                        // well as returned.
                        stop = bp.Location.DocumentMoniker == stackFrame.DocumentContext.Document && TextLocationEquals(stackFrame.DocumentContext.StatementRange, bp.Location.TextPosition);
                        return stop;
                    });

                // With no matching breakpoint the event stays Break, for example a
                // breakpoint-reason stop on a statement with none set.
                if (list != null && list.Count > 0)
                {
                    eventInfo = DebugEvent.Breakpoint;
                    IEnumDebugBoundBreakpoints2 boundBrks;
                    // Only the first match is reported, and the dictionary indexer throws if that
                    // breakpoint was not created through this engine's CreatePendingBreakpoint.
                    m_PendingBreakpointsMap[list[0]].EnumBoundBreakpoints(out boundBrks);
                    param = boundBrks;
                }
            }

            // param stays null unless a matching breakpoint supplied its bound breakpoints.
            m_Events.Send(eventInfo, param);
        }

        private void OnStarted(object sender, DebugEventArgs e)
        {
            // Announces the engine, program, load completion and entry point, in this order, once
            // the service reports the start.
            m_Events.Send(DebugEvent.EngineCreate);
            m_Events.Send(DebugEvent.ProgramCreate);
            m_Events.Send(DebugEvent.LoadComplete);
            m_Events.Send(DebugEvent.EntryPoint);
        }

        private void OnDebugFinished(object sender, EventArgs e)
        {
            // Unsubscribes first, so no break or start from the service reaches this engine after
            // the program-destroy event.
            HookDebugger(false);
            m_Events.Send(DebugEvent.ProgramDestroy);
        }

        #region Breakpoints

        /// <summary>
        /// Same add/remove pattern as HookDebugger, for a single pending breakpoint's events.
        /// </summary>
        private void HookBreakpoint(VsDebugPendingBreakpoint brk, bool fHook)
        {
            if (fHook)
            {
                brk.Bound += OnBreakpointBound;
                brk.Error += OnBreakpointError;
                brk.Deleted += OnBreakpointDeleted;
            }
            else
            {
                brk.Bound -= OnBreakpointBound;
                brk.Error -= OnBreakpointError;
                brk.Deleted -= OnBreakpointDeleted;
            }
        }

        private void OnBreakpointBound(object sender, BreakpointBoundEventArgs e)
        {
            // The bound event carries an enumerator, so the single newly bound breakpoint is
            // wrapped in a one-item list.
            BoundBreakpointEnumerator boundBreakpoints = new BoundBreakpointEnumerator(new List<IDebugBoundBreakpoint2>() { e.BoundBreakpoint });
            m_Events.Send(DebugEvent.BreakpointBound, boundBreakpoints, e.VsBreakpoint);
        }

        private void OnBreakpointError(object sender, BreakpointErrorEventArgs e)
        {
            m_Events.Send(DebugEvent.BreakpointError, e.ErrorBreakpoint);
        }

        /// <summary>
        /// Detaches the handlers and drops the map entry, so later hits on that service breakpoint
        /// no longer resolve to it in OnBreak.
        /// </summary>
        private void OnBreakpointDeleted(object sender, PendingBreakpointEventArgs e)
        {
            HookBreakpoint(e.VsBreakpoint, false);
            m_PendingBreakpointsMap.Remove(e.RealBreakpoint);
        }
        #endregion
        #region IDebugEngine2 Members

        int IDebugEngine2.Attach(IDebugProgram2[] rgpPrograms, IDebugProgramNode2[] rgpProgramNodes, uint celtPrograms, IDebugEventCallback2 pCallback, uint dwReason)
        {
            TraceLog.TraceEnter();

            // Replaces any sender made in LaunchSuspended with one on this callback; the cast that
            // follows requires the debugger service to be a DebuggerServiceWrapper.
            m_Events = new EventsSender(this, pCallback);
            ((DebuggerServiceWrapper)(object)m_DebuggerService).StartPendingTarget();

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Does nothing; the public CauseBreak below is the one that forwards to the service.
        /// </summary>
        int IDebugEngine2.CauseBreak()
        {
            TraceLog.TraceEnter();

            return VSConstants.S_OK;
        }

        int IDebugEngine2.ContinueFromSynchronousEvent(IDebugEvent2 pEvent)
        {
            TraceLog.TraceEnter(pEvent);

            return VSConstants.S_OK;
        }

        int IDebugEngine2.CreatePendingBreakpoint(IDebugBreakpointRequest2 pBPRequest, out IDebugPendingBreakpoint2 ppPendingBP)
        {
            TraceLog.TraceEnter();

            ppPendingBP = null;
            try
            {
                // Receives m_Program, which is null if ResumeProcess has not run yet.
                var pendingBP = new VsDebugPendingBreakpoint(pBPRequest, m_Program);

                // Add throws on a duplicate service breakpoint; the catch then returns E_FAIL with
                // ppPendingBP still null and no handlers attached, since hooking comes last.
                m_PendingBreakpointsMap.Add(pendingBP.RealBreakpoint, pendingBP);
                ppPendingBP = pendingBP;
                HookBreakpoint(pendingBP, true);
            }
            catch (Exception exc)
            {
                TraceLog.LogException(exc);

                return VSConstants.E_FAIL;
            }

            return VSConstants.S_OK;
        }

        int IDebugEngine2.DestroyProgram(IDebugProgram2 pProgram)
        {
            TraceLog.TraceEnter();

            return VSConstants.S_OK;
        }

        int IDebugEngine2.EnumPrograms(out IEnumDebugPrograms2 ppEnum)
        {
            TraceLog.TraceEnter();

            ppEnum = null;

            return VSConstants.E_NOTIMPL;
        }

        int IDebugEngine2.GetEngineId(out Guid pguidEngine)
        {
            TraceLog.TraceEnter();

            // Same GUID that the Id property returns.
            pguidEngine = GetType().GUID;

            return VSConstants.S_OK;
        }

        int IDebugEngine2.RemoveAllSetExceptions(ref Guid guidType)
        {
            TraceLog.TraceEnter();

            return VSConstants.E_NOTIMPL;
        }

        int IDebugEngine2.RemoveSetException(EXCEPTION_INFO[] pException)
        {
            TraceLog.TraceEnter();

            return VSConstants.E_NOTIMPL;
        }

        int IDebugEngine2.SetException(EXCEPTION_INFO[] pException)
        {
            TraceLog.TraceEnter();

            return VSConstants.E_NOTIMPL;
        }

        int IDebugEngine2.SetLocale(ushort wLangID)
        {
            TraceLog.TraceEnter(wLangID);
            return VSConstants.S_OK;
        }

        int IDebugEngine2.SetMetric(string pszMetric, object varValue)
        {
            TraceLog.TraceEnter(pszMetric, varValue);

            return VSConstants.S_OK;
        }

        int IDebugEngine2.SetRegistryRoot(string pszRegistryRoot)
        {
            TraceLog.TraceEnter(pszRegistryRoot);

            return VSConstants.S_OK;
        }

        #endregion

        #region IDebugEngineLaunch2 Members

        int IDebugEngineLaunch2.CanTerminateProcess(IDebugProcess2 pProcess)
        {
            TraceLog.TraceEnter();

            // S_OK while the service is debugging, S_FALSE otherwise.
            if (m_DebuggerService.IsDebugging())
                return VSConstants.S_OK;
            else
                return VSConstants.S_FALSE;
        }

        int IDebugEngineLaunch2.LaunchSuspended(string pszServer, IDebugPort2 pPort, string pszExe, string pszArgs, string pszDir, string bstrEnv, string pszOptions, uint dwLaunchFlags, uint hStdInput, uint hStdOutput, uint hStdError, IDebugEventCallback2 pCallback, out IDebugProcess2 ppProcess)
        {
            TraceLog.TraceEnter(pszServer, pPort, pszExe, pszArgs, pszDir, bstrEnv, pszOptions, dwLaunchFlags, hStdInput, hStdOutput, hStdError, pCallback);

            // Only records the port, event sender and process; the program is created later in
            // ResumeProcess.
            m_Port = pPort;
            m_Events = new EventsSender(this, pCallback);
            ppProcess = m_Process = new VsDebugProcess(pPort);
            m_DebuggerService = ServiceManager.Debugger;
            return VSConstants.S_OK;
        }

        int IDebugEngineLaunch2.ResumeProcess(IDebugProcess2 pProcess)
        {
            TraceLog.TraceEnter();

            // The stored port must implement IDebugDefaultPort2, whose notify object is used to
            // register the program node.
            IDebugPortNotify2 portNotify;
            (m_Port as Microsoft.VisualStudio.Debugger.Interop.IDebugDefaultPort2).GetPortNotify(out portNotify);

            // Built here so it gets the process and event sender that LaunchSuspended stored.
            m_Program = new VsDebugProgram(this, m_Process, m_Events);

            portNotify.AddProgramNode(m_Program);

            return VSConstants.S_OK;
        }

        int IDebugEngineLaunch2.TerminateProcess(IDebugProcess2 pProcess)
        {
            TraceLog.TraceEnter();
            m_DebuggerService.TerminateDebug(false);

            return VSConstants.S_OK;
        }

        #endregion

        public int CauseBreak()
        {
            m_DebuggerService.CauseBreak();

            return VSConstants.S_OK;
        }

        public int Execute()
        {
            // Resumes through the same Continue call as Step, passing StepKind.None instead of a
            // step kind.
            m_DebuggerService.Continue(StepKind.None);

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Maps the three supported step kinds; any other kind returns S_FALSE without resuming,
        /// and an exception from the service is logged and returned as E_FAIL.
        /// </summary>
        public int Step(enum_STEPKIND sk)
        {
            StepKind kind;
            if (sk == enum_STEPKIND.STEP_INTO)
            {
                kind = StepKind.Into;
            }
            else if (sk == enum_STEPKIND.STEP_OUT)
            {
                kind = StepKind.Out;
            }
            else if (sk == enum_STEPKIND.STEP_OVER)
            {
                kind = StepKind.Over;
            }
            else
            {
                return VSConstants.S_FALSE;
            }

            try
            {
                m_DebuggerService.Continue(kind);
            }
            catch (Exception exc)
            {
                TraceLog.LogException(exc);
                return VSConstants.E_FAIL;
            }

            return VSConstants.S_OK;
        }
    }
}
