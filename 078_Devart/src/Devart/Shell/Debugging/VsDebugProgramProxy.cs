/*
 * Defines a proxy that stands in for a debug program, its node, its attach hook and one of its
 * threads behind a single object. Each method of the four debugger interfaces is implemented
 * explicitly, and most just forward to the matching public field. The host process id and the
 * thread id come from the proxy's own fields instead. The two V7 node calls return without
 * forwarding. Deriving from MarshalByRefObject lets the proxy be handed across application-domain
 * boundaries by reference.
 */
using System;

namespace Devart.Shell.Debugging
{
	public class VsDebugProgramProxy: MarshalByRefObject,
		Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2,
		Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2,
		Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNodeAttach2,
		Microsoft.VisualStudio.Debugger.Interop.IDebugThread2
	{
		/// <summary>
		/// Static, so one subscription receives the OnCreate notification of every proxy instance.
		/// </summary>
		public static event EventHandler OnProgramCreate;

		/// <summary>
		/// Every target field starts null, so whoever creates the proxy must assign Program,
		/// ProgramNode, ProgramNodeAttach and Thread before any forwarded call, or the call throws
		/// NullReferenceException.
		/// </summary>
		public VsDebugProgramProxy()
		{
			this.ProcessId = 0;
			this.ThreadId = 0;
			this.Alive = true;
			this.Program = null;
			this.ProgramNode = null;
			this.ProgramNodeAttach = null;
			this.Thread = null;
		}

		/// <summary>
		/// Raises OnProgramCreate with this proxy as sender and null event args; nothing happens
		/// when there are no subscribers.
		/// </summary>
		public void OnCreate()
		{
			if (OnProgramCreate != null)
				OnProgramCreate(this, null);
		}

		/// <summary>
		/// Starts as true in the constructor.
		/// </summary>
		public bool Alive;
		/// <summary>
		/// Returned by GetHostPid as the host process id, so it must be set before the node is
		/// queried.
		/// </summary>
		public uint ProcessId;

		public Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2 Program;
		public Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2 ProgramNode;
		public Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNodeAttach2 ProgramNodeAttach;
		public Microsoft.VisualStudio.Debugger.Interop.IDebugThread2 Thread;
		/// <summary>
		/// Returned by GetThreadId without consulting Thread.
		/// </summary>
		public uint ThreadId;

		#region IDebugProgram2 Members

		/// <summary>
		/// All IDebugProgram2 members pass their arguments and out parameters straight to Program
		/// and return its HRESULT unchanged.
		/// </summary>
		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.Attach(Microsoft.VisualStudio.Debugger.Interop.IDebugEventCallback2 pCallback)
		{
			return Program.Attach(pCallback);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.CanDetach()
		{
			return Program.CanDetach();
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.CauseBreak()
		{
			return Program.CauseBreak();
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.Continue(Microsoft.VisualStudio.Debugger.Interop.IDebugThread2 pThread)
		{
			return Program.Continue(pThread);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.Detach()
		{
			return Program.Detach();
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.EnumCodeContexts(Microsoft.VisualStudio.Debugger.Interop.IDebugDocumentPosition2 pDocPos, out Microsoft.VisualStudio.Debugger.Interop.IEnumDebugCodeContexts2 ppEnum)
		{
			return Program.EnumCodeContexts(pDocPos, out ppEnum);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.EnumCodePaths(string pszHint, Microsoft.VisualStudio.Debugger.Interop.IDebugCodeContext2 pStart, Microsoft.VisualStudio.Debugger.Interop.IDebugStackFrame2 pFrame, int fSource, out Microsoft.VisualStudio.Debugger.Interop.IEnumCodePaths2 ppEnum, out Microsoft.VisualStudio.Debugger.Interop.IDebugCodeContext2 ppSafety)
		{
			return Program.EnumCodePaths(pszHint, pStart, pFrame, fSource, out ppEnum, out ppSafety);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.EnumModules(out Microsoft.VisualStudio.Debugger.Interop.IEnumDebugModules2 ppEnum)
		{
			return Program.EnumModules(out ppEnum);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.EnumThreads(out Microsoft.VisualStudio.Debugger.Interop.IEnumDebugThreads2 ppEnum)
		{
			return Program.EnumThreads(out ppEnum);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.Execute()
		{
			return Program.Execute();
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.GetDebugProperty(out Microsoft.VisualStudio.Debugger.Interop.IDebugProperty2 ppProperty)
		{
			return Program.GetDebugProperty(out ppProperty);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.GetDisassemblyStream(uint dwScope, Microsoft.VisualStudio.Debugger.Interop.IDebugCodeContext2 pCodeContext, out Microsoft.VisualStudio.Debugger.Interop.IDebugDisassemblyStream2 ppDisassemblyStream)
		{
			return Program.GetDisassemblyStream(dwScope, pCodeContext, out ppDisassemblyStream);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.GetENCUpdate(out object ppUpdate)
		{
			return Program.GetENCUpdate(out ppUpdate);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.GetEngineInfo(out string pbstrEngine, out Guid pguidEngine)
		{
			return Program.GetEngineInfo(out pbstrEngine, out pguidEngine);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.GetMemoryBytes(out Microsoft.VisualStudio.Debugger.Interop.IDebugMemoryBytes2 ppMemoryBytes)
		{
			return Program.GetMemoryBytes(out ppMemoryBytes);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.GetName(out string pbstrName)
		{
			return Program.GetName(out pbstrName);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.GetProcess(out Microsoft.VisualStudio.Debugger.Interop.IDebugProcess2 ppProcess)
		{
			return Program.GetProcess(out ppProcess);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.GetProgramId(out Guid pguidProgramId)
		{
			return Program.GetProgramId(out pguidProgramId);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.Step(Microsoft.VisualStudio.Debugger.Interop.IDebugThread2 pThread, uint sk, uint Step)
		{
			return Program.Step(pThread, sk, Step);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.Terminate()
		{
			return Program.Terminate();
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2.WriteDump(uint DUMPTYPE, string pszDumpUrl)
		{
			return Program.WriteDump(DUMPTYPE, pszDumpUrl);
		}

		#endregion

		#region IDebugProgramNode2 Members

		/// <summary>
		/// Returns 1 (S_FALSE) at once without calling ProgramNode, so the V7 attach path never
		/// reaches the wrapped node.
		/// </summary>
		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2.Attach_V7(Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2 pMDMProgram, Microsoft.VisualStudio.Debugger.Interop.IDebugEventCallback2 pCallback, uint dwReason)
		{
			return 1;
		}

		/// <summary>
		/// Also returns 1 without forwarding.
		/// </summary>
		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2.DetachDebugger_V7()
		{
			return 1;
		}

		/// <summary>
		/// The remaining node queries forward to ProgramNode, except GetHostPid, which answers from
		/// this proxy's own ProcessId.
		/// </summary>
		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2.GetEngineInfo(out string pbstrEngine, out Guid pguidEngine)
		{
			return ProgramNode.GetEngineInfo(out pbstrEngine, out pguidEngine);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2.GetHostMachineName_V7(out string pbstrHostMachineName)
		{
			return ProgramNode.GetHostMachineName_V7(out pbstrHostMachineName);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2.GetHostName(uint dwHostNameType, out string pbstrHostName)
		{
			return ProgramNode.GetHostName(dwHostNameType, out pbstrHostName);
		}

		/// <summary>
		/// Writes into element 0 of the caller's array, so the array needs at least one element.
		/// Type 0 marks the id as a system process id held in dwProcessId. Returns 0 (S_OK).
		/// </summary>
		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2.GetHostPid(Microsoft.VisualStudio.Debugger.Interop.AD_PROCESS_ID[] pHostProcessId)
		{
			pHostProcessId[0].ProcessIdType = 0;
			pHostProcessId[0].dwProcessId = ProcessId;
			return 0;
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNode2.GetProgramName(out string pbstrProgramName)
		{
			return ProgramNode.GetProgramName(out pbstrProgramName);
		}

		#endregion

		#region IDebugProgramNodeAttach2 Members
				
		/// <summary>
		/// Forwards to ProgramNodeAttach and passes the guid by ref, so any change the target makes
		/// reaches the caller.
		/// </summary>
		int Microsoft.VisualStudio.Debugger.Interop.IDebugProgramNodeAttach2.OnAttach(ref Guid guidProgramId)
		{
		    return ProgramNodeAttach.OnAttach(ref guidProgramId);
		}

		#endregion

		#region IDebugThread2 Members

		/// <summary>
		/// Thread members forward to the wrapped Thread, except GetThreadId.
		/// </summary>
		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.CanSetNextStatement(Microsoft.VisualStudio.Debugger.Interop.IDebugStackFrame2 pStackFrame, Microsoft.VisualStudio.Debugger.Interop.IDebugCodeContext2 pCodeContext)
		{
			return Thread.CanSetNextStatement(pStackFrame, pCodeContext);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.EnumFrameInfo(uint dwFieldSpec, uint nRadix, out Microsoft.VisualStudio.Debugger.Interop.IEnumDebugFrameInfo2 ppEnum)
		{
			return Thread.EnumFrameInfo(dwFieldSpec, nRadix, out ppEnum);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.GetLogicalThread(Microsoft.VisualStudio.Debugger.Interop.IDebugStackFrame2 pStackFrame, out Microsoft.VisualStudio.Debugger.Interop.IDebugLogicalThread2 ppLogicalThread)
		{
			return Thread.GetLogicalThread(pStackFrame, out ppLogicalThread);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.GetName(out string pbstrName)
		{
			return Thread.GetName(out pbstrName);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.GetProgram(out Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2 ppProgram)
		{
			return Thread.GetProgram(out ppProgram);
		}

		/// <summary>
		/// Reports the stored ThreadId rather than asking Thread, so the proxy's id and the wrapped
		/// thread's id can differ. Always returns 0 (S_OK).
		/// </summary>
		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.GetThreadId(out uint pdwThreadId)
		{
			pdwThreadId = ThreadId;
			return 0;
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.GetThreadProperties(uint dwFields, Microsoft.VisualStudio.Debugger.Interop.THREADPROPERTIES[] ptp)
		{
			return Thread.GetThreadProperties(dwFields, ptp);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.Resume(out uint pdwSuspendCount)
		{
			return Thread.Resume(out pdwSuspendCount);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.SetNextStatement(Microsoft.VisualStudio.Debugger.Interop.IDebugStackFrame2 pStackFrame, Microsoft.VisualStudio.Debugger.Interop.IDebugCodeContext2 pCodeContext)
		{
			return Thread.SetNextStatement(pStackFrame, pCodeContext);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.SetThreadName(string pszName)
		{
			return Thread.SetThreadName(pszName);
		}

		int Microsoft.VisualStudio.Debugger.Interop.IDebugThread2.Suspend(out uint pdwSuspendCount)
		{
			return Thread.Suspend(out pdwSuspendCount);
		}

		#endregion
	}
}
