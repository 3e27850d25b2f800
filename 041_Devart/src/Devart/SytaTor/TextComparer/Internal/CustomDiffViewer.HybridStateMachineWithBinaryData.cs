/*
 * Runs a weighted edit-distance table over two sequences and traces the recorded directions back
 * into ComparisonState values in forward order. Subclasses supply the per-row arithmetic in
 * CompareRows, item equality and item weight.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Internal;

internal abstract class HybridStateMachineWithBinaryData<T>
{
	protected abstract void CompareRows(T[] source, T[] target, uint[] previousRow, uint[] currentRow, byte[][] directions);

	protected abstract bool Equals(T x, T y);

	protected abstract uint GetWeight(T item);

	protected ComparisonState[] CompareSequences(T[] source, T[] target)
	{
		int sourceLength = source.Length;
		int targetLength = target.Length;
		if (sourceLength + targetLength == 0)
		{
			return new ComparisonState[0];
		}
		uint[] previousRow = new uint[targetLength + 1];
		uint[] currentRow = new uint[targetLength + 1];
		byte[][] directions = new byte[sourceLength + 1][];
		// Directions are packed two bits per cell, four cells per byte: targetLength 5 needs 6
		// cells, so rowSize is 2 bytes.
		int rowSize = targetLength / 4 + 1;
		for (int i = 0; i <= sourceLength; i++)
		{
			directions[i] = new byte[rowSize];
		}
		// Row zero holds cumulative target weights. Its low two bits, like every cell in
		// directions[0], carry code 2, which the traceback reads as Removed.
		uint cost = 2147483648u;
		previousRow[0] = (cost | 2u);
		for (int j = 1; j <= targetLength; j++)
		{
			cost += GetWeight(target[j - 1]);
			previousRow[j] = (cost | 2u);
		}
		ArrayPacker.Fill2BitsArrayWithValue(directions[0], 2);
		CompareRows(source, target, previousRow, currentRow, directions);
		List<ComparisonState> list = new List<ComparisonState>(sourceLength + targetLength);
		int sourceIndex = sourceLength;
		int targetIndex = targetLength;
		// Walks back from the last cell. Added uses up a source item, Removed a target item, and
		// the other states one of each. Once either index reaches zero, the items left over are
		// padded on and the list is reversed.
		do
		{
			ComparisonState state;
			switch (ArrayPacker.GetValueFrom2BitsArray(directions[sourceIndex], targetIndex))
			{
			case 0:
				state = (Equals(source[sourceIndex - 1], target[targetIndex - 1]) ? ComparisonState.Identical : ComparisonState.Modified);
				break;
			case 1:
				state = ComparisonState.ModifiedOrigin;
				break;
			case 2:
				state = ComparisonState.Removed;
				break;
			case 3:
				state = ComparisonState.Added;
				break;
			default:
				state = ComparisonState.Modified;
				break;
			}
			list.Add(state);
			if (state == ComparisonState.Added)
			{
				sourceIndex--;
			}
			else if (state == ComparisonState.Removed)
			{
				targetIndex--;
			}
			else
			{
				sourceIndex--;
				targetIndex--;
			}
		}
		while (sourceIndex != 0 && targetIndex != 0);
		while (sourceIndex-- > 0)
		{
			list.Add(ComparisonState.Added);
		}
		while (targetIndex-- > 0)
		{
			list.Add(ComparisonState.Removed);
		}
		list.Reverse();
		return list.ToArray();
	}
}
