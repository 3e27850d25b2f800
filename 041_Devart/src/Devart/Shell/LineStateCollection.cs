/*
 * Lines are stored in a growable array of per-symbol state arrays, and only the first usedSize
 * slots are live. Callers address lines by absolute number: lineOffset is subtracted on every
 * lookup, and AddOffsetToLines shifts that base when the owning block moves. Lines are appended
 * with AddValueLine, AddEqualLine, AddEmptyLines or AddCollection, or inserted through
 * InsertLines. Empty lines share one zero-length marker array that reads back as Differ, while
 * lookups outside the stored lines give Unknown.
 */
using System;
namespace Devart.Shell
{
	// Stores the comparison state of every symbol, line by line.
	internal sealed class LineStateCollection : IDisposable
	{
		private int lineOffset;

		private int usedSize;

		private ComparisonState[][] symbolStates;

		private static ComparisonState[] EmptyLine = new ComparisonState[0];

		/// <summary>
		/// textLength sets only the initial capacity, so no line is live until one is added;
		/// startLine becomes the absolute number of the first slot.
		/// </summary>
		public LineStateCollection(int startLine, int textLength)
		{
			if (textLength < 0)
			{
				throw new ArgumentException("The text length cannot be less than zero.", "linesCount");
			}
			lineOffset = startLine;
			symbolStates = new ComparisonState[textLength][];
		}

		public void InsertLines(int index, int count)
		{
			index -= lineOffset;
			// InsertItem takes count by reference, so usedSize grows by whatever count it leaves,
			// and only when it reports success.
			if (LayoutUtils.InsertItem(usedSize, false, ref symbolStates, ref index, ref count, out _, out _))
			{
				usedSize += count;
			}
		}

		public void AddOffsetToLines(int offset)
		{
			lineOffset += offset;
		}

		public void Dispose()
		{
			lineOffset = 0;
			usedSize = 0;
			symbolStates = null;
		}

		public void AddEqualLine(int length)
		{
			AddValueLine(length, ComparisonState.Equal);
		}

		public void AddEmptyLines(int lineCount)
		{
			if (lineCount < 0)
			{
				throw new ArgumentException("The line count cannot be less zero.", "lineCount");
			}
			// Resizes to exactly usedSize + lineCount, leaving no spare capacity.
			if (usedSize + lineCount >= symbolStates.Length)
			{
				Array.Resize(ref symbolStates, usedSize + lineCount);
			}
			for (int i = 0; i < lineCount; i++)
			{
				// All empty lines point at the one shared EmptyLine instance, which GetSymbolState
				// recognises by reference.
				symbolStates[usedSize] = EmptyLine;
				usedSize++;
			}
		}

		public void AddCollection(LineStateCollection stateCollection)
		{
			// Copies line array references, not their contents, so both collections then share the
			// per-line arrays and a SetSymbolState on one shows in the other.
			if (usedSize + stateCollection.usedSize >= symbolStates.Length)
			{
				Array.Resize(ref symbolStates, usedSize + stateCollection.usedSize);
			}
			for (int i = 0; i < stateCollection.usedSize; i++)
			{
				symbolStates[usedSize] = stateCollection.symbolStates[i];
				usedSize++;
			}
		}

		public void AddValueLine(int length, ComparisonState value)
		{
			if (length < 0)
			{
				throw new ArgumentException("The text length cannot be less zero.", "length");
			}
			// Grows by 16 slots only when full, so a run of appends resizes once per 16 lines.
			if (usedSize == symbolStates.Length)
			{
				Array.Resize(ref symbolStates, usedSize + 16);
			}
			ComparisonState[] array = new ComparisonState[length];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = value;
			}
			symbolStates[usedSize] = array;
			usedSize++;
		}

		public ComparisonState GetSymbolState(int lineIndex, int linePosition)
		{
			lineIndex -= lineOffset;
			if (linePosition >= 0 && lineIndex >= 0 && lineIndex < usedSize)
			{
				ComparisonState[] array = symbolStates[lineIndex];
				// Only the shared marker counts as empty here; a line added by AddValueLine with
				// length 0 is a separate array, and its positions give Unknown.
				if (array == EmptyLine)
				{
					return ComparisonState.Differ;
				}
				if (array != null && linePosition < array.Length)
				{
					return array[linePosition];
				}
			}
			return ComparisonState.Unknown;
		}

		public void SetSymbolState(int lineIndex, int linePosition, ComparisonState value)
		{
			lineIndex -= lineOffset;
			if (linePosition >= 0 && lineIndex >= 0 && lineIndex < usedSize)
			{
				ComparisonState[] array = symbolStates[lineIndex];
				// The shared EmptyLine has length 0, so this check also keeps it from ever being
				// written.
				if (array != null && linePosition < array.Length)
				{
					array[linePosition] = value;
				}
			}
		}

		/// <summary>
		/// Returns the stored symbol count: 0 for an empty line, and -1 for a line outside the live
		/// range.
		/// </summary>
		public int GetLineLength(int lineIndex)
		{
			lineIndex -= lineOffset;
			if (lineIndex >= 0 && lineIndex < usedSize)
			{
				ComparisonState[] array = symbolStates[lineIndex];
				if (array != null)
				{
					return array.Length;
				}
			}
			return -1;
		}
	}
}
