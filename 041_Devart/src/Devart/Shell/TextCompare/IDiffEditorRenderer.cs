/*
 * Drawing operations for the diff view: highlighted line blocks, moved blocks, merge buttons and
 * selection lines.
 */
namespace Devart.Shell.TextCompare
{
	public interface IDiffEditorRenderer
	{
		void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks);
		void DrawMovedBlock(int y1, int y2);
		void DrawButton(SyncMode syncMode, MergeButtonState buttonState, bool isSource, int x, int y);
		void DrawSelectionLine(int x, int y1, int y2);
	}
}
