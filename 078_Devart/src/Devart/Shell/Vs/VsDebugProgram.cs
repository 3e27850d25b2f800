/*
 * Represents the single debug program inside VsDebugProcess, with exactly one VsDebugThread.
 * CauseBreak, Execute and Step are forwarded to VsDebugEngine. The constructor stores itself as
 * the process's Program, which is how the process's EnumPrograms and EnumThreads reach it.
 * Identity comes from three places: names from a constant, engine info from the engine and host
 * info from the process. The program id holds its default value until OnAttach stores the id the
 * debugger assigns.
 */
namespace Devart.Shell.Vs
{
	using System;
	using System.Collections.Generic;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Debugger.Interop;
	using Microsoft.VisualStudio.Shell.Interop;

	/// <summary>
	/// Implementation of <see cref="IDebugProgram2"/> interface for VS debugger.
	/// </summary>
	public class VsDebugProgram : IDebugProgram2, IDebugProgramNode2, IDebugProgramNodeAttach2
	{
		/// <summary>
		/// Assigning process.Program links the two objects both ways. Any program the process held
		/// before is replaced.
		/// </summary>
		public VsDebugProgram(VsDebugEngine debugEngine, VsDebugProcess process, EventsSender eventsSender)
		{
			this.engine_ = debugEngine;
			this.process_ = process;
			this.eventsSender_ = eventsSender;
			this.thread_ = new VsDebugThread(this, debugEngine);
			process.Program = this;
		}

		/// <summary>
		/// The only thread. EnumThreads lists it, and VsDebugPendingBreakpoint passes it to error
		/// breakpoints.
		/// </summary>
		public VsDebugThread DebugThread
		{
			get { return this.thread_; }
		}

		private const string Name_ = "Devart Debug Program";
		private VsDebugEngine engine_;
		private VsDebugProcess process_;
		private EventsSender eventsSender_;
		private VsDebugThread thread_;
		/// <summary>
		/// Stays Guid.Empty until IDebugProgramNodeAttach2.OnAttach stores the assigned id.
		/// </summary>
		private Guid programId_;

		int IDebugProgram2.Attach(IDebugEventCallback2 pCallback)
		{
			TraceLog.TraceEnter();

			return VSConstants.S_OK;
		}

		int IDebugProgram2.CanDetach()
		{
			TraceLog.TraceEnter();

			return VSConstants.S_FALSE;
		}

		int IDebugProgram2.CauseBreak()
		{
			TraceLog.TraceEnter();

			return this.engine_.CauseBreak();
		}

		/// <summary>
		/// Returns S_OK without calling the engine; pThread is not used.
		/// </summary>
		int IDebugProgram2.Continue(IDebugThread2 pThread)
		{
			TraceLog.TraceEnter();

			return VSConstants.S_OK;
		}

		int IDebugProgram2.Detach()
		{
			TraceLog.TraceEnter();

			return VSConstants.E_NOTIMPL;
		}

		int IDebugProgram2.EnumCodeContexts(IDebugDocumentPosition2 pDocPos, out IEnumDebugCodeContexts2 ppEnum)
		{
			TraceLog.TraceEnter();

			ppEnum = null;
			return VSConstants.E_NOTIMPL;
		}

		int IDebugProgram2.EnumCodePaths(string pszHint, IDebugCodeContext2 pStart, IDebugStackFrame2 pFrame, int fSource, out IEnumCodePaths2 ppEnum, out IDebugCodeContext2 ppSafety)
		{
			TraceLog.TraceEnter();

			ppEnum = null;
			ppSafety = null;
			return VSConstants.E_NOTIMPL;
		}

