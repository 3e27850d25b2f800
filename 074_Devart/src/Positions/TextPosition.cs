/*
 * Represents a line and column pair, ordered by line first and then by column, with componentwise
 * addition and subtraction for offsets between positions. Origin is never assigned here, so it
 * holds the default (0, 0).
 */
using System;
using System.Runtime.CompilerServices;

namespace Positions
{
	internal struct TextPosition : IComparable<TextPosition>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TextPosition(int line, int column)
		{
			Line = line;
			Column = column;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator <(TextPosition left, TextPosition right)
		{
			// Example: (2, 9) < (3, 0) because the line decides before the column is looked at.
			return left.Line < right.Line || (left.Line == right.Line && left.Column < right.Column);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator >(TextPosition left, TextPosition right)
		{
			return left.Line > right.Line || (left.Line == right.Line && left.Column > right.Column);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator ==(TextPosition left, TextPosition right)
		{
			return left.Line == right.Line && left.Column == right.Column;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator !=(TextPosition left, TextPosition right)
		{
			return left.Line != right.Line || !(left.Column == right.Column);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TextPosition operator +(TextPosition left, TextPosition right)
		{
			// Adds lines and columns independently, with no carry from column into line: (1, 4) +
			// (2, 3) is (3, 7).
			return new TextPosition(left.Line + right.Line, left.Column + right.Column);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TextPosition operator -(TextPosition left, TextPosition right)
		{
			return new TextPosition(left.Line - right.Line, left.Column - right.Column);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(TextPosition other)
		{
			// Built on the < and > operators, so it agrees with them and returns 0 exactly when ==
			// holds.
			if (this < other)
			{
				return -1;
			}
			if (this > other)
			{
				return 1;
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			return this == (TextPosition)obj;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			// Xors the two components, so swapped pairs such as (1, 2) and (2, 1) hash alike.
			int hashCode = this.Line.GetHashCode();
			int hashCode2 = this.Column.GetHashCode();
			return hashCode ^ hashCode2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TextPosition()
		{
		}

		public static TextPosition Origin;

		public int Line;

		public int Column;
	}
}
