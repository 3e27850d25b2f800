/*
 * Connects the host's debugger variables to the VS debugger property interface. It also supplies a
 * program provider whose methods only trace their arguments and report success. VsDebugProperty
 * pairs an expression and a stack frame with a DebugVariable snapshot. GetPropertyInfo answers
 * from that snapshot, and SetValueAsString writes through ServiceManager.Debugger and then reloads
 * the snapshot. Most of the other members trace their call and return E_NOTIMPL.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Devart.Shell;
using Devart.Shell.Debugger;

/// <summary>
/// Exposed to COM under the fixed Guid. Each method returns S_OK, and GetProviderProgramNode
/// reports success while giving back a null node, so callers must handle a null result.
/// </summary>
[ComVisible(true)]
[Guid("7E131BF8-4CA3-45DA-9098-D80BAEAA72A4")]
internal class DebugProgramProvider : IDebugProgramProvider2
{
	public int GetProviderProcessData(uint Flags, IDebugDefaultPort2 pPort, AD_PROCESS_ID ProcessId, CONST_GUID_ARRAY EngineFilter, PROVIDER_PROCESS_DATA[] pProcess)
	{
		TraceLog.TraceEnter(new object[] { Flags, pPort, ProcessId, EngineFilter, pProcess });
		return VSConstants.S_OK;
	}

	public int GetProviderProgramNode(uint Flags, IDebugDefaultPort2 pPort, AD_PROCESS_ID ProcessId, ref Guid guidEngine, ulong programId, out IDebugProgramNode2 ppProgramNode)
	{
		TraceLog.TraceEnter(new object[] { Flags, pPort, ProcessId, guidEngine, programId});
		ppProgramNode = null;
		return VSConstants.S_OK;
	}

	public int SetLocale(ushort wLangID)
	{
		TraceLog.TraceEnter(new object[] { wLangID });
		return VSConstants.S_OK;
	}

	public int WatchForProviderEvents(uint Flags, IDebugDefaultPort2 pPort, AD_PROCESS_ID ProcessId, CONST_GUID_ARRAY EngineFilter, ref Guid guidLaunchingEngine, IDebugPortNotify2 pEventCallback)
	{
		TraceLog.TraceEnter(new object[] { Flags, pPort, ProcessId, EngineFilter, guidLaunchingEngine, pEventCallback });
		return VSConstants.S_OK;
	}
}

internal class VsDebugProperty : IDebugProperty2
{
	private IStackFrame stackFrame;

	private string expression;

	private DebugVariable debugVariable;
	private List<VsDebugProperty> children;
	/// <summary>
	/// May be null for a top-level property, in which case GetParent returns null with S_OK.
	/// </summary>
	private VsDebugProperty parent;
	private List<DEBUG_PROPERTY_INFO> enumerator = new List<DEBUG_PROPERTY_INFO>();

	public VsDebugProperty(IStackFrame stackFrame, string expression, DebugVariable debugVariable, VsDebugProperty parent)
	{
		this.stackFrame = stackFrame;
		this.expression = expression;
		this.debugVariable = debugVariable;
		this.parent = parent;
	}

	/// <summary>
	/// ppEnum is always null. While children is null the result is E_NOTIMPL, otherwise S_OK, so a
	/// caller cannot enumerate anything either way.
	/// </summary>
	public int EnumChildren(uint dwFields, uint dwRadix, ref Guid guidFilter, ulong dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
	{
		TraceLog.TraceEnter(new object[] { dwFields, dwRadix, guidFilter, dwAttribFilter, pszNameFilter, dwTimeout });
		ppEnum = null;
		if (this.children == null)
		{
			return VSConstants.E_NOTIMPL;
		}
		return VSConstants.S_OK;
	}

	public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost)
	{
		TraceLog.TraceEnter(new object[0]);
		ppDerivedMost = null;
		return VSConstants.E_NOTIMPL;
	}

	public int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo)
	{
		TraceLog.TraceEnter(new object[] { guidExtendedInfo });
		pExtendedInfo = null;
		return VSConstants.E_NOTIMPL;
	}

	public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
	{
		TraceLog.TraceEnter(new object[0]);
		ppMemoryBytes = null;
		return VSConstants.E_NOTIMPL;
	}

	public int GetMemoryContext(out IDebugMemoryContext2 ppMemory)
	{
		TraceLog.TraceEnter(new object[0]);
		ppMemory = null;
		return VSConstants.E_NOTIMPL;
	}

	public int GetParent(out IDebugProperty2 ppParent)
	{
		TraceLog.TraceEnter(new object[0]);
		ppParent = this.parent;
		return VSConstants.S_OK;
	}

	/// <summary>
	/// Each requested flag copies one value into pPropertyInfo[0] and sets that same bit in its
	/// dwFields, so any requested field not handled here stays unflagged. Example: asking for NAME
	/// and VALUE sets bstrName to the expression and bstrValue to debugVariable.Value, and adds
	/// both bits. Existing dwFields bits are combined with OR, not cleared. The array must have at
	/// least one element, and VALUE or TYPE require debugVariable to be non-null.
	/// </summary>
	public int GetPropertyInfo(uint dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo)
	{
		TraceLog.TraceEnter(new object[] { dwFields });
		if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME) != 0u)
		{
			// The full name and the short name both take the raw expression text.
			pPropertyInfo[0].bstrFullName = this.expression;
			pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
		}
		if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME) != 0u)
		{
			pPropertyInfo[0].bstrName = this.expression;
			pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
		}
		if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE) != 0)
		{
			pPropertyInfo[0].bstrValue = this.debugVariable.Value;
			pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE;
		}
		if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP) != 0)
		{
			pPropertyInfo[0].pProperty = this;
			pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
		}
		if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE) != 0)
		{
			pPropertyInfo[0].bstrType = this.debugVariable.TypeName;
			pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE;
		}
		return VSConstants.S_OK;
	}

	public int GetReference(out IDebugReference2 ppReference)
	{
		TraceLog.TraceEnter(new object[0]);
		ppReference = null;
		return VSConstants.E_NOTIMPL;
	}

	public int GetSize(out uint pdwSize)
	{
		TraceLog.TraceEnter(new object[0]);
		pdwSize = 0;
		return VSConstants.E_NOTIMPL;
	}

	public int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgCount, IDebugReference2 pValue, uint dwTimeout)
	{
		TraceLog.TraceEnter(new object[0]);
		return VSConstants.E_NOTIMPL;
	}

	/// <summary>
	/// Looks the variable up again from the expression in the stored frame instead of using the
	/// cached snapshot. A null lookup returns E_SETVALUE_VALUE_CANNOT_BE_SET. After the write the
	/// snapshot is reloaded so GetPropertyInfo shows the new value. The radix and timeout are only
	/// traced.
	/// </summary>
	public int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout)
	{
		TraceLog.TraceEnter(new object[] { pszValue, dwRadix, dwTimeout });
		IDebuggerService debugger = ServiceManager.Debugger;
		DebugVariable variable = debugger.GetVariable(this.expression, this.stackFrame);
		if (variable == null)
		{
			return VsDebugConstants.E_SETVALUE_VALUE_CANNOT_BE_SET;
		}
		debugger.SetVariable(variable, this.stackFrame, pszValue);
		this.debugVariable = debugger.GetVariable(this.expression, this.stackFrame);
		return VSConstants.S_OK;
	}
}
