/*
 * Carries one line's zero-based index, hash code and text, plus a State that LinesArray.MarkBlock
 * assigns.
 */
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class LinesArrayInfo
{
	public int Index;

	public int Hash;

	public ComparisonState State;

	public LexemsString Text;

	public LinesArrayInfo(int index, int hash, LexemsString text)
	{
		Index = index;
		Hash = hash;
		Text = text;
	}
}
