/*
 * Applies a compared block's sync display to a unit's source or target side, or clears it.
 */
using Devart.Shell.Compare;
using Devart.Shell;
using Devart.Shell.TextCompare;

namespace SyncRendering
{
	interface ISyncRenderer
	{
		void ApplySync(Devart.Shell.TextCompare.CompareUnit unit, bool isSource, IComparedBlockResult result, Devart.Shell.TextCompare.SyncMode syncMode, bool moveCaret);
		void ClearSync(Devart.Shell.TextCompare.CompareUnit unit, bool isSource);
	}
}
