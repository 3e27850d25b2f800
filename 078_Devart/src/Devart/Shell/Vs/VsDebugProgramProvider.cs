/*
 * Satisfies IDebugProgramProvider2 with methods that do no work and return S_OK. No process data
 * is filled in, no program node is produced, the locale is ignored and no provider events are
 * watched.
 */
namespace Devart.Shell.Vs
{
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Debugger.Interop; 
    using Guid = System.Guid;

	public class VsDebugProgramProvider : IDebugProgramProvider2
	{
		#region IDebugProgramProvider2 Members
		public int GetProviderProcessData(
			uint Flags, 
			IDebugDefaultPort2 pPort, 
			AD_PROCESS_ID ProcessId, 
			CONST_GUID_ARRAY EngineFilter, 
			PROVIDER_PROCESS_DATA[] pProcess)
		{
			return VSConstants.S_OK;		
		}

        public int GetProviderProgramNode(
			uint Flags, 
			IDebugDefaultPort2 pPort, 
			AD_PROCESS_ID ProcessId, 
			ref Guid guidEngine, 
			ulong programId, 
			out IDebugProgramNode2 ppProgramNode)
		{
			// Callers receive S_OK with a null node, so success here does not mean a node exists.
			ppProgramNode = null;
			return VSConstants.S_OK;
		}

		public int SetLocale(ushort wLangID)
		{
			return VSConstants.S_OK;
		}

		public int WatchForProviderEvents(uint Flags, IDebugDefaultPort2 pPort, AD_PROCESS_ID ProcessId, CONST_GUID_ARRAY EngineFilter, ref Guid guidLaunchingEngine, IDebugPortNotify2 pEventCallback)
		{
			return VSConstants.S_OK;
		}
		#endregion
	}
}
