/*
 * Hashes a range of list items so that sequences differing only in runs of items the checker
 * rejects get equal hashes. Rejected items are trimmed from both ends, and each inner run of them
 * counts as one space character; the rest are folded in with a shift-add-xor step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
	public static class HashUtils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetHashCode<T>(IList<T> collection, Func<T, bool> ignoreChecker)
		{
			if (ignoreChecker == null)
				throw new ArgumentNullException("ignoreChecker");

			// A null collection hashes as an empty range, giving the two seeds combined.
			int count = (collection != null) ? (collection.Count) : 0;
			return GetHashCode(collection, ignoreChecker, 0, count);
		}

		private static readonly int spaceCharCode = ' '.GetHashCode();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int MulAdd(int current, int increment)
		{
			return ((current << 5) + current + (current >> 27)) ^ increment;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetHashCode<T>(IList<T> collection, Func<T, bool> ignoreChecker, int startIndex, int endIndex)
		{
			if (ignoreChecker == null)
				throw new ArgumentNullException("ignoreChecker");

			int hcEven = 352654597;
			int hcOdd = hcEven;
			while (startIndex < endIndex && !ignoreChecker(collection[startIndex]))
				startIndex++;

			if (startIndex < endIndex)
			{
				int endAt = endIndex - 1;
				while (endAt > startIndex && !ignoreChecker(collection[endAt]))
					endAt--;

				bool prevIgnored = true;
				bool oddSpace = false;
				for (int i = startIndex; i <= endAt; i++)
				{
					T obj = collection[i];
					int hashCode = obj.GetHashCode();
					bool ignored = ignoreChecker(obj);
					// An item is hashed when accepted or when it starts a rejected run, then as a
					// space; e.g. rejecting whitespace, "a  b" and " a b " both hash a, space, b.
					// Hashed items alternate between the two accumulators.
					if (ignored || prevIgnored)
					{
						if (!ignored)
							hashCode = spaceCharCode;

						prevIgnored = ignored;
						if (oddSpace)
							hcEven = MulAdd(hcEven, hashCode);
						else
							hcOdd = MulAdd(hcOdd, hashCode);

						oddSpace = !oddSpace;
					}
				}
			}
			return hcEven + hcOdd * 1566083941;
		}
	}
}
