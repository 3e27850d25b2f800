using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor
{
	public static class LinqExtensions
	{
		/// <summary>
		/// Runs the action on every element right away, in order; unlike LINQ operators nothing is
		/// deferred.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
		{
			foreach (var item in enumeration)
				action(item);
		}

		/// <summary>
		/// The index passed to the action starts at 0 and counts the elements seen so far.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T, int> action)
		{
			int i = 0;
			foreach (var item in enumeration)
				action(item, i++);
		}

		/// <summary>
		/// Intersects two collections using specified function to check equality of elements and key getter to maintain more perfomance
		/// </summary>
		/// <param name="innerCollection">Collection from whose distinct elements are returned.</param>
		/// <param name="outerCollection">Collection whose distinct elements that also appear in the <paramref name="innerCollection" /> are returned.</param>
		/// <param name="equalityGetter">An System.Func`3 to compare values.</param>
		/// <param name="keyGetter">A System.Func`2 to extract the key for each element.</param>
		public static IEnumerable<T> Intersect<T>(this IEnumerable<T> innerCollection, IEnumerable<T> outerCollection, Func<T, T, bool> equalityGetter, Func<T, int> keyGetter = null)
		{
			Guard.ArgumentNotNull(innerCollection, nameof(innerCollection));
			Guard.ArgumentNotNull(outerCollection, nameof(outerCollection));

			// Without a key getter every element hashes to 1, so each candidate is compared
			// against all others through the equality function.
			return innerCollection.Intersect(outerCollection, EqualityComparerBuilder.Create(equalityGetter, keyGetter));
		}

		/// <summary>
		/// A null collection counts as empty, so callers need no separate null check.
		/// </summary>
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
		{
			return collection == null || !collection.Any();
		}
	}
}
