/*
 * Builds a line route between two lists of lexem strings. Each line is first turned into a
 * fixed-layout LineData record, and each row of the grid is then computed by a native call. The
 * two shared instances differ only in the flag passed to that call as skipLast. When the final
 * states are read back, lines are compared by Hash alone.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.TextComparer;
using Devart.Shell;
using Devart.Shell.Compare;
using System.Runtime.InteropServices;

namespace ksqU
{
	internal sealed partial class SimilarRouteComparer : RouteComparer<SimilarRouteComparer.LineData>
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal unsafe partial struct LineData
		{
			/// <summary>
			/// Sequential layout with Pack = 1 keeps these fields in declaration order with no
			/// padding, because records are passed to native code by pointer.
			/// </summary>
			public int Hash;
			public int Rank;
			public int Length;
			public int ContentLength;
			public int LineNumber;

			/// <summary>
			/// The buffer is stored inline, so each record is 13 ints, or 52 bytes.
			/// </summary>
			public fixed int Data[8];

			public override int GetHashCode()
			{
				return Hash;
			}
		}

		public static readonly SimilarRouteComparer Default = new SimilarRouteComparer(false);
		public static readonly SimilarRouteComparer SkipLast = new SimilarRouteComparer(true);

		private readonly int skipLastMode;

		private SimilarRouteComparer(bool skipLast)
		{
			skipLastMode = skipLast ? 1 : 0;
		}

		public ComparisonState[] GetRoute(List<LexemsString> source, List<LexemsString> target)
		{
			var aa = new LineData[source.Count];
			var bb = new LineData[target.Count];

			int i = 0;

			foreach (var item in source)
			{
				aa[i++].rse8(item);
			}

			i = 0;

			foreach (var item in target)
			{
				bb[i++].rse8(item);
			}

			return BuildRoute(aa, bb);
		}

		protected override bool Equals(LineData first, LineData second)
		{
			// We could verify other fields, but hashes are quite unique.
			return first.Hash == second.Hash;
		}

		protected override uint GetWeight(LineData line)
		{
			// A line with Length 10 and ContentLength 6 weighs 24.
			return (uint)(line.Length + line.ContentLength + 8);
		}

		unsafe protected override void FillRoutes(LineData[] source, LineData[] target, uint[] resMinValues, uint[] resMaxValues, byte[][] routes)
		{
			int lengthA = source.Length;
			int lengthB = target.Length;

			fixed (LineData* szA = source)
			fixed (LineData* szB = target)
			fixed (uint* resMin = resMinValues)
			fixed (uint* resMax = resMaxValues)
			{
				// resMin and resMax take turns as the previous and current rows. Odd rows write
				// into resMax and read resMin, which holds row 0; even rows swap the two.
				uint* prevMinPtr = resMax, minPtr = resMin;

				LineData* aPtr = szA;

				const uint steps = 1u << 31;
				uint k = steps;

				for (int i = 1; i <= lengthA; i++, aPtr++)
				{
					ThreadCanceler.CheckCancel();
					if ((i & 1) == 0)
					{
						prevMinPtr = resMax;
						minPtr = resMin;
					}
					else
					{
						prevMinPtr = resMin;
						minPtr = resMax;
					}
					
					// Column 0 of row i is the running sum of source weights, with code 3
					// (Removed) in its low bits.
					k += GetWeight(source[i - 1]);
					*minPtr = k | 3;

					// Pinning the route row lets the native call write its 2-bit codes straight
					// into it.
					fixed (byte* resBuff = routes[i])
					{
						RouteNative.GetSimilarRoute(
							(IntPtr)aPtr, (IntPtr)szB, (IntPtr)prevMinPtr, (IntPtr)minPtr, lengthB, skipLastMode, (IntPtr)resBuff);
					}
				}
			}
		}
	}
}
