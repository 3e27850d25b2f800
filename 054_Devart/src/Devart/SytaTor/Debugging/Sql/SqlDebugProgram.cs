/*
 * Debugs one SQL document by hooking the document's asynchronous SQL executor. InitDebugProcess
 * subscribes to the executor's Done, StatementExecuting and Failed events and to the connection's
 * StateChange, then builds the first stack frame. The first Continue starts execution; each later
 * Continue releases the executor's monitor. Before every statement, the StatementExecuting handler
 * uses stepKind, the aborting flag and the breakpoint list to decide whether to break. On a break
 * it records the statement range in a frame, enters the executor's monitor and raises
 * ProgramBreak. Done unhooks everything and reports termination, and a closed connection triggers
 * Terminate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.Shell;
using Devart.Shell.Utils;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using Microsoft.CSharp;

namespace Devart.SytaTor.Debugging.Sql
{
	// Represents the SQL debug program.
	public class SqlDebugProgram : IDebugProgram
	{
		/// <summary>
		/// Tags the phase in which an engine error happened when it is passed to
		/// debugEngine_EngineError.
		/// </summary>
		private enum EngineErrorIndex
		{
			DebugProcessInit,
			ProgramExecution,
			BreakpointBinding
		}

		private SqlDebugEngine debugEngine;
		private IDebugTarget debugTarget;
		private SqlStackFrame stackFrame;
		private IDebugDocument debugDocument;
		/// <summary>
		/// The document's AsyncSqlOperation, captured in InitDebugProcess; every executor
		/// subscription is made on this object.
		/// </summary>
		private IAsyncSqlOperation executor;
		/// <summary>
		/// Written by Continue and CauseBreak and read in the StatementExecuting handler. Once it
		/// is true, the next statement breaks whatever the step kind, and only Continue clears it.
		/// </summary>
		private volatile bool aborting = false;
		/// <summary>
		/// Index 0 holds the newest frame, because new frames are inserted at the front.
		/// SqlStackFrame removes itself from this list when its executor is done.
		/// </summary>
		private List<SqlStackFrame> callStack = new List<SqlStackFrame>();
		/// <summary>
		/// Filled by BindBreakpoint; CheckBreakAllowed scans it before each statement.
		/// </summary>
		private List<SqlBreakpoint> breakpoints = new List<SqlBreakpoint>();
		private StepKind stepKind;
		private volatile bool terminated = false;
		/// <summary>
		/// False until the first Continue, which starts execution instead of releasing a lock.
		/// </summary>
		private bool processRunning = false;
		private EventHandler<AsyncOperationEventArgs> operationEventHandler;
		private EventHandler<AsyncExceptionEventArgs> operationExceptionHandler;
		private EventHandler<StatementExecutingEventArgs> statementExecutingHandler;
		/// <summary>
		/// Executors whose monitor this program has entered. It keeps Monitor.Enter to once per
		/// executor and lets Monitor.Exit run only for executors actually held.
		/// </summary>
		private List<IAsyncSqlOperation> lockedOperations = new List<IAsyncSqlOperation>();
		private EventHandler provider_StateChange;

		// Initializes a new instance of the SqlDebugProgram class.
		public SqlDebugProgram(IDebugEngine debugEngine, IDebugTarget target)
		{
			this.debugEngine = (SqlDebugEngine)debugEngine;
			this.debugTarget = target;

			// The delegate is kept in a field so the same instance can be unsubscribed later.
			provider_StateChange = new EventHandler(provider_StateChange_Handler);
		}

		// Gets a value indicating the call stack.
		public IList CallStack
		{
			get
			{
				return callStack;
			}
		}

		// Gets a value indicating if an can terminate.
		public bool CanTerminate
		{
			get
			{
				return true;
			}
		}

		// Gets a value indicating if an can break.
		public bool CanBreak
		{
			get
			{
				return true;
			}
		}

		// Gets a value indicating the debug engine.
		public IDebugEngine DebugEngine
		{
			get
			{
				return debugEngine;
			}
		}

		// Gets a value indicating if an has been terminated.
		public bool Terminated
		{
			get
			{
				return terminated;
			}
		}

        #region Internal Methods

        // Initializes the debug process.
        public void InitDebugProcess()
        {
            // Only document targets are supported; project and program targets throw
            // NotSupportedException.
            switch (debugTarget.TargetType)
            {
                case DebugTargetType.Project:
                    throw new NotSupportedException();

                case DebugTargetType.Program:
                    throw new NotSupportedException();

                case DebugTargetType.Document:
                    debugDocument = (IDebugDocument)debugTarget.TargetData;
                    break;
            }

            // The document must also be an ISqlDocument. Each handler is stored in a field so the
            // exact same delegate can be removed in the error path and in the Done handler.
            executor = ((ISqlDocument)debugDocument).AsyncSqlOperation;
            operationEventHandler = new EventHandler<AsyncOperationEventArgs>(AsyncOperation_Operation);
            executor.Done += operationEventHandler;

            statementExecutingHandler = new EventHandler<StatementExecutingEventArgs>(AsyncOperation_StatementExecuting);
            executor.StatementExecuting += statementExecutingHandler;

            operationExceptionHandler = new EventHandler<AsyncExceptionEventArgs>(AsyncOperation_Exception);
            executor.Failed += operationExceptionHandler;

            // Documents with a connection get watched, so that losing the connection ends the
            // session.
            IConnectable connectableControl = debugDocument as IConnectable;

            if (connectableControl != null)
            {
                connectableControl.ConnectionSupport.StateChange += provider_StateChange;
            }

            // debugging entire document only
            try
            {
                // The whole document runs as one frame. SqlStackFrame subscribes to the executor's
                // Done event itself, so it drops out of callStack when execution finishes.
                stackFrame = new SqlStackFrame(new SqlDocumentContext(((IDocument)debugDocument).Moniker, ((IDocument)debugDocument).EditorFactoryId), this, executor);
                callStack.Add(stackFrame);
                debugEngine.OnProgramLoaded(this);
            }
            catch (Exception exception)
            {
                // Initialization failed, so every subscription made above is undone and
                // termination is reported instead of load. The exception is not rethrown.
                this.debugEngine_EngineError(EngineErrorIndex.DebugProcessInit, exception);
                executor.Done -= operationEventHandler;
                executor.StatementExecuting -= statementExecutingHandler;
                executor.Failed -= operationExceptionHandler;
                if (connectableControl != null)
                {
                    connectableControl.ConnectionSupport.StateChange -= provider_StateChange;
                }
                debugEngine.OnProgramTerminated(this);
                return;
            }
        }

		// Continues debugging.
		public void Continue()
		{
			// Clearing the flag means the next statement breaks only through the step kind or a
			// breakpoint.
			aborting = false;
			if (!processRunning)
			{
				// The first call starts running the document.
				processRunning = true;
				((ISqlDocument)debugDocument).StartExecution();
				return;
			}
			// Later calls resume from a break by releasing the monitor taken on the current
			// frame's executor.
			this.UpdateExecutorControls(stackFrame.Executor);
		}

		// Continues debugging with synchronization.
		public void Continue(StepKind stepKind)
		{
			// Only records the step kind. It takes effect at the next StatementExecuting and does
			// not resume execution.
			this.stepKind = stepKind;
		}

		// Causes the target program to break.
		public void CauseBreak()
		{
			// The StatementExecuting handler breaks at the next statement, because aborting is
			// checked after the step-kind switch.
			aborting = true;
		}

		// Destroys the debugging program.
		public void Destroy()
		{
			Terminate();
		}

		// Terminates debugging.
		public void Terminate()
		{
			// Unsubscribes first, so no further statement can cause a break while the session
			// shuts down.
			executor.StatementExecuting -= statementExecutingHandler;

			// Clears the moniker on every frame except the last one, which is the oldest since
			// frames are inserted at index 0. callStack must not be empty, or the index below
			// becomes -1.
			for (int i = 0; i < callStack.Count - 1; i++)
			{
				callStack[i].Executor.Moniker = String.Empty;
			}
			// The oldest frame keeps its moniker while its document is still open.
			if (ServiceManager.Documents.FindDocument(callStack[callStack.Count - 1].DocumentContext.Document) == null)
			{
				callStack[callStack.Count - 1].Executor.Moniker = String.Empty;
			}

			// Cancels only an executor that has not already been cancelled or finished.
			if (stackFrame.Executor.CancelRequested == false && stackFrame.Executor.IsDone == false)
			{
				stackFrame.Executor.Cancel();
			}

			// Releases any monitor still held from a break on the current executor.
			this.UpdateExecutorControls(stackFrame.Executor);
		}

		// Binds the breakpoint to the source.
		public void BindBreakpoint(IBreakpoint breakpoint)
		{
			// A DebugException carrying BreakpointIllegalPosition is what makes SqlBreakpoint.Bind
			// set its status to BadCodeDoc.
			if (BreakpointIsBound(breakpoint))
			{
				breakpoints.Add((SqlBreakpoint)breakpoint);
			}
			else
			{
				throw new DebugException(DbErrorsRes.BreakpointIllegalPosition);
			}
		}

		// Unbinds the breakpoint from source.
		public void UnbindBreakpoint(IBreakpoint breakpoint)
		{
			// Removes the first matching reference; if the breakpoint is not in the list, nothing
			// happens.
			breakpoints.Remove((SqlBreakpoint)breakpoint);
		}

		// Returns true if the breakpoint is bound, false otherwise.
		private bool BreakpointIsBound(IBreakpoint breakpoint)
		{
			return true;
		}

        #endregion

        #region Private Methods

        // Handles the Debugger Engine Error event.
        private void debugEngine_EngineError(EngineErrorIndex errorIndex, Exception exception)
        {
        }

        // Acquires a lock upon the executor.
        private void LockExecutor(IAsyncSqlOperation executor)
        {
            // The membership check means the monitor is entered at most once per executor, which
            // keeps each Enter paired with exactly one Exit.
            if (lockedOperations.IndexOf(executor) < 0)
            {
                System.Threading.Monitor.Enter((object)executor);
                lockedOperations.Add(executor);
            }
        }

        // Unlocks the operation.
        private void UpdateExecutorControls(IAsyncSqlOperation executor)
        {
            // Does nothing if this program does not hold the executor's monitor.
            int iPos = lockedOperations.IndexOf(executor);

            if (iPos >= 0)
            {
                System.Threading.Monitor.Exit((object)executor);
                lockedOperations.RemoveAt(iPos);
            }
        }

        // Helper method to search stack frame by executor.
        private SqlStackFrame FindStackFrame(IAsyncSqlOperation executor)
        {
            // Linear scan that returns null when no frame has been created for the executor yet.
            for (int i = 0; i < callStack.Count; i++)
            {
                SqlStackFrame stackFrame = callStack[i];
                if (stackFrame.Executor == executor)
                {
                    return stackFrame;
                }
            }

            return null;
        }

        // Helper method to calculate the umber of rows of text.
        private Size GetRowLength(string text, int offset, int line_position)
        {
            int lines = 0; //counting number of rows of text
            int pos = 0;   //count of columns in current line

            System.Diagnostics.Debug.Assert(text != null);

            if (offset > text.Length)
            {
                offset = text.Length;
            }

            for (int i = 0; i < offset; i++)
            {
                if (text[i] == '\n')
                {
                    lines++;
                    pos = 0;
                }
                else
                {
                    pos++;
                }
            }

            return (new Size(Math.Abs(pos - line_position), lines));
        }

        private bool CheckBreakAllowed(IAsyncSqlOperation executor, StatementExecutingEventArgs e)
        {
            Size szStat = GetRowLength(e.Text, e.Offset + e.Length, e.LinePosition);
            int end_from_line_position = e.LinePosition + szStat.Width;
            int end_from_line_number = e.LineNumber + szStat.Height;

            foreach (IBreakpoint breakpoint in breakpoints)
            {
                Point bkpointPos = breakpoint.BreakpointRequest.Position;

                // Only enabled breakpoints whose document moniker matches the executor's moniker
                // are considered.
                if ((breakpoint.Enabled) &&
                    (MiscUtils.CompareMonikers(breakpoint.BreakpointRequest.Document, executor.Moniker))
                    )
                {
                    // Hits when the breakpoint's (line, column) lies between the statement's start
                    // and end, inclusive and compared line first. With the example above, a
                    // breakpoint at X=0, Y=5 hits, because 5 > 4 and 0 <= 5.
                    if ((bkpointPos.Y > e.LineNumber || (bkpointPos.Y == e.LineNumber && bkpointPos.X >= e.LinePosition)) &&
                        (bkpointPos.Y < end_from_line_number || (bkpointPos.Y == end_from_line_number && bkpointPos.X <= end_from_line_position)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Events Handlers

        // Handles the AsyncOperation Operation event.
        private void AsyncOperation_Operation(object sender, AsyncOperationEventArgs e)
        {
            // Execution has finished. Every subscription is removed, so this handler runs only
            // once, and the engine then raises ProgramTerminated.
            terminated = true;

            executor.Done -= operationEventHandler;
            executor.StatementExecuting -= statementExecutingHandler;
            executor.Failed -= operationExceptionHandler;
            IConnectable connectable = debugDocument as IConnectable;
            if (connectable != null)
            {
                connectable.ConnectionSupport.StateChange -= provider_StateChange;
            }

            debugEngine.OnProgramTerminated(this);
        }

        // Handels the AsyncOperation StatementExecuting event.
        private void AsyncOperation_StatementExecuting(object sender, StatementExecutingEventArgs e)
        {
            // The executor raising the event may differ from the current frame's executor, so the
            // frame is looked up accordingly.
            IAsyncSqlOperation executor = (IAsyncSqlOperation)sender;
            BreakReason breakReason = BreakReason.None;
            SqlStackFrame stackFrame = null;

            // For the current executor, the current frame is reused only if it is still in
            // callStack, since it removes itself on Done.
            if (executor != this.stackFrame.Executor)
            {
                stackFrame = FindStackFrame(executor);
            }
            else if (callStack.Contains(this.stackFrame))
            {
                stackFrame = this.stackFrame;
            }

            // Out always breaks. Over breaks in the current executor, or in another one that has a
            // frame or hits a breakpoint. Into breaks, with reason None, in another executor that
            // has a frame, and otherwise only on a breakpoint. Line breaks only on a breakpoint.
            switch (stepKind)
            {
                case StepKind.Out:
                    aborting = true;
                    breakReason = BreakReason.Breakpoint;
                    break;
                case StepKind.Over:
                    if (executor != this.stackFrame.Executor)
                    {
                        if (stackFrame != null || CheckBreakAllowed(executor, e))
                        {
                            breakReason = BreakReason.Step;
                            aborting = true;
                        }
                    }
                    else
                    {
                        breakReason = BreakReason.Breakpoint;
                        aborting = true;
                    }
                    break;
                case StepKind.Into:
                    if (executor != this.stackFrame.Executor && stackFrame != null)
                    {
                        aborting = true;
                    }
                    else if (CheckBreakAllowed(executor, e))
                    {
                        breakReason = BreakReason.Step;
                        aborting = true;
                    }
                    break;
                case StepKind.Line:
                    if (CheckBreakAllowed(executor, e))
                    {
                        breakReason = BreakReason.Step;
                        aborting = true;
                    }
                    break;
            }

            // The flag may already be true from CauseBreak or an earlier break, even if no case
            // above set it.
            if (aborting)
            {
                if (stackFrame != null)
                {
                    this.stackFrame = stackFrame;
                }
                else
                {
                    // An executor with no frame gets a new frame at the top of the call stack.
                    this.stackFrame = new SqlStackFrame(new SqlDocumentContext(executor.Moniker, executor.ConnectionSupport.Factory.EditorFactoryId), this, executor);
                    callStack.Insert(0, this.stackFrame);
                }

                ((SqlDocumentContext)this.stackFrame.DocumentContext).StatementRange = new Rectangle(
                    new Point(e.LinePosition, e.LineNumber),
                    GetRowLength(e.Text, e.Offset + e.Length, e.LinePosition));
                // The monitor is entered before ProgramBreak is raised and is held until Continue
                // or Terminate releases it.
                LockExecutor(executor);
                debugEngine.OnProgramBreak(this, breakReason);
            }
            else
            {
                // No break: any monitor still held on this executor is released.
                UpdateExecutorControls(executor);
            }
        }

        // Handles the AsyncOperation Exception event.
        private void AsyncOperation_Exception(object sender, AsyncExceptionEventArgs e)
        {
            // Aborted operations, such as those caused by cancelling, are not reported; any other
            // failure raises InterpreterError.
            if (!(e.Exception is OperationAbortedException))
            {
                debugEngine.OnInterpreterError(this, null, null);
            }
        }

        /// <summary>
        /// Ends the session as soon as the document's connection is no longer open.
        /// </summary>
        private void provider_StateChange_Handler(object sender, EventArgs e)
        {
            IConnectable connectable = debugDocument as IConnectable;

            if (connectable != null && !connectable.ConnectionSupport.IsOpen)
            {
                this.Terminate();
            }
        }

        #endregion
    }
}
