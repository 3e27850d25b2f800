/*
 * A line and column pair with lexicographic ordering, plus component-wise addition and subtraction
 * for offsets.
 */
using System;

namespace Devart.SytaTor.TextComparer.Internal;

internal struct LinePosition : IComparable<LinePosition>
{
	public static LinePosition Empty;

	public int Line;

	public int Column;

	public LinePosition(int line, int column)
	{
		Line = line;
		Column = column;
	}

	/// <summary>
	/// Line decides first and column only breaks ties: (2,9) &lt; (3,0), and (3,1) &lt; (3,2).
	/// </summary>
	public static bool operator <(LinePosition x, LinePosition y)
	{
		if (x.Line >= y.Line)
		{
			if (x.Line == y.Line)
			{
				return x.Column < y.Column;
			}
			return false;
		}
		return true;
	}

	public static bool operator >(LinePosition x, LinePosition y)
	{
		if (x.Line <= y.Line)
		{
			if (x.Line == y.Line)
			{
				return x.Column > y.Column;
			}
			return false;
		}
		return true;
	}

	public static bool operator ==(LinePosition x, LinePosition y)
	{
		if (x.Line == y.Line)
		{
			return x.Column == y.Column;
		}
		return false;
	}

	public static bool operator !=(LinePosition x, LinePosition y)
	{
		if (x.Line == y.Line)
		{
			return x.Column != y.Column;
		}
		return true;
	}

	/// <summary>
	/// Subtracting (3,4) from (5,2) gives (2,-2); columns are not normalised.
	/// </summary>
	public static LinePosition operator +(LinePosition x, LinePosition y)
	{
		return new LinePosition(x.Line + y.Line, x.Column + y.Column);
	}

	public static LinePosition operator -(LinePosition x, LinePosition y)
	{
		return new LinePosition(x.Line - y.Line, x.Column - y.Column);
	}

	/// <summary>
	/// CompareTo is built on the operators, so LexemItemsMap.MarkPart gets the same
	/// line-then-column order.
	/// </summary>
	public int CompareTo(LinePosition other)
	{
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

	public override bool Equals(object obj)
	{
		return this == (LinePosition)obj;
	}

	public override int GetHashCode()
	{
		return Line.GetHashCode() ^ Column.GetHashCode();
	}
}
