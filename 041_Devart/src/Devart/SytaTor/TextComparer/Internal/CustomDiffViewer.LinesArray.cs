/*
 * Wraps a list of lines as LinesArrayInfo records numbered from zero. It groups them by
 * LexemsString hash code, so lines that share a hash sit in one LinesArrayList in index order.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class LinesArray : IDisposable
{
	public Dictionary<int, LinesArrayList> HashIndex;

	public List<LinesArrayInfo> Lines;

	public LinesArray(List<LexemsString> strings, bool isTarget)
	{
		HashIndex = new Dictionary<int, LinesArrayList>();
		Lines = new List<LinesArrayInfo>();
		int index = 0;
		foreach (LexemsString item in strings)
		{
			int hashCode = item.GetHashCode();
			LinesArrayInfo info = new LinesArrayInfo(index, hashCode, item);
			Lines.Add(info);
			if (!HashIndex.TryGetValue(hashCode, out var list))
			{
				list = (HashIndex[hashCode] = new LinesArrayList());
			}
			list.Items.Add(info);
			index++;
		}
	}

	public void Dispose()
	{
		HashIndex.Clear();
		Lines.Clear();
	}

	/// <summary>
	/// Sets the block's state on the lines of the chosen side, treating the end line as exclusive.
	/// </summary>
	public void MarkBlock(TextBlock block, bool target)
	{
		int startLine = (target ? block.TargetStartLine : block.SourceStartLine);
		int endLine = (target ? block.TargetEndLine : block.SourceEndLine);
		for (int i = startLine; i < endLine; i++)
		{
			Lines[i].State = block.State;
		}
	}
}
