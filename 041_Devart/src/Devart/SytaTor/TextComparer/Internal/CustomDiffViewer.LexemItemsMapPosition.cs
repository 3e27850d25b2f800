/*
 * Pairs an index with a sub-index. Converting to int drops SubIndex, and converting from int sets
 * it to zero.
 */
namespace Devart.SytaTor.TextComparer.Internal;

internal struct LexemItemsMapPosition
{
	public int Index;

	public int SubIndex;

	public LexemItemsMapPosition(int index)
	{
		Index = index;
		SubIndex = 0;
	}

	public LexemItemsMapPosition(int index, int subIndex)
	{
		Index = index;
		SubIndex = subIndex;
	}

	public static implicit operator int(LexemItemsMapPosition position)
	{
		return position.Index;
	}

	public static implicit operator LexemItemsMapPosition(int index)
	{
		return new LexemItemsMapPosition(index);
	}

	public override int GetHashCode()
	{
		return (Index + SubIndex * 344454037) ^ Index;
	}

	/// <summary>
	/// Equality and the hash use both fields, matching the order LinePartInfoComparer defines by
	/// Index and then SubIndex.
	/// </summary>
	public override bool Equals(object obj)
	{
		LexemItemsMapPosition other = (LexemItemsMapPosition)obj;
		if (Index == other.Index)
		{
			return SubIndex == other.SubIndex;
		}
		return false;
	}
}
