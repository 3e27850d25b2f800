/*
 * A single shared comparer that reduces lines, or the lexems of one line, to hash codes and aligns
 * the resulting int sequences through the base class. Every item weighs 400, so skipping any line
 * costs the same. FillDirections handles one left item per row. It alternates two cost buffers by
 * row parity and seeds column 0 with the cumulative weight plus an up direction. It then passes
 * the left hash, the right data, both buffers, the right length and that row's packed directions
 * to R0.ql.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;

namespace cX
{
	/// <summary>
	/// Represents the method that performs comparison of strings.
	/// </summary>
	internal sealed class LineComparisonMethod : ComparisonMethodBase<int>
	{
		private const uint LineWeight = 400;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private LineComparisonMethod()
		{
		}

		public static readonly LineComparisonMethod Instance = new LineComparisonMethod();

		/// <summary>
		/// Performs line-by-line comparison of two strings lists.
		/// </summary>
		/// <param name="left">The first string list to be compared.</param>
		/// <param name="right">The second string list to be compared.</param>
		/// <returns>Returns the list of line states.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComparisonState[] CompareLines(List<LexemsString> left, List<LexemsString> right)
		{
			// Only hash codes are compared, so lines whose hash codes are equal are reported as
			// unchanged.
			var a = new int[left.Count];
			var b = new int[right.Count];
			int i = 0;
			foreach (var lexem in left)
			{
				a[i++] = lexem.GetHashCode();
			}
			i = 0;
			foreach (var lexem in right)
			{
				b[i++] = lexem.GetHashCode();
			}
			return CompareSequences(a, b);
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
		public ComparisonState[] CompareLexems(LexemsString left, LexemsString right)
		{
			var a = new int[left.Length];
			var b = new int[right.Length];
			int i = 0;
			foreach (LexemItem item in (IEnumerable<LexemItem>)left)
				a[i++] = item.GetHashCode();
			i = 0;
			foreach (LexemItem item in (IEnumerable<LexemItem>)right)
				b[i++] = item.GetHashCode();

			return CompareSequences(a, b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool Equals(int a, int b)
		{
			return a == b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override uint GetItemWeight(int a)
		{
			return LineWeight;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override unsafe void FillDirections(int[] a, int[] b, uint[] bottoms, uint[] tops, byte[][] directions)
		{
			int len1 = a.Length;
			int len2 = b.Length;
			// The arrays are pinned so the raw pointers stay valid for every row call.
			fixed (int* pdata = a)
			fixed (int* pdata2 = b)
			fixed (uint* ptops = bottoms)
			fixed (uint* ptops2 = tops)
			{
				uint* pcurD = ptops2;
				uint* pprevD = ptops;
				var pDataI = pdata;
				uint weight = 0x80000000;
				for (int i = 1; i <= len1; i++)
				{
					ThreadCanceler.CheckCancel();
					// Odd and even rows swap which buffer serves as current and which as previous,
					// so only two rows of costs exist at any time.
					if ((i & 1) == 0)
					{
						pcurD = ptops2;
						pprevD = ptops;
					}
					else
					{
						pcurD = ptops;
						pprevD = ptops2;
					}
					// Example: row 2 stores 0x80000000 plus 800, that is 0x80000320, ORed with
					// DirectionUp, in column 0 of the previous-row buffer.
					weight += LineWeight;
					pprevD[0] = weight | DirectionUp;
					fixed (byte* pdirections = directions[i])
					{
						R0.ql(*pDataI, (IntPtr)pdata2, (IntPtr)pcurD, (IntPtr)pprevD, len2, (IntPtr)pdirections);
					}
					pDataI++;
				}
			}
		}
	}
}
