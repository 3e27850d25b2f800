/*
 * A Visual Studio debugger property node for one expression. code is the expression text and
 * parsed its display value. Children are stored as DEBUG_PROPERTY_INFO records; EnumChildren hands
 * them out through VsDebugPropertyEnumerator, and GetParent walks back up. GetPropertyInfo reports
 * only the fields the caller asks for. SetValueAsString writes through the stack frame and then
 * re-reads the value. The remaining IDebugProperty2 members return E_NOTIMPL.
 */
namespace Devart.Shell.Vs {
	using System;
	using System.Collections;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Debugger.Interop;

	public class VsDebugProperty : IDebugProperty2, IDisposable { 
		/// <summary>
		/// parent is the node returned by GetParent and may be null for a top-level property.
		/// </summary>
		public VsDebugProperty(IStackFrame frame, string code, string parsed, VsDebugProperty parent) {
			stackFrame     = frame;
			this.code      = code;
			this.parsed    = parsed;
			parentProperty = parent;
		}

		/// <summary>
		/// The child list is created on first use. Each child shares this node's stack frame. Its
		/// name and full name are both the expression text, and dwFields marks the four filled
		/// fields; the enumerator later masks them with the caller's request.
		/// </summary>
		public void AddProperty(string code, string parsed) {
			if (nestedProperties == null)
				nestedProperties = new ArrayList();

			DEBUG_PROPERTY_INFO res = new DEBUG_PROPERTY_INFO();
			res.pProperty = new VsDebugProperty(stackFrame, code,parsed, this);
			res.bstrFullName = code;
			res.bstrName = code;
			res.bstrValue  =  parsed; 

			res.dwFields =  (uint)(enum_DBGPROP_INFO.DBGPROP_INFO_FULLNAME |  enum_DBGPROP_INFO.DBGPROP_INFO_NAME
					| enum_DBGPROP_INFO.DBGPROP_INFO_VALUE |  enum_DBGPROP_INFO.DBGPROP_INFO_PROP );

			nestedProperties.Add(res);
		}

		#region IDebugProperty2 Members
		public int EnumChildren(uint dwFields, uint dwRadix, ref Guid guidFilter, ulong dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum) {
			ppEnum = null;

			// With no children this returns E_NOTIMPL and a null enumerator, not an empty one.
			if (nestedProperties == null)
				return VSConstants.E_NOTIMPL;

			// The enumerator keeps this same ArrayList, so children added later also appear in
			// enumerators already handed out.
			ppEnum = new VsDebugPropertyEnumerator(nestedProperties, dwFields);  
			return VSConstants.S_OK;
		}

		public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost) {
			ppDerivedMost = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo) {
			pExtendedInfo = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes) {
			ppMemoryBytes = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetMemoryContext(out IDebugMemoryContext2 ppMemory) {
			ppMemory = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetParent(out IDebugProperty2 ppParent) {
			ppParent = parentProperty;
			return VSConstants.S_OK;
		}

		public int GetPropertyInfo(uint dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo) {
			// Only element 0 is written. Its dwFields is cleared first, then each requested field
			// is filled and flagged; unrequested fields keep whatever the caller's array held.
			pPropertyInfo[0].dwFields = 0;

			if ((dwFields & (uint)(enum_DBGPROP_INFO.DBGPROP_INFO_FULLNAME)) != 0) {
				pPropertyInfo[0].bstrFullName = code;
				pPropertyInfo[0].dwFields |=  (uint)enum_DBGPROP_INFO.DBGPROP_INFO_FULLNAME;
			}

			if ((dwFields & (uint)(enum_DBGPROP_INFO.DBGPROP_INFO_NAME)) != 0) {
				pPropertyInfo[0].bstrName = code;
				pPropertyInfo[0].dwFields |=  (uint)enum_DBGPROP_INFO.DBGPROP_INFO_NAME;
			}

			if ((dwFields & (uint)(enum_DBGPROP_INFO.DBGPROP_INFO_VALUE)) != 0) {
				pPropertyInfo[0].bstrValue = parsed;
				pPropertyInfo[0].dwFields |= (uint)enum_DBGPROP_INFO.DBGPROP_INFO_VALUE;
			}

			if ((dwFields & (uint)(enum_DBGPROP_INFO.DBGPROP_INFO_PROP)) != 0) {
				pPropertyInfo[0].pProperty = this;
				pPropertyInfo[0].dwFields |=  (uint)enum_DBGPROP_INFO.DBGPROP_INFO_PROP;
			}
			return VSConstants.S_OK;
		}

		public int GetReference(out IDebugReference2 ppReference) {
			ppReference = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetSize(out uint pdwSize) {
			pdwSize = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgCount, IDebugReference2 pValue, uint dwTimeout) {
			return VSConstants.E_NOTIMPL;
		}

		public int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout) {
			// If the frame refuses the change, parsed keeps its old value. On success the value is
			// re-evaluated, so the display shows what the frame now holds rather than the raw
			// input string.
			if (!stackFrame.ModifyVariable( code, pszValue))
				return VsDebugConstants.E_SETVALUE_VALUE_CANNOT_BE_SET;

			parsed = stackFrame.EvaluateExpression(code);

			return VSConstants.S_OK;
		}

		#endregion
		#region Private Fields

		private IStackFrame	 stackFrame;
		private string		 code;
		private string		 parsed;
		private ArrayList	 nestedProperties;
		private VsDebugProperty parentProperty;

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Drops the frame and child references; the parent link and the strings are kept.
		/// </summary>
		public void Dispose() {
			stackFrame = null;
			nestedProperties = null;
		}

		#endregion
	}
}
