/*
 * Drawing calls a diff editor makes for compared blocks, moved blocks, merge buttons and selection
 * lines, given vertical spans and coordinates.
 */
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	public interface IDiffEditorRenderer
    {
        void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks);

        void DrawMovedBlock(int y1, int y2);

        void DrawButton(SyncMode syncMode, MergeButtonState buttonState, bool isSource, int x, int y);

        void DrawSelectionLine(int x, int y1, int y2);
	}

	public enum MergeButtonState
	{
		Disabled,
		Normal,
		Pressed
	}
}
