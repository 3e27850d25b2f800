/*
 * Compares lines as fixed-layout LineInfo records, each built by calling GEs with its lexem
 * string. Equality uses only the Hash field, and each line weighs eight times its Size, so longer
 * lines cost more to skip. Two shared instances differ only in the width-change mode, 0 or 1. That
 * mode is passed with pointers to both record arrays, both cost buffers and the row directions to
 * R0.ne for each left row. Rows alternate between the two buffers by parity, as in the line-based
 * comparer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using System.Runtime.CompilerServices;

namespace cX
{
	/// <summary>
	/// Represents the method that performs two-level comparison of strings.
	/// For internal use only.
	/// </summary>
	internal sealed partial class TwoLevelComparisonMethod : ComparisonMethodBase<TwoLevelComparisonMethod.LineInfo>
	{
		private readonly int widthChangeMode;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TwoLevelComparisonMethod(bool allowWidthChange)
		{
			// The stored mode is passed unchanged to every row call.
			widthChangeMode = allowWidthChange ? 1 : 0;
		}

		public static readonly TwoLevelComparisonMethod FixedWidth = new TwoLevelComparisonMethod(false);

		public static readonly TwoLevelComparisonMethod VariableWidth = new TwoLevelComparisonMethod(true);

		/// <summary>
		/// For internal use only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComparisonState[] CompareLines(List<LexemsString> left, List<LexemsString> right)
		{
			// Elements start zeroed, and GEs is called directly on each array slot, so the slot
			// itself is filled rather than a copy of it.
			var a = new LineInfo[left.Count];
			var b = new LineInfo[right.Count];
			int i = 0;
			foreach (var lexem in left)
			{
				a[i++].GEs(lexem);
			}
			i = 0;
			foreach (var lexem in right)
			{
				b[i++].GEs(lexem);
			}
			return CompareSequences(a, b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool Equals(LineInfo a, LineInfo b)
		{
			int a1 = a.Hash;
			int b1 = b.Hash;

			return a1 == b1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override unsafe void FillDirections(LineInfo[] a, LineInfo[] b, uint[] tops, uint[] bottoms, byte[][] directions)
		{
			int len1 = a.Length;
			int len2 = b.Length;
			fixed (LineInfo* pdata = a)
			fixed (LineInfo* pdata2 = b)
			fixed (uint* ptops = tops)
			fixed (uint* ptops2 = bottoms)
			{
				uint* pprevD = ptops;
				uint* pcurD = ptops2;
				var pDataI = pdata;
				uint weight = 0x80000000;
				for (int i = 1; i <= len1; i++)
				{
					ThreadCanceler.CheckCancel();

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
					// The cumulative weight grows by each left line's own weight; a Size of 10
					// adds 80.
					weight += GetItemWeight(a[i - 1]);
					pprevD[0] = weight | DirectionUp;
					fixed (byte* pdirections = directions[i])
					{
						R0.ne((IntPtr)pDataI, (IntPtr)pdata2, (IntPtr)pcurD, (IntPtr)pprevD,
							len2, widthChangeMode, (IntPtr)pdirections);
					}
					pDataI++;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override uint GetItemWeight(LineInfo a)
		{
			// Multiplying by 8 keeps the low bits free for the direction code that is ORed into
			// each cost.
			return (uint)(a.Size * 8);
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal unsafe partial struct LineInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            public override int GetHashCode()
            {
                return Hash;
            }

			/// <summary>
			/// Sequential layout with Pack 1 places five ints followed by eight inline ints, giving
			/// 52 bytes per record. That is the stride pDataI advances by and the layout the row
			/// routine receives.
			/// </summary>
			public int Hash;
			public int Field1;
			public int Size;
			public int Field3;
			public int Field4;
			public fixed int Items[8];
		}
	}
}