		int IDebugProgram2.EnumModules(out IEnumDebugModules2 ppEnum)
		{
			TraceLog.TraceEnter();

			ppEnum = null;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// The list always holds exactly one thread, thread_.
		/// </summary>
		int IDebugProgram2.EnumThreads(out IEnumDebugThreads2 ppEnum)
		{
			TraceLog.TraceEnter();

			ppEnum = new ThreadEnumerator(new List<IDebugThread2> { this.thread_ });
			return VSConstants.S_OK;
		}

		int IDebugProgram2.Execute()
		{
			TraceLog.TraceEnter();

			return this.engine_.Execute();
		}

		int IDebugProgram2.GetDebugProperty(out IDebugProperty2 ppProperty)
		{
			TraceLog.TraceEnter();

			ppProperty = null;
			return VSConstants.E_NOTIMPL;
		}

		int IDebugProgram2.GetDisassemblyStream(uint dwScope, IDebugCodeContext2 pCodeContext, out IDebugDisassemblyStream2 ppDisassemblyStream)
		{
			TraceLog.TraceEnter();

			ppDisassemblyStream = null;
			return VSConstants.E_NOTIMPL;
		}

		int IDebugProgram2.GetENCUpdate(out object ppUpdate)
		{
			TraceLog.TraceEnter();

			ppUpdate = null;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Forwards to the node implementation so that both interfaces report the same engine id
		/// and name.
		/// </summary>
		int IDebugProgram2.GetEngineInfo(out string pbstrEngine, out Guid pguidEngine)
		{
			TraceLog.TraceEnter();

			return ((IDebugProgramNode2)this).GetEngineInfo(out pbstrEngine, out pguidEngine);
		}

		int IDebugProgram2.GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
		{
			TraceLog.TraceEnter();

			ppMemoryBytes = null;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Returns the same constant as GetProgramName.
		/// </summary>
		int IDebugProgram2.GetName(out string pbstrName)
		{
			pbstrName = Name_;
			return VSConstants.S_OK;
		}

		int IDebugProgram2.GetProcess(out IDebugProcess2 ppProcess)
		{
			TraceLog.TraceEnter();

			ppProcess = process_;
			return VSConstants.S_OK;
		}

		int IDebugProgram2.GetProgramId(out Guid pguidProgramId)
		{
			TraceLog.TraceEnter();

			pguidProgramId = programId_;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Both raw values are cast to enums for tracing, but only the step kind is passed to the
		/// engine; the unit is not used.
		/// </summary>
		int IDebugProgram2.Step(IDebugThread2 pThread, uint sk, uint Step)
		{
			var kind = (enum_STEPKIND)sk;
			var unit = (enum_STEPUNIT)Step;
			TraceLog.TraceEnter(pThread, kind, unit);
			return engine_.Step(kind);
		}

		int IDebugProgram2.Terminate()
		{
			TraceLog.TraceEnter();

			return VSConstants.S_OK;
		}

		int IDebugProgram2.WriteDump(uint DUMPTYPE, string pszDumpUrl)
		{
			TraceLog.TraceEnter(DUMPTYPE, pszDumpUrl);

			return VSConstants.E_NOTIMPL;
		}

		int IDebugProgramNode2.Attach_V7(IDebugProgram2 pMDMProgram, IDebugEventCallback2 pCallback, uint dwReason)
		{
			TraceLog.TraceEnter();

			return VSConstants.E_NOTIMPL;
		}

		int IDebugProgramNode2.DetachDebugger_V7()
		{
			TraceLog.TraceEnter();

			return VSConstants.E_NOTIMPL;
		}

		int IDebugProgramNode2.GetEngineInfo(out string pbstrEngine, out Guid pguidEngine)
		{
			TraceLog.TraceEnter();

			// Engine id and name come straight from the engine given to the constructor.
			pguidEngine = engine_.Id;
			pbstrEngine = engine_.Name;
			return VSConstants.S_OK;
		}

		int IDebugProgramNode2.GetHostMachineName_V7(out string pbstrHostMachineName)
		{
			TraceLog.TraceEnter();

			pbstrHostMachineName = string.Empty;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// GHN_FRIENDLY_NAME yields the process's FriendlyName; any other type yields its Name.
		/// </summary>
		int IDebugProgramNode2.GetHostName(uint dwHostNameType, out string pbstrHostName)
		{
			TraceLog.TraceEnter(dwHostNameType);

			var type = (enum_GETHOSTNAME_TYPE)dwHostNameType;
			pbstrHostName = (type == enum_GETHOSTNAME_TYPE.GHN_FRIENDLY_NAME) ? process_.FriendlyName : process_.Name;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reports the same GUID as the process's GetPhysicalProcessId. pHostProcessId must have at
		/// least one element.
		/// </summary>
		int IDebugProgramNode2.GetHostPid(AD_PROCESS_ID[] pHostProcessId)
		{
			TraceLog.TraceEnter();

			pHostProcessId[0].ProcessIdType = (int)enum_AD_PROCESS_ID.AD_PROCESS_ID_GUID;
			pHostProcessId[0].guidProcessId = process_.Id;
			return VSConstants.S_OK;
		}

		int IDebugProgramNode2.GetProgramName(out string pbstrProgramName)
		{
			TraceLog.TraceEnter();

			pbstrProgramName = Name_;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The stored id is what GetProgramId returns from then on. A later call overwrites it.
		/// </summary>
		int IDebugProgramNodeAttach2.OnAttach(ref Guid guidProgramId)
		{
			TraceLog.TraceEnter();

			this.programId_ = guidProgramId;
			return VSConstants.S_OK;
		}
	}
}
