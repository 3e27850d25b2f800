/*
 * Reports a breakpoint that failed to bind. It keeps the pending breakpoint, request, program and
 * thread it was built with, returns the pending breakpoint as given, and builds a
 * VsDebugErrorBreakpointResolution from the other three.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell;

namespace Devart.Shell.Vs
{
    public class VsDebugErrorBreakpoint : IDebugErrorBreakpoint2
    {
        private IDebugPendingBreakpoint2 m_PendingBreakpoint;
        private IDebugBreakpointRequest2 m_Request;
        private IDebugProgram2 m_Program;
        private IDebugThread2 m_Thread;

        public VsDebugErrorBreakpoint(IDebugPendingBreakpoint2 pendingBP, IDebugBreakpointRequest2 request, IDebugProgram2 program, IDebugThread2 thread)
        {
            m_PendingBreakpoint = pendingBP;
            m_Request = request;
            m_Program = program;
            m_Thread = thread;
        }

        #region IDebugErrorBreakpoint2 Members

        public int GetBreakpointResolution(out IDebugErrorBreakpointResolution2 ppErrorResolution)
        {
            // A new resolution object is made on each call; none is cached.
            ppErrorResolution = new VsDebugErrorBreakpointResolution(m_Request, m_Program, m_Thread);
            return VSConstants.S_OK;
        }

        public int GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBreakpoint)
        {
            ppPendingBreakpoint = m_PendingBreakpoint;
            return VSConstants.S_OK;
        }
        #endregion
    }
}
