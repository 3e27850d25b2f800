/*
 * Enumerates child property records for the debugger over an ArrayList of DEBUG_PROPERTY_INFO,
 * keeping a cursor in current. Next copies up to celt records, and each copy carries only the
 * fields present in both the stored record and the requested flags. Reset and Skip move the
 * cursor; Clone starts a new cursor over the same list.
 */
namespace Devart.Shell.Vs {
	using System;
	using System.Collections;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Debugger.Interop;

	public class VsDebugPropertyEnumerator : IEnumDebugPropertyInfo2, IDisposable {
		public VsDebugPropertyEnumerator(ArrayList array, uint flags) {
			properties = array;
			this.flags = flags;
		}
		#region IEnumDebugPropertyInfo2 Members
		/// <summary>
		/// The clone starts at the beginning and shares the list; it does not copy this cursor's
		/// position.
		/// </summary>
		public int Clone(out IEnumDebugPropertyInfo2 ppEnum) {
			ppEnum = new VsDebugPropertyEnumerator(properties, flags);
			return VSConstants.S_OK;
		}

		public int GetCount(out uint pceltCount) {
			pceltCount = (uint)properties.Count;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Example: 5 records, cursor at 3, celt 4. Two are copied, pceltFetched is 2, the result
		/// is S_FALSE and the cursor ends at 5. The next call then returns E_FAIL before copying
		/// anything.
		/// </summary>
		public int Next(uint celt, DEBUG_PROPERTY_INFO[] rgelt, out uint pceltFetched) {
			pceltFetched = 0;
			
			if (current >= properties.Count)
				return VSConstants.E_FAIL;

			while (pceltFetched < celt && current < properties.Count) {
				DEBUG_PROPERTY_INFO res = new DEBUG_PROPERTY_INFO();
				DEBUG_PROPERTY_INFO src = (DEBUG_PROPERTY_INFO)properties[current];

				res.dwFields = 0;

				// A field is copied only when the record has it and the caller's flags ask for it.
				if ((src.dwFields & flags & (uint)enum_DBGPROP_INFO.DBGPROP_INFO_FULLNAME) != 0) {
					res.dwFields   |= (uint)enum_DBGPROP_INFO.DBGPROP_INFO_FULLNAME;
					res.bstrFullName = src.bstrFullName;
				}

				if ((src.dwFields & flags & (uint)enum_DBGPROP_INFO.DBGPROP_INFO_VALUE) != 0) {
					res.dwFields |= (uint)enum_DBGPROP_INFO.DBGPROP_INFO_VALUE;
					res.bstrValue = src.bstrValue;
				}

				if ((src.dwFields & flags & (uint)enum_DBGPROP_INFO.DBGPROP_INFO_TYPE) != 0) {
					res.dwFields |= (uint)enum_DBGPROP_INFO.DBGPROP_INFO_TYPE;
					res.bstrType = src.bstrType;
				}

				if ((src.dwFields & flags & (uint)enum_DBGPROP_INFO.DBGPROP_INFO_NAME) != 0) {
					res.dwFields |=  (uint)enum_DBGPROP_INFO.DBGPROP_INFO_NAME;

					res.bstrName = src.bstrName;
				}

				if ((src.dwFields & flags & (uint)enum_DBGPROP_INFO.DBGPROP_INFO_PROP) != 0) {
					res.dwFields |=  (uint)enum_DBGPROP_INFO.DBGPROP_INFO_PROP;
					res.pProperty = src.pProperty;
				}

				rgelt[pceltFetched] = res;

				pceltFetched++;
				current++;
			}

			if (pceltFetched != celt)
				return VSConstants.S_FALSE;

			return VSConstants.S_OK;
		}

		public int Reset() {
			current = 0;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Fails only if the cursor is already at or past the end. Otherwise it may move past the
		/// end, after which Next returns E_FAIL.
		/// </summary>
		public int Skip(uint celt) {
			if (current >= properties.Count)
				return VSConstants.E_FAIL;

			current += (int) celt;
			return VSConstants.S_OK;
		}
		#endregion

		private ArrayList properties;
		private int current;
		private uint flags;

		#region IDisposable Members

		public void Dispose() {
			properties = null;
		}

		#endregion
	}
}
