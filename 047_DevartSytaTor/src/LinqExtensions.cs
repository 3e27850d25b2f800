using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor
{
	/// <summary>
	/// LINQ extensions.
	/// </summary>
	public static class LinqExtensions
	{
		#region IEnumerable

		/// <summary>
		/// Runs an action for each item of collection.
		/// </summary>
		/// <typeparam name="T">Enumeration item type</typeparam>
		/// <param name="enumeration">Collection</param>
		/// <param name="action">Action which executes for each item in the collection</param>
		public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
		{
			// A null or empty sequence does nothing and never calls the action.
			if (!IsNullOrEmpty(enumeration))
				foreach (T item in enumeration)
					action(item);
		}

		/// <summary>
		/// Runs an action for each item of collection with index.
		/// </summary>
		/// <typeparam name="T">Enumeration item type.</typeparam>
		/// <param name="enumeration">Collection.</param>
		/// <param name="action">Action which executes for each item in the collection.</param>
		public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T, int> action)
		{
			// Indexes count from 0 in enumeration order. A null sequence does nothing.
			if (!IsNullOrEmpty(enumeration))
			{
				// The index is local to this call, so each call starts again at 0.
				int index = 0;
				foreach (T item in enumeration)
					action(item, index++);
			}
		}

		/// <summary>
		/// Computes the intersection of a set and a specified collection, according to specified equality comparison function.
		/// </summary>
		/// <param name="innerCollection">A sequence whose distinct elements that also appear in <paramref name="outerCollection"/> will be returned.</param>
		/// <param name="outerCollection">A sequence whose distinct elements that also appear in the <paramref name="innerCollection"/> sequence will be returned.</param>
		/// <param name="equalityGetter">A <see cref="Func{T1,T2,TResult}">method</see> to compare values.</param>
		/// <param name="keyGetter">An optional <see cref="Func{T,TResult}">function</see> to extract hash code from an item.</param>
		/// <example>
		/// <code>
		/// // enumerable item parameters have types of elements of the 'abcEnumeration', not the return
		/// // type of enumeration
		/// var intersectResult = abcEnumeration.Intersect     
		///       (“first sequence”,  “second sequence”, delegate(x, y) => { return x.Name.Substring(7) == y.ObjectName; });
		/// </code>
		/// </example>
		/// <returns>A sequence that contains the elements which are in <paramref name="innerCollection"/> while they are aslo represent in <paramref name="outerCollection"/>.</returns>
		public static IEnumerable<T> Intersect<T>(this IEnumerable<T> innerCollection, IEnumerable<T> outerCollection, Func<T, T, bool> equalityGetter, Func<T, int> keyGetter = null)
		{
			// Both sequences are required; an equality delegate of null falls back to Equals.
			Guard.ArgumentNotNull(innerCollection, "innerCollection");
			Guard.ArgumentNotNull(outerCollection, "outerCollection");

			// Without a keyGetter every item gets the same hash, so the cost grows with the
			// product of the two sizes.
			return Enumerable.Intersect(innerCollection, outerCollection, EqualityComparerBuilder.Create(equalityGetter, keyGetter));
		}

		/// <summary>
		/// Determines whether a <see cref="System.Collections.Generic.IEnumerable{T}"/> is null or empty.
		/// </summary>
		/// <typeparam name="T">Type is there.</typeparam>
		/// <param name="collection">The <see cref="System.Collections.Generic.IEnumerable{T}">collection</see> to check.</param>
		/// <returns>True if the <see cref="System.Collections.Generic.IEnumerable{T}"/> is null or empty, otherwise false.</returns>
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
		{
			// Any() starts an enumeration, so a sequence that can be read only once loses its
			// first item to this check.
			return (collection == null) || !collection.Any();
		}

		/// <summary>
		/// Represents finding an element with the min value of specified parameter.
		/// </summary>
		/// <typeparam name="T">Collection item type.</typeparam>
		/// <typeparam name="TMin">Property to find min value of type implementing <see cref="IComparable"/>.</typeparam>
		/// <param name="self">Collection to search in.</param>
		/// <param name="selector">Function to select the specified property to find.</param>
		/// <returns>Returns a collection item with the minimum value of the specified property.</returns>
		public static T FindMin<T, TMin>(this IEnumerable<T> self, Func<T, TMin> selector)
			where TMin : IComparable<TMin>
		{
			// An empty sequence returns default(T), which is null for reference types.
			var result = default(T);
			// Marks the first item, which is taken without a comparison.
			var i = true;

			// On ties the earlier item stays, because only a strictly smaller key replaces it.
			foreach (var item in self)
			{
				if (i)
				{
					result = item;
					i = false;
				}
				else if (selector(item).CompareTo(selector(result)) < 0)
					result = item;
			}

			// The selector runs twice per comparison, so it should be cheap and have no side
			// effects.
			return result;
		}

		/// <summary>
		/// Represents finding an element with the max value of specified parameter.
		/// </summary>
		/// <typeparam name="T">Collection item type.</typeparam>
		/// <typeparam name="TMax">Property to find max value of type implementing <see cref="IComparable"/>.</typeparam>
		/// <param name="self">Collection to search in.</param>
		/// <param name="selector">Function to select the specified property to find.</param>
		/// <returns>Returns a collection item with the maximum value of the specified property.</returns>
		public static T FindMax<T, TMax>(this IEnumerable<T> self, Func<T, TMax> selector)
			where TMax : IComparable<TMax>
		{
			// An empty sequence returns default(T), as FindMin does.
			var result = default(T);
			var i = true;

			// On ties the earlier item stays; only a strictly greater key replaces it.
			foreach (var item in self)
			{
				if (i)
				{
					result = item;
					i = false;
				}
				else if (selector(item).CompareTo(selector(result)) > 0)
					result = item;
			}

			return result;
		}

		#endregion
	}
}
