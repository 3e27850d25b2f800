/*
 * Connects the debugger host to a single SqlDebugProgram. LaunchSuspended must run first: it
 * creates the program and initializes it. ContinueFromSynchronizePoint and DestroyProgram read the
 * stored program without a null check, so they must come after launch. BindBreakpoint and
 * UnbindBreakpoint are the exception and quietly do nothing before launch. The program reports
 * back through the On* methods, and each one raises the matching event only when someone has
 * subscribed.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using System.Runtime.InteropServices;
using Devart.Shell;
using Microsoft.CSharp;

namespace Devart.SytaTor.Debugging.Sql
{
	// Represents the SQL debug engine.
	[Guid("E2E18DBA-84BC-4AB0-A192-A3C8A40DCAE7")]
	public class SqlDebugEngine : IDebugEngine
	{
		/// <summary>
		/// Set by LaunchSuspended, and each new launch replaces it, so the engine drives one
		/// program at a time.
		/// </summary>
		private SqlDebugProgram debugProgram;
		/// <summary>
		/// Backing delegates for the events declared below; the On* methods invoke them after a
		/// null check.
		/// </summary>
		private EventHandler<DebugProgramEventArgs> debugEngine_ProgramBreak;
		private EventHandler<DebugProgramEventArgs> debugEngine_ProgramLaunched;
		private EventHandler<DebugProgramEventArgs> debugEngine_ProgramTerminated;
		private EventHandler<DebugErrorEventArgs> debugEngine_EngineError;
		private EventHandler<DebugErrorEventArgs> debugEngine_InterpreterError;
		private EventHandler<DebugErrorEventArgs> debugEngine_UnhandledException;

		// Returns the debug engine name.
		public string Name
		{
			get
			{
				return DbStringsRes.SqlDE;
			}
		}

		// Gets a value indicating the program.
		public IDebugProgram Program
		{
			get
			{
				return debugProgram;
			}
		}

		// Initializes a new instance of the SqlDebugEngine class.
		public SqlDebugEngine()
		{
		}

		// Launches the debugging process.
		public void LaunchSuspended(IDebugTarget target)
		{
			// The program keeps a reference back to this engine so it can call the On* methods
			// during execution.
			debugProgram = new SqlDebugProgram(this, target);
			debugProgram.InitDebugProcess();
		}

		// Continues the debug process.
		public void ContinueFromSynchronizePoint()
		{
			// Throws a NullReferenceException if LaunchSuspended has not run yet.
			debugProgram.Continue();
		}

		// Synchronizes the call stack.
		public void Synchronize()
		{
		}

		// Creates a breakpoint to debug.
		public IBreakpoint CreateBreakpoint(BreakpointRequest request)
		{
			// The new breakpoint is not bound yet; SqlBreakpoint.Bind calls back into
			// BindBreakpoint.
			SqlBreakpoint sqlBreakpoint = new SqlBreakpoint(request, this);

			return sqlBreakpoint;
		}

		// Destroys the debugging program.
		public void DestroyProgram(IDebugProgram program)
		{
			// The program argument is ignored and the stored program is acted on.
			// SqlDebugProgram.CanTerminate returns true, so Terminate is the path taken.
			if (debugProgram.CanTerminate)
			{
				debugProgram.Terminate();
				return;
			}
			debugProgram.Destroy();
		}

		// Bind the breakpoint in the engine.
		public void BindBreakpoint(IBreakpoint breakpoint)
		{
			// Before launch this returns without error, so SqlBreakpoint.Bind still marks the
			// breakpoint as Bound.
			if (debugProgram != null)
			{
				debugProgram.BindBreakpoint(breakpoint);
			}
		}

		// Unbind the breakpoint in the engine.
		public void UnbindBreakpoint(IBreakpoint breakpoint)
		{
			if (debugProgram != null)
			{
				// With no program yet, there is nothing to remove and the call is a no-op.
				debugProgram.UnbindBreakpoint(breakpoint);
			}
		}

		// Handles the Program is Loaded event.
		public void OnProgramLoaded(SqlDebugProgram debugProgram)
		{
			// Raised once InitDebugProcess has built the initial stack frame; there is no break,
			// so the reason is None.
			if (debugEngine_ProgramLaunched != null)
			{
				debugEngine_ProgramLaunched(this, new DebugProgramEventArgs(debugProgram, BreakReason.None));
			}
		}

		// Handles the Program Break event.
		public void OnProgramBreak(SqlDebugProgram debugProgram, BreakReason breakReason)
		{
			// The reason comes from the program's StatementExecuting handler, for example Step or
			// Breakpoint.
			if (debugEngine_ProgramBreak != null)
			{
				debugEngine_ProgramBreak(this, new DebugProgramEventArgs(debugProgram, breakReason));
			}
		}

		// Handles the Program Terminated event
		public void OnProgramTerminated(SqlDebugProgram debugProgram)
		{
			if (debugEngine_ProgramTerminated != null)
			{
				debugEngine_ProgramTerminated(this, new DebugProgramEventArgs(debugProgram, BreakReason.None));
			}
		}

		// Handles the Interpreter Error Event
		public void OnInterpreterError(SqlDebugProgram debugProgram, Exception exception, IDebugDocument debugDocument)
		{
			// SqlDebugProgram's Failed handler passes null for both the exception and the
			// document.
			if (debugEngine_InterpreterError != null)
			{
				debugEngine_InterpreterError(this, new DebugErrorEventArgs(exception, debugDocument));
			}
		}

		// Handles the Engine Error event.
		public void OnEngineError(SqlDebugProgram debugProgram, Exception exception)
		{
			// Carries no document, unlike the interpreter and exception events.
			if (this.debugEngine_EngineError != null)
			{
				this.debugEngine_EngineError(this, new DebugErrorEventArgs(exception));
			}
		}

		// Handles the Exception event
		public void OnException(SqlDebugProgram debugProgram, Exception exception, IDebugDocument debugDocument)
		{
			if (debugEngine_UnhandledException != null)
			{
				debugEngine_UnhandledException(this, new DebugErrorEventArgs(exception, debugDocument));
			}
		}

        public void Compile(IDbObject dbObject, bool debug)
        {
            throw new NotSupportedException();
        }

		// This event is triggered in the program break handler.
		public event EventHandler<DebugProgramEventArgs> ProgramBreak
		{
			add
			{
				debugEngine_ProgramBreak += value;
			}
			remove
			{
				debugEngine_ProgramBreak -= value;
			}
		}

		public event EventHandler<DebugProgramEventArgs> ProgramLaunched
		{
			add
			{
				debugEngine_ProgramLaunched += value;
			}
			remove
			{
				debugEngine_ProgramLaunched -= value;
			}
		}

		public event EventHandler<DebugProgramEventArgs> ProgramTerminated
		{
			add
			{
				debugEngine_ProgramTerminated += value;
			}
			remove
			{
				debugEngine_ProgramTerminated -= value;
			}
		}

		public event EventHandler<DebugErrorEventArgs> EngineError
		{
			add
			{
				debugEngine_EngineError += value;
			}
			remove
			{
				debugEngine_EngineError -= value;
			}
		}

		public event EventHandler<DebugErrorEventArgs> InterpreterError
		{
			add
			{
				debugEngine_InterpreterError += value;
			}
			remove
			{
				debugEngine_InterpreterError -= value;
			}
		}

		public event EventHandler<DebugErrorEventArgs> UnhandledException
		{
			add
			{
				debugEngine_UnhandledException += value;
			}
			remove
			{
				debugEngine_UnhandledException -= value;
			}
		}

	}
}
