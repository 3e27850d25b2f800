/*
 * Wraps variable lookup and evaluation for the debugger's expression interfaces.
 * VsDebugExpressionContext.ParseText resolves text to a DebugVariable through the debugger service
 * for its stack frame and wraps it in a VsDebugExpression. Evaluation only builds a
 * VsDebugProperty from the frame, code and variable. Async evaluation runs EvaluateSync on a new
 * thread and then sends an ExpressionEvaluationComplete event through the engine, passing the
 * expression and the result. The thread field marks a running evaluation: it blocks a second async
 * call, and Abort clears it.
 */
using System.Diagnostics;
using System.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell.Debugger;
using System.Threading;
using System;

namespace Devart.Shell.Vs {
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class VsDebugExpression : IDebugExpression2 {

		public VsDebugExpression(IStackFrame frame, VsDebugEngine engine, string code, DebugVariable variable) {
			this.stackFrame = frame;
			this.engine = engine;
			this.code = code;
			this.variable = variable;
		}

		#region IDebugExpression2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public int Abort() {
			TraceLog.TraceEnter();
			// With no evaluation running, Abort fails. Errors from aborting are logged but not
			// returned, and the field is cleared so a new evaluation can start.
			if (thread == null)
				return VSConstants.E_FAIL;
			try {
				thread.Abort();
			}
			catch (Exception exc) {
				TraceLog.LogException(exc);
			}
			thread = null;
			return VSConstants.S_OK;
		}

		private void EvaluateThread(object obj) {
			IDebugProperty2 ppResult;
			EvaluateSync(0, UInt32.MaxValue, null, out ppResult);
			// The field is cleared before the completion event is sent, so a handler can start
			// another evaluation without a busy error.
			thread = null;
			engine.EventsSender.Send(DebugEvent.ExpressionEvaluationComplete, this, ppResult);
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public int EvaluateAsync(uint dwFlags, IDebugEventCallback2 pExprCallback) {
			TraceLog.TraceEnter();
			// Only one async evaluation may run per expression at a time.
			if (thread != null)
				return VsDebugConstants.E_EVALUATE_BUSY_WITH_EVALUATION;

			// dwFlags and pExprCallback are not used; completion is reported through the engine's
			// event sender.
			thread = new Thread(new ParameterizedThreadStart(EvaluateThread));
			thread.Start();
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public int EvaluateSync(uint dwFlags, uint dwTimeout, IDebugEventCallback2 pExprCallback, out IDebugProperty2 ppResult) {
			TraceLog.TraceEnter();
			// Flags, timeout and callback are ignored, and the result is always a new property, so
			// this method always succeeds.
			ppResult = new VsDebugProperty(stackFrame, code, variable, null);
			return VSConstants.S_OK;
		}
		#endregion

		#region Private Fields
		IStackFrame stackFrame;
		VsDebugEngine engine;
		string code;
		DebugVariable variable;
		Thread thread;
		#endregion
	}

	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class VsDebugExpressionContext : IDebugExpressionContext2 {

		public VsDebugExpressionContext(IStackFrame frame, VsDebugEngine engine) {
			this.stackFrame = frame;
			this.engine = engine;
		}

		#region IDebugExpressionContext2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public int GetName(out string pbstrName) {
			TraceLog.TraceEnter();
			pbstrName = "";
			// No name is provided; the caller gets an empty string and E_NOTIMPL.
			return VSConstants.E_NOTIMPL;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public int ParseText(string pszCode, uint dwFlags, uint nRadix, out IDebugExpression2 ppExpr, out string pbstrError, out uint pichError) {
			TraceLog.TraceEnter(pszCode, dwFlags, nRadix);
			ppExpr = null;
			pbstrError = "";
			pichError = 0;
			try {
				DebugVariable variable = ServiceManager.Debugger.GetVariable(pszCode, stackFrame);
				if (variable == null) {
					// An unknown name returns S_FALSE with a formatted message, error position 1
					// and a null expression.
					pbstrError = String.Format(VsShellSR.VariableNotFound, pszCode);
					pichError = 1;
					return VSConstants.S_FALSE;
				}
				else
					ppExpr = new VsDebugExpression(stackFrame, engine, pszCode, variable);
			}
			catch (DebugException exc) {
				// DebugException and MessageException are reported the same way as an unknown
				// name; other exceptions propagate to the caller.
				pbstrError = exc.Message;
				pichError = 1;
				return VSConstants.S_FALSE;
			}
			catch (MessageException exc) {
				pbstrError = exc.Message;
				pichError = 1;
				return VSConstants.S_FALSE;
			}
			return VSConstants.S_OK;
		}
		#endregion

		#region Private Fields
		IStackFrame stackFrame;
		VsDebugEngine engine;
		#endregion
	}
}
