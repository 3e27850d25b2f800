/*
 * Compares two lists of lines by reducing each line to a fixed-size CompactLine and running the
 * shared edit-distance traceback. NativeMethods.CompareArraysCompact fills each row. Default and
 * Extended differ only in the mode value passed to that call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class TextComparisonHelper : HybridStateMachineWithBinaryData<TextComparisonHelper.CompactLine>
{
	/// <summary>
	/// Sequential layout with Pack = 1 fixes the field order and spacing seen through the raw
	/// pointers handed to NativeMethods.CompareArraysCompact.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal unsafe struct CompactLine
	{
		public int Hash;

		public int Length;

		public int Weight;

		public int ExtraWeight;

		public int Flags;

		public fixed int Items[8];

		public override int GetHashCode()
		{
			return Hash;
		}
	}

	public static readonly TextComparisonHelper Default = new TextComparisonHelper(false);

	public static readonly TextComparisonHelper Extended = new TextComparisonHelper(true);

	private readonly int mode;

	private TextComparisonHelper(bool extended)
	{
		mode = (extended ? 1 : 0);
	}

	public ComparisonState[] CompareLines(List<LexemsString> source, List<LexemsString> target)
	{
		CompactLine[] sourceLines = new CompactLine[source.Count];
		CompactLine[] targetLines = new CompactLine[target.Count];
		int index = 0;
		foreach (LexemsString item in source)
		{
			sourceLines[index++].Initialize(item);
		}
		index = 0;
		foreach (LexemsString item2 in target)
		{
			targetLines[index++].Initialize(item2);
		}
		return CompareSequences(sourceLines, targetLines);
	}

	/// <summary>
	/// Lines match when their hashes are equal; the traceback uses this to tell Identical from
	/// Modified.
	/// </summary>
	protected override bool Equals(CompactLine x, CompactLine y)
	{
		return x.Hash == y.Hash;
	}

	protected override uint GetWeight(CompactLine line)
	{
		// Each line costs its Weight plus ExtraWeight plus 8, so a line whose weights are both
		// zero still costs 8.
		return (uint)(line.Weight + line.ExtraWeight + 8);
	}

	protected unsafe override void CompareRows(CompactLine[] source, CompactLine[] target, uint[] previousRow, uint[] currentRow, byte[][] directions)
	{
		int sourceLength = source.Length;
		int targetLength = target.Length;
		fixed (CompactLine* sourcePointer = source)
		{
			fixed (CompactLine* targetPointer = target)
			{
				fixed (uint* previousPointer = previousRow)
				{
					fixed (uint* currentPointer = currentRow)
					{
						uint* readRow = currentPointer;
						uint* writeRow = previousPointer;
						CompactLine* sourceLine = sourcePointer;
						uint cost = 2147483648u;
						for (int i = 1; i <= sourceLength; i++)
						{
							// Cancellation is checked once per source line.
							ThreadCanceler.CheckCancel();
							// Two rows alternate. Odd source lines read previousRow, which the
							// base class seeded with row zero, and write currentRow; even lines
							// swap them.
							if ((i & 1) == 0)
							{
								readRow = currentPointer;
								writeRow = previousPointer;
							}
							else
							{
								readRow = previousPointer;
								writeRow = currentPointer;
							}
							// Column zero holds the running source weight with low bits 3, the
							// code the traceback reads as Added.
							cost += GetWeight(source[i - 1]);
							*writeRow = (cost | 3u);
							fixed (byte* directionRow = directions[i])
							{
								NativeMethods.CompareArraysCompact((IntPtr)sourceLine, (IntPtr)targetPointer, (IntPtr)readRow, (IntPtr)writeRow, targetLength, mode, (IntPtr)directionRow);
							}
							sourceLine++;
						}
					}
				}
			}
		}
	}
}
