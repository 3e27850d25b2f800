/*
 * Supplies the COM objects the Visual Studio debugger calls to discover programs and to show and
 * edit variables. Each method first passes its inputs to ShellTrace.Enter, which logs the caller
 * and those values only when the Shell trace level is Verbose. VsProgramProvider answers every
 * call with S_OK (0) and supplies no data. VsDebugProperty reports a variable's name, value and
 * type from a DebugVariable and writes new values through ServiceManager.Debugger; most of its
 * other members return E_NOTIMPL.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell.Debugger;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// The fixed Guid gives this COM-visible class a stable class ID; changing it changes the
	/// identity COM clients refer to.
	/// </summary>
	[ComVisible(true)]
	[Guid("7E131BF8-4CA3-45DA-9098-D80BAEAA72A4")]
	internal class VsProgramProvider : IDebugProgramProvider2
	{
		public int GetProviderProcessData(uint dwFlags,
			IDebugDefaultPort2 pPort, AD_PROCESS_ID ProcessId,
			CONST_GUID_ARRAY CodeContextLanguageIDArray,
			PROVIDER_PROCESS_DATA[] pProcessData)
		{
			// ShellTrace.Enter names the method two frames above its own helper, so it must be
			// called directly from the traced method; wrapping the call would log the wrong name.
			ShellTrace.Enter(dwFlags, pPort, ProcessId, CodeContextLanguageIDArray, pProcessData);
			return 0;
		}

		public int GetProviderProgramNode(
			uint dwFlags, IDebugDefaultPort2 pPort,
			AD_PROCESS_ID ProcessId, ref Guid guidEngine,
			ulong EngineId, out IDebugProgramNode2 ppProgramNode)
		{
			// Values are matched in order to non-out parameters, so ref guidEngine is logged and
			// out ppProgramNode is skipped.
			ShellTrace.Enter(dwFlags, pPort, ProcessId, guidEngine, EngineId);

			ppProgramNode = null;
			return 0;
		}

		public int SetLocale(ushort LangId)
		{
			ShellTrace.Enter(LangId);
			return 0;
		}

		public int WatchForProviderEvents(uint dwFlags, IDebugDefaultPort2 pPort,
			AD_PROCESS_ID ProcessId, CONST_GUID_ARRAY CodeContextLanguageIDArray,
			ref Guid guidLaunchingEngine, IDebugPortNotify2 pPortNotify)
		{
			ShellTrace.Enter(dwFlags, pPort, ProcessId, CodeContextLanguageIDArray, guidLaunchingEngine, pPortNotify);
			return 0;
		}
	}

	/// <summary>
	/// Represents one named variable in a stack frame; the name is also the key for reading and
	/// writing it through the debugger service.
	/// </summary>
	internal class VsDebugProperty : IDebugProperty2
	{
		private readonly List<DEBUG_PROPERTY_INFO> properties = new List<DEBUG_PROPERTY_INFO>();
		private readonly IStackFrame frame;
		private readonly string name;
		private DebugVariable variable;
		private List<VsDebugProperty> children;
		private VsDebugProperty parent;

		public VsDebugProperty(IStackFrame aStackFrame, string name, DebugVariable variable, VsDebugProperty parent)
		{
			frame = aStackFrame;
			this.name = name;
			this.variable = variable;
			this.parent = parent;
		}

		public int EnumChildren(uint dwFields, uint dwRadix,
			ref Guid guidFilter, ulong dwAttribFilter, string pszNameFilter,
			uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
		{
			ShellTrace.Enter(dwFields, dwRadix, guidFilter, dwAttribFilter, pszNameFilter, dwTimeout);
			ppEnum = null;

			// Without a child list this reports E_NOTIMPL; with one it returns S_OK while ppEnum
			// stays null.
			if (children == null)
			{
				return VSConstants.E_NOTIMPL;
			}

			return 0;
		}

		public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost)
		{
			ShellTrace.Enter();
			ppDerivedMost = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo)
		{
			ShellTrace.Enter(guidExtendedInfo);
			pExtendedInfo = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
		{
			ShellTrace.Enter();
			ppMemoryBytes = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetMemoryContext(out IDebugMemoryContext2 ppMemory)
		{
			ShellTrace.Enter();
			ppMemory = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetParent(out IDebugProperty2 ppParent)
		{
			ShellTrace.Enter();
			ppParent = parent;
			return 0;
		}

		public int GetPropertyInfo(uint dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] args,
			uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo)
		{
			ShellTrace.Enter(dwFields);

			// Only pPropertyInfo[0] is filled, so the array needs at least one entry; each
			// requested field is copied and its bit ORed into that entry's dwFields. Example:
			// dwFields = NAME | VALUE sets bstrName and bstrValue and adds just those two bits.
			if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME) != 0)
			{
				pPropertyInfo[0].bstrFullName = name;
				pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
			}

			if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME) != 0)
			{
				pPropertyInfo[0].bstrName = name;
				pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
			}

			if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE) != 0)
			{
				// VALUE and TYPE read from variable, so it must be non-null when either is
				// requested.
				pPropertyInfo[0].bstrValue = variable.Value;
				pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE;
			}

			if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP) != 0)
			{
				pPropertyInfo[0].pProperty = this;
				pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
			}

			if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE) != 0)
			{
				pPropertyInfo[0].bstrType = variable.TypeName;
				pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE;
			}

			return 0;
		}

		public int GetReference(out IDebugReference2 ppReference)
		{
			ShellTrace.Enter();
			ppReference = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetSize(out uint pdwSize)
		{
			ShellTrace.Enter();
			pdwSize = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int SetValueAsReference(IDebugReference2[] args,
			uint dwArgCount, IDebugReference2 pReference, uint dwTimeout)
		{
			ShellTrace.Enter();
			return VSConstants.E_NOTIMPL;
		}

		public int SetValueAsString(string value, uint dwRadix, uint dwTimeout)
		{
			ShellTrace.Enter(value, dwRadix, dwTimeout);

			IDebuggerService debugger = ServiceManager.Debugger;

			// The variable is looked up again by name in the stored frame; null means it cannot be
			// resolved, and the set fails with the debugger's cannot-be-set code.
			DebugVariable dv = debugger.GetVariable(name, frame);

			if (dv == null)
				return VsDebugConstants.E_SETVALUE_VALUE_CANNOT_BE_SET;

			debugger.SetVariable(dv, frame, value);

			// Re-reading after the write lets later GetPropertyInfo calls report the new value and
			// type rather than the old snapshot.
			variable = debugger.GetVariable(name, frame);

			return 0;
		}
	}
}
