/*
 * Compares two lists of lines, or two single lexem strings, by reducing each element to its hash
 * code and building the route over the resulting int arrays. Elements therefore match only when
 * their hashes are equal. Every item has the same fixed weight, and each grid row is filled by a
 * native call.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.SytaTor.TextComparer;

namespace ksqU
{
	internal sealed class SimpleRouteComparer : RouteComparer<int>
	{
		public static readonly SimpleRouteComparer Instance = new SimpleRouteComparer();

		private SimpleRouteComparer()
		{
		}

		public ComparisonState[] GetLinesRoute(List<LexemsString> source, List<LexemsString> target)
		{
			var aa = new int[source.Count];
			var bb = new int[target.Count];

			int i = 0;

			foreach (var item in source)
			{
				// LexemsString computes this hash once and caches it for each instance.
				aa[i++] = item.GetHashCode();
			}

			i = 0;

			foreach (var item in target)
			{
				bb[i++] = item.GetHashCode();
			}

			return BuildRoute(aa, bb);
		}

		public ComparisonState[] GetLexemsRoute(LexemsString source, LexemsString target)
		{
			var aa = new int[source.Length];
			var bb = new int[target.Length];

			int i = 0;

			foreach (LexemItem item in source)
			{
				// Item hashes include the lexem type, so the same character with a different type
				// does not match.
				aa[i++] = item.GetHashCode();
			}

			i = 0;

			foreach (LexemItem item in target)
			{
				bb[i++] = item.GetHashCode();
			}

			return BuildRoute(aa, bb);
		}

		protected override bool Equals(int first, int second)
		{
			return first == second;
		}

		protected override unsafe void FillRoutes(int[] source, int[] target, uint[] resMin, uint[] resMax, byte[][] routes)
		{
			int lengthA = source.Length;
			int lengthB = target.Length;

			fixed (int* szA = source)
			fixed (int* szB = target)
			fixed (uint* minv = resMin)
			fixed (uint* maxv =resMax)
			{
				// Rows take turns as in the similar comparer: odd rows write into maxv and read
				// minv as the previous row.
				uint* prevMinPtr = maxv, minPtr = minv;

				int* aPtr = szA;

				const uint steps = 1u << 31;
				uint k = steps;

				for (int i = 1; i <= lengthA; i++, aPtr++)
				{
					ThreadCanceler.CheckCancel();
					if ((i & 1) == 0)
					{
						prevMinPtr = maxv;
						minPtr = minv;
					}
					else
					{
						prevMinPtr = minv;
						minPtr = maxv;
					}

					k += GetWeight(source[i - 1]);
					*minPtr = k | 3;

					fixed (byte* resBuff = routes[i])
					{
						RouteNative.GetSimpleRoute(*aPtr, (IntPtr)szB, (IntPtr)prevMinPtr, (IntPtr)minPtr, lengthB, (IntPtr)resBuff);
					}
				}
			}
		}

		protected override uint GetWeight(int item)
		{
			// 50 << 3 is 400 per item, so row 0 of a 3-item target ends at 2^31 + 1200.
			return 50 << 3;
		}
	}
}
