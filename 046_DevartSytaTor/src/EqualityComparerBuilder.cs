/*
 * Wraps optional equality and hash delegates in an IEqualityComparer, so callers can pass lambdas
 * where a comparer is needed.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
	public static class EqualityComparerBuilder
	{
		public static IEqualityComparer<T> Create<T>(Func<T, T, bool> equalityGetter = null, Func<T, int> keyGetter = null)
		{
			return new AnonymousCompaper<T>(equalityGetter, keyGetter);
		}

		private class AnonymousCompaper<T>: IEqualityComparer<T>
		{
			Func<T, T, bool> _equalityGetter;
			Func<T, int> _keyGetter;

			public AnonymousCompaper(Func<T, T, bool> equalityGetter = null, Func<T, int> keyGetter = null)
			{
				_equalityGetter = equalityGetter ?? new Func<T, T, bool>((T x, T y) => x.Equals(y));
				// Without a key getter every object hashes to 1, so hashed sets still work but
				// test each item against the others through the equality delegate.
				_keyGetter = keyGetter ?? new Func<T, int>(o => 1);
			}

            public bool Equals(T x, T y)
			{
				return _equalityGetter(x, y);
            }

            public int GetHashCode(T obj)
			{
				return _keyGetter(obj);
			}
		}
	}
}
