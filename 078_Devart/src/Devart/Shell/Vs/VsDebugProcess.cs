/*
 * Presents one process to the Visual Studio debugger, with an identity that never changes: a
 * static GUID, a constant name and a constant friendly name. It also holds the port given at
 * construction and at most one program, which VsDebugProgram's constructor assigns through
 * Program. EnumPrograms and EnumThreads succeed only once that program is set. The identity
 * getters always report the same values.
 */
namespace Devart.Shell.Vs
{
	using System;
	using System.Collections.Generic;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Debugger.Interop;
	using Microsoft.VisualStudio.Shell.Interop;

	/// <summary>
	/// Implementation of <see cref="IDebugProcess2"/> interface for VS debugger.
	/// </summary>
	public class VsDebugProcess : IDebugProcess2
	{
		/// <summary>
		/// The port is kept only so that GetPort can return it.
		/// </summary>
		public VsDebugProcess(IDebugPort2 port)
		{
			this.port_ = port;
		}

		public Guid Id
		{
			get { return Id_; }
		}

		public string Name
		{
			get { return Name_; }
		}

		public string FriendlyName
		{
			get { return FriendlyName_; }
		}

		/// <summary>
		/// Holds a single program. Setting it again replaces the earlier one.
		/// </summary>
		public IDebugProgram2 Program
		{
			get { return this.program_; }
			set { this.program_ = value; }
		}

		int IDebugProcess2.Attach(IDebugEventCallback2 pCallback, Guid[] rgguidSpecificEngines, uint celtSpecificEngines, int[] rghrEngineAttach)
		{
			TraceLog.TraceEnter();

			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// S_FALSE tells the debugger that detaching is not possible.
		/// </summary>
		int IDebugProcess2.CanDetach()
		{
			TraceLog.TraceEnter();

			return VSConstants.S_FALSE;
		}

		int IDebugProcess2.CauseBreak()
		{
			TraceLog.TraceEnter();

			return VSConstants.S_FALSE;
		}

		int IDebugProcess2.Detach()
		{
			TraceLog.TraceEnter();

			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// The enumerator holds exactly one program. Without a program, ppEnum is null and the
		/// result is E_FAIL.
		/// </summary>
		int IDebugProcess2.EnumPrograms(out IEnumDebugPrograms2 ppEnum)
		{
			TraceLog.TraceEnter();

			if (this.Program != null)
			{
				ppEnum = new ProgramEnumerator(new List<IDebugProgram2> { this.Program });
				return VSConstants.S_OK;
			}

			ppEnum = null;
			return VSConstants.E_FAIL;
		}

		/// <summary>
		/// Threads come from the program, so the process reports the same thread set as the
		/// program's EnumThreads.
		/// </summary>
		int IDebugProcess2.EnumThreads(out IEnumDebugThreads2 ppEnum)
		{
			TraceLog.TraceEnter();

			if (this.Program != null)
				return this.Program.EnumThreads(out ppEnum);

			ppEnum = null;
			return VSConstants.E_NOTIMPL;
		}

		int IDebugProcess2.GetAttachedSessionName(out string pbstrSessionName)
		{
			TraceLog.TraceEnter();

			pbstrSessionName = null;
			return VSConstants.E_NOTIMPL;
		}

		int IDebugProcess2.GetInfo(uint Fields, PROCESS_INFO[] pProcessInfo)
		{
			TraceLog.TraceEnter();

			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// gnType is only traced; every requested name form gets Name.
		/// </summary>
		int IDebugProcess2.GetName(uint gnType, out string pbstrName)
		{
			TraceLog.TraceEnter(gnType);

			pbstrName = Name;
			TraceLog.TraceExit(pbstrName);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The process is identified by GUID rather than a numeric id. pProcessId must have at
		/// least one element.
		/// </summary>
		int IDebugProcess2.GetPhysicalProcessId(AD_PROCESS_ID[] pProcessId)
		{
			TraceLog.TraceEnter();

			pProcessId[0].ProcessIdType = (int)enum_AD_PROCESS_ID.AD_PROCESS_ID_GUID;
			pProcessId[0].guidProcessId = Id;
			return VSConstants.S_OK;
		}

		int IDebugProcess2.GetPort(out IDebugPort2 ppPort)
		{
			TraceLog.TraceEnter();

			ppPort = port_;
			return VSConstants.S_OK;
		}

		int IDebugProcess2.GetProcessId(out Guid pguidProcessId)
		{
			TraceLog.TraceEnter();

			pguidProcessId = Id;
			return VSConstants.S_OK;
		}

		int IDebugProcess2.GetServer(out IDebugCoreServer2 ppServer)
		{
			TraceLog.TraceEnter();

			ppServer = null;
			return VSConstants.E_NOTIMPL;
		}

		int IDebugProcess2.Terminate()
		{
			TraceLog.TraceEnter();

			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Static, so every instance reports the same process identity.
		/// </summary>
		private static readonly Guid Id_ = new Guid("{83320394-09FF-4C65-BA4B-67D7E3C12C7A}");
		private const string Name_ = "DevartHost";
		private const string FriendlyName_ = "Devart Host Process";
		private readonly IDebugPort2 port_;
		private IDebugProgram2 program_;
	}
}
