/*
 * Stores comparison states per symbol for a run of lines, one array per line, addressed by
 * absolute line index minus baseLine. Rows are appended in order by AddFilledRow, AddChangedBlock,
 * AddUniformLines and Append. rowCount counts the filled rows, while the rows array may hold spare
 * capacity. Reads return a default or -1, and SetState does nothing, for lines or symbols outside
 * the filled range.
 */
using System;
using System.Runtime.CompilerServices;
using ArrayRanges;
using Devart.Shell;

namespace SymbolStateTables
{
	internal sealed class SymbolStateTable : IDisposable
	{
		private int baseLine;

		private int rowCount;

		private ComparisonState[][] rows;

		/// <summary>
		/// A shared marker for whole-line rows added by AddUniformLines. GetState reports Changed
		/// for any non-negative symbol index on such a row, while GetRowLength gives 0.
		/// </summary>
		private static ComparisonState[] EmptyRow = new ComparisonState[0];

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SymbolStateTable(int lineOffset, int linesCount)
		{
			if (linesCount < 0)
			{
				throw new ArgumentException("The text length cannot be less than zero.", "linesCount");
			}
			baseLine = lineOffset;
			// linesCount sets only the initial capacity; rowCount stays 0 until rows are appended.
			rows = new ComparisonState[linesCount][];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRange(int lineOffset, int count)
		{
			// The offset is made table-relative before AdjustArrayRange. When that call reports
			// success, rowCount grows by count, which the call may have adjusted.
			lineOffset -= baseLine;
			if (ArrayRangeHelper.AdjustArrayRange<ComparisonState[]>(rowCount, false, ref rows, ref lineOffset, ref count, out var _, out var _))
			{
				rowCount += count;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShiftOffset(int deltaOffset)
		{
			// Only the base line moves, so every row now answers to a line index shifted by
			// deltaOffset.
			baseLine += deltaOffset;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			baseLine = 0;
			rowCount = 0;
			rows = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddChangedBlock(int length)
		{
			// Appends a row of length entries, all set to Identical.
			AddFilledRow(length, ComparisonState.Identical);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddUniformLines(int lineCount)
		{
			if (lineCount < 0)
			{
				throw new ArgumentException("The line count cannot be less zero.", "lineCount");
			}
			// Grows to exactly the needed size; the >= test also resizes when the new rows would
			// just fill the array.
			if (rowCount + lineCount >= rows.Length)
			{
				Array.Resize(ref rows, rowCount + lineCount);
			}
			for (int i = 0; i < lineCount; i++)
			{
				rows[rowCount] = EmptyRow;
				rowCount++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Append(SymbolStateTable source)
		{
			if (rowCount + source.rowCount >= rows.Length)
			{
				Array.Resize(ref rows, rowCount + source.rowCount);
			}
			for (int i = 0; i < source.rowCount; i++)
			{
				// Row arrays are shared by reference with source, so a later SetState on either
				// table changes both.
				rows[rowCount] = source.rows[i];
				rowCount++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddFilledRow(int length, ComparisonState state)
		{
			if (length < 0)
			{
				throw new ArgumentException("The text length cannot be less zero.", "length");
			}
			if (rowCount == rows.Length)
			{
				// Grows by 16 slots at a time once every slot is filled.
				Array.Resize(ref rows, rowCount + 16);
			}
			ComparisonState[] array = new ComparisonState[length];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = state;
			}
			rows[rowCount] = array;
			rowCount++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComparisonState GetState(int lineIndex, int symIndex)
		{
			lineIndex -= baseLine;
			if (symIndex >= 0 && lineIndex >= 0 && lineIndex < rowCount)
			{
				ComparisonState[] array = rows[lineIndex];
				if (array == EmptyRow)
				{
					return ComparisonState.Changed;
				}
				if (array != null && symIndex < array.Length)
				{
					return array[symIndex];
				}
			}
			return default(ComparisonState);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetState(int lineIndex, int symIndex, ComparisonState state)
		{
			lineIndex -= baseLine;
			if (symIndex >= 0 && lineIndex >= 0 && lineIndex < rowCount)
			{
				ComparisonState[] array = rows[lineIndex];
				if (array != null && symIndex < array.Length)
				{
					array[symIndex] = state;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetRowLength(int lineIndex)
		{
			lineIndex -= baseLine;
			if (lineIndex >= 0 && lineIndex < rowCount)
			{
				ComparisonState[] array = rows[lineIndex];
				if (array != null)
				{
					return array.Length;
				}
			}
			return -1;
		}
	}
}
