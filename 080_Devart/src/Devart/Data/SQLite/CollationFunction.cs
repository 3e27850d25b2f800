/*
 * Bridges native collation callbacks to a managed comparison: both entry points decode the two
 * byte buffers into strings, one as UTF-8 and the other as UTF-16, and return the subclass's
 * Compare result for them unchanged. userData is not used.
 */
using System;

namespace Devart.Data.SQLite
{
	internal abstract class CollationFunction : SqliteFunction
	{
		protected abstract int Compare(string first, string second, SQLiteConnection connection);

		public CollationFunction() : base(-1)
		{
		}

		public CollationFunction(string name) : base(name, -1)
		{
		}

		internal int OnCompareUtf8(nint userData, int firstLength, nint first, int secondLength, nint second, SQLiteConnection connection)
		{
			return this.Compare(SQLiteConverter.ReadUtf8String(first, firstLength), SQLiteConverter.ReadUtf8String(second, secondLength), connection);
		}

		internal int OnCompareUtf16(nint userData, int firstLength, nint first, int secondLength, nint second, SQLiteConnection connection)
		{
			return this.Compare(SQLiteConverter.ReadUtf16String(first, firstLength), SQLiteConverter.ReadUtf16String(second, secondLength), connection);
		}
	}
}
