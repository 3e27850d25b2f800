using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Devart.SytaTor.Excel
{
	/// <summary>
	/// Provides the set of methods to work with Excel ranges
	/// </summary>
	public static class ExcelHelper
	{
		#region ExcelConsts

		public const int Excel2003AndEarlyMaxColumns = 256;

		public const int Excel2003AndEarlyMaxRows = 65536;

		public const int Excel2007AndLaterMaxColumns = 16384;

		public const int Excel2007AndLaterMaxRows = 1048576;

		#endregion

		/// <summary>
		/// Converts given Excel coordinates to a point.
		/// </summary>
		/// <param name="coordinate">Excel coordinate.</param>
		/// <param name="excel2007">Indicates whether st argument is an Excel 2007 valid value or Excel-2003 and early valid value.</param>
		public static Point ExcelCoordinateToPoint(string coordinate, bool excel2007)
		{
			// A null or empty coordinate gives Point.Empty, which is the same point as "A1".
			if (string.IsNullOrEmpty(coordinate))
			{
				return Point.Empty;
			}

			var letters = new StringBuilder(coordinate.Length);
			var numbers = new StringBuilder(coordinate.Length);

			for (int i = 0; i < coordinate.Length; i++)
			{
				char c = coordinate[i];
				// Letters must all come before digits; any other character throws.
				if (char.IsLetter(c))
				{
					if (numbers.Length > 0)
					{
						throw new ArgumentException("Invalid excel coordinate.");
					}
					letters.Append(char.ToUpperInvariant(c));
				}
				else if (char.IsDigit(c))
				{
					if (letters.Length == 0)
					{
						throw new ArgumentException("Invalid excel coordinate.");
					}
					numbers.Append(c);
				}
				else
				{
					throw new ArgumentException("Invalid excel coordinate.");
				}
			}

			string letterPart = letters.ToString();
			int columnIndex = 0;
			for (int i = letterPart.Length - 1, rest = 1; i >= 0; i--, rest *= 26)
			{
				// Base 26 with A=1 and no zero digit; letters were made uppercase above.
				// Example: "AB" gives 1*26 + 2 = 28, so the column index is 27.
				columnIndex += Convert.ToInt32(letterPart[i] - 64) * rest;
			}
			// An input made only of letters leaves the digit part empty, and the conversion then
			// throws.
			Point point = new Point(--columnIndex, Convert.ToInt32(numbers.ToString(), CultureInfo.InvariantCulture) - 1);
			ThrowIfInvalidIndexRange(point, excel2007);
			return point;
		}

		/// <summary>
		/// Converts given coordinate to Excel coordinate.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="excel2007">Indicates whether st argument is an Excel 2007 valid value or Excel-2003 and early valid value.</param>
		public static string PointToExcelCoordinate(Point point, bool excel2007)
		{
			ThrowIfInvalidIndexRange(point, excel2007);

			Stack<int> result = new Stack<int>();
			int value = point.X + 1;
			// Bijective base 26: a remainder of 0 becomes Z and borrows one from the quotient.
			// Example: X index 51 gives value 52, which is 2 rem 0, so it pushes 26 and value
			// becomes 1; the result is "AZ".
			while (value > 26)
			{
				int x;
				value = Math.DivRem(value, 26, out x);
				if (x == 0)
				{
					result.Push(26);
					value--;
				}
				else
				{
					result.Push(x);
				}
			}
			result.Push(value);

			StringBuilder sb = new StringBuilder();
			while (result.Count > 0)
			{
				sb.Append(Convert.ToChar(result.Pop() + 64));
			}
			sb.Append(point.Y + 1);
			return sb.ToString();
		}
		
		/// <summary>
		/// Converts Excel range to a <see cref="Rectangle"/> structure that is equivalent to a given Excel range.
		/// </summary>
		/// <param name="range">Excel range.</param>
		/// <param name="excel2007">Indicates whether st argument is an Excel 2007 valid value or Excel-2003 and early valid value.</param>
		/// <returns>If the convert is successful, returns a <see cref="Rectangle"/> structure that is equivalent to a given Excel range.</returns>
		public static Rectangle ParseExcelRange(string range, bool excel2007)
		{
			string[] coordinates = range.Split(':');
			if (coordinates.Length != 2)
			{
				return Rectangle.Empty;
			}

			Point topLeftPoint = ExcelCoordinateToPoint(coordinates[0], excel2007);
			Point rightBottomPoint = ExcelCoordinateToPoint(coordinates[1], excel2007);
			// The size is the span from the top-left to the bottom-right coordinate, inclusive.
			return new Rectangle(topLeftPoint, new Size(rightBottomPoint.X - topLeftPoint.X + 1, rightBottomPoint.Y - topLeftPoint.Y + 1));
		}

		/// <summary>
		/// Returns columns names at the worksheet.
		/// </summary>
		/// <param name="count">Number of columns.</param>
		public static string[] GetExcelColumnNames(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}

			// The counter is sized to hold the longest name needed for count columns.
			CustomCounter counter = new CustomCounter(count);
			StringBuilder stringBuilder = new StringBuilder();
			string[] result = new string[count];
			for (int i = 0; i < count; i++)
			{
				stringBuilder.Length = 0;
				for (int j = 0; j < counter.Count; j++)
				{
					stringBuilder.Append(counter[j]);
				}
				result[i] = stringBuilder.ToString();
				// Increment is skipped after the last name, so the counter never overflows its
				// capacity.
				if (i != count - 1)
				{
					counter.Increment();
				}
			}

			return result;
		}

		private static void ThrowIfInvalidIndexRange(Point pt, bool excel2007)
		{
			if (pt.X < 0 || pt.Y < 0)
			{
				throw new ArgumentException("Invalid excel coordinate.");
			}

			if (excel2007)
			{
				if (pt.Y >= Excel2007AndLaterMaxRows || pt.X >= Excel2007AndLaterMaxColumns)
				{
					throw new ArgumentException("Invalid excel coordinate.");
				}
			}
			else if (pt.Y >= Excel2003AndEarlyMaxRows || pt.X >= Excel2003AndEarlyMaxColumns)
			{
				throw new ArgumentException("Invalid excel coordinate.");
			}
		}

		private struct CustomCounter
		{
			private char minChar;
			private char maxChar;
			private int count;
			private char[] value;

			public CustomCounter(int size)
			{
				if (size < 0)
					throw new ArgumentOutOfRangeException();
				int valueSize = 0;
				// Counts how many letters the count-th name needs. Example: size 26 needs 1
				// letter, and size 27 needs 2.
				for (int num1 = 1, num2 = 26; num2 <= size || (num1 <= size && size <= num2); num1 = num1 + num2, num2 = num2 * 26)
					++valueSize;
				this.value = new char[valueSize];
				this.minChar = 'A';
				this.count = valueSize == 0 ? 0 : 1;
				// maxChar is one past 'Z' and marks the point where a digit rolls over.
				this.maxChar = (char)((int)this.minChar + 26);
				for (int index = 0; index < this.value.Length; ++index)
					this.value[index] = this.minChar;
			}

			public int Count
			{
				get
				{
					return this.count;
				}
			}

			public char this[int digit]
			{
				get
				{
					if (digit < 0 || digit >= this.value.Length)
						throw new IndexOutOfRangeException();
					return this.value[digit];
				}
			}

			public override string ToString()
			{
				if (this.Count == 0)
					return string.Empty;
				StringBuilder stringBuilder = new StringBuilder();
				for (int index = 0; index < this.count; ++index)
					stringBuilder.Append(this.value[index]);
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Adds one to the rightmost letter and carries to the left; when every letter wraps,
			/// another letter is appended, so Z becomes AA. It throws when the capacity is
			/// exceeded.
			/// </summary>
			public void Increment()
			{
				int index = this.count - 1;
				++this.value[index];
				if ((int)this.value[index] != (int)this.maxChar)
					return;
				this.value[index] = this.minChar;
				int num;
				for (num = index - 1; num >= 0; --num)
				{
					++this.value[num];
					if ((int)this.value[num] != (int)this.maxChar)
						break;
					this.value[num] = this.minChar;
				}
				if (num > -1)
					return;
				if (this.count < this.value.Length)
				{
					this.value[this.count] = this.minChar;
					++this.count;
				}
				else
					throw new IndexOutOfRangeException();
			}
		}
	}
}
