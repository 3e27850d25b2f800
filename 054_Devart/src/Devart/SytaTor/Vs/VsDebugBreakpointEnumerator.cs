/*
 * Serves one ArrayList through both the bound and the error breakpoint enumerator interfaces. Each
 * item is cast with as to the requested interface, so an item of the other kind comes back as
 * null. Next, Skip and Reset share a single position cursor. The list itself is shared, not
 * copied, with the creator and with every clone.
 */
#region Using directives

using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections;
using Microsoft.VisualStudio.Debugger.Interop;

using Devart.SytaTor.Vs;
using Devart.SytaTor;

#endregion

namespace Devart.SytaTor.Vs
{
	public class VsDebugBreakpointEnumerator : IEnumDebugBoundBreakpoints2, IEnumDebugErrorBreakpoints2, IDisposable
	{
		private ArrayList breakpoints;
		private uint position;

		public VsDebugBreakpointEnumerator(ArrayList breakpoints)
		{
			this.breakpoints = breakpoints;
		}

		#region IEnumDebugBoundBreakpoints2 Members

		int IEnumDebugBoundBreakpoints2.Clone(out IEnumDebugBoundBreakpoints2 ppEnum)
		{
			// The clone shares the same list but starts at position zero, not at this enumerator's
			// position.
			ppEnum = new VsDebugBreakpointEnumerator(breakpoints);
			return VSConstants.S_OK;

		}
		int IEnumDebugErrorBreakpoints2.Clone(out IEnumDebugErrorBreakpoints2 ppEnum)
		{
			ppEnum = new VsDebugBreakpointEnumerator(breakpoints);
			return VSConstants.S_OK;
		}

		int IEnumDebugBoundBreakpoints2.Next(uint celt, IDebugBoundBreakpoint2[] rgelt, ref uint pceltFetched)
		{
			pceltFetched = 0;

			// An exhausted enumerator returns E_FAIL with zero fetched, not S_FALSE.
			if (position >= breakpoints.Count)
			{
				return VSConstants.E_FAIL;
			}

			for (uint i = 0; i < celt && position < breakpoints.Count; i++)
			{
				rgelt[i] = breakpoints[(int) position] as IDebugBoundBreakpoint2;
				pceltFetched++;
				position++;
			}

			// Returning 1 (S_FALSE) signals a short fetch; e.g. with 3 items, position 1 and celt
			// 5, two items are fetched and 1 is returned.
			if (pceltFetched != celt)
				return 1;

			return VSConstants.S_OK;
		}
		int IEnumDebugErrorBreakpoints2.Next(uint celt, IDebugErrorBreakpoint2[] rgelt, ref uint pceltFetched)
		{
			pceltFetched = 0;

			if (position >= breakpoints.Count)
			{
				return VSConstants.E_FAIL;
			}

			for (uint i = 0; i < celt && position < breakpoints.Count; i++)
			{
				rgelt[i] = breakpoints[(int) position] as IDebugErrorBreakpoint2;
				pceltFetched++;
				position++;
			}

			if (pceltFetched != celt)
				return 1;

			return VSConstants.S_OK;
		}

		public int GetCount(out uint pcelt)
		{
			pcelt = (uint) breakpoints.Count;
			return VSConstants.S_OK;
		}

		public int Reset()
		{
			position = 0;
			return VSConstants.S_OK;
		}

		public int Skip(uint celt)
		{
			if (position >= breakpoints.Count)
				return VSConstants.E_FAIL;

			// Example: with 4 items and position 2, Skip(5) makes position 7, which is clamped to
			// 4, and the call returns 1.
			position = position + celt;

			if (position >= breakpoints.Count)
			{
				position = (uint) breakpoints.Count;
				return 1;
			}

			return VSConstants.S_OK;
		}

		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			breakpoints = null;
		}

		#endregion
	}
}
