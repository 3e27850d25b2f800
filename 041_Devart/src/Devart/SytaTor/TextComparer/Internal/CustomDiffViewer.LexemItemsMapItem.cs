/*
 * One lexem of a LexemItemsMap: its line and column, its flat index in Items, and a State that
 * MarkPart overwrites.
 */
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class LexemItemsMapItem
{
	public LinePosition Position;

	public int Index;

	public ComparisonState State;

	public int MatchIndex;

	public int MatchLength;

	public LinePosition MatchPosition;

	public LexemItem Lexem;

	public LexemItemsMapItem(LexemItem lexem, LinePosition position, int index)
	{
		Lexem = lexem;
		Position = position;
		Index = index;
	}
}
