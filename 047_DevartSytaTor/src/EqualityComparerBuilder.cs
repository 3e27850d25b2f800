using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
	/// <summary>
	/// Static class containing methods, creating <see cref="IEqualityComparer{T}"/> instances.
	/// </summary>
	public static class EqualityComparerBuilder
	{
		#region Static methods

		/// <summary>
		/// Quickly creates a new <see cref="IEqualityComparer{T}"/> instance.
		/// </summary>
		/// <param name="equalityGetter">The equality getter.</param>
		/// <param name="keyGetter">Optional result key getter.</param>
		/// <returns>Returns a new <see cref="IEqualityComparer{T}"/> instance.</returns>
		public static IEqualityComparer<T> Create<T>(Func<T, T, bool> equalityGetter = null, Func<T, int> keyGetter = null)
		{
			// Either delegate may be null; the comparer then falls back to a default for that
			// part.
			return new CompareEqComparer<T>(equalityGetter, keyGetter);
		}

		#endregion

		#region Helper classes

		/// <summary>
		/// The helper implementation of <c>IEqualityComparer</c> interface.
		/// </summary>
		/// <typeparam name="T">Any type.</typeparam>
		private class CompareEqComparer<T> : IEqualityComparer<T>
		{
			/// <summary>
			/// Any comparer built here must keep one rule: items that are equal must also give
			/// equal keys.
			/// </summary>
			private Func<T, T, bool> _equalityGetter;
			private Func<T, int> _keyGetter;

			#region Constructors

			/// <summary>
			/// Initializes a new instance of the CompareEqComparer class.
			/// </summary>
			/// <param name="equalityGetter">The equality getter.</param>
			/// <param name="keyGetter">The <see cref="System.Object.GetHashCode()"/> value getter.</param>
			public CompareEqComparer(Func<T, T, bool> equalityGetter = null, Func<T, int> keyGetter = null)
			{
				// The default calls x.Equals(y), which throws NullReferenceException when x is
				// null.
				_equalityGetter = equalityGetter ?? delegate(T x, T y) { return x.Equals(y); };
				// The default constant hash puts every item in one bucket. That stays correct for
				// any equality rule, but hash-based lookups become linear.
				_keyGetter = keyGetter ?? delegate(T o) { return 1; };
			}

			#endregion

			#region IEqualityComparer<T> Members

			/// <summary>
			/// Determines whether the specified objects are equal.
			/// </summary>
			/// <param name="x">The first object to compare.</param>
			/// <param name="y">The second object to compare.</param>
			/// <returns>true if the specified objects are equal; otherwise, false.</returns>
			public bool Equals(T x, T y)
			{
				// Whatever the delegate decides is the whole answer; nothing checks it for
				// symmetry.
				return _equalityGetter(x, y);
			}

			/// <summary>
			/// Returns a hash code for the specified object.
			/// </summary>
			/// <param name="obj">The <see cref="System.Object"/> for which a hash code is to be returned.</param>
			/// <returns>A hash code for the specified object.</returns>
			public int GetHashCode(T obj)
			{
				// Must return the same value for items the equality delegate treats as equal, or
				// sets and Intersect will miss matches.
				return _keyGetter(obj);
			}

			#endregion
		}

		#endregion
	}
}
