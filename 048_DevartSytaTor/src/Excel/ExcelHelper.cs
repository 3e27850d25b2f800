/*
 * Converts between A1-style cell references and zero-based Points, turns "start:end" ranges into
 * Rectangles, and lists consecutive column names. Column letters are read as base 26 with no zero
 * digit: A=1 through Z=26, then AA=27. Every coordinate is checked against the row and column
 * limits of one of two sheet sizes, and the excel2007 flag picks which. GetExcelColumnNames relies
 * on the private LetterCounter. It sizes a letter buffer once for the requested count and then
 * steps through names like an odometer.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Devart.SytaTor.Excel
{
	public static class ExcelHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Point ExcelCoordinateToPoint(string coordinate, bool excel2007)
		{
			if(string.IsNullOrEmpty(coordinate))
			{
				return Point.Empty;
			}
			// The letter arithmetic below needs upper case, because it subtracts 64 (one less than
			// 'A'). The pattern is not anchored, so the first run of letters then digits anywhere
			// in the text is used.
			Match match = regex.Match(coordinate.ToUpperInvariant());
			if(!match.Success)
			{
				throw new ArgumentException("Invalid excel coordinate.");
			}
			string letters = match.Groups["letters"].Value;
			int num = 0;
			// Working from the right, each letter is worth 1 to 26 times a power of 26. For
			// example "AB" = 1*26 + 2 = 28, which becomes column index 27.
			for(int i = letters.Length - 1, j = 1; i >= 0; i--, j *= 26)
			{
				num += (int)((Convert.ToInt32(letters[i]) - 64) * j);
			}
			// Both parts become zero-based: "B3" gives (1, 2) and "A0" gives Y = -1, which
			// validation then rejects.
			Point result = new Point(num - 1, Convert.ToInt32(match.Groups["digits"].Value, CultureInfo.InvariantCulture) - 1);
			ValidateExcelCoordinate(result, excel2007);
			return result;
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Text.StringBuilder.Append(System.String)")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string PointToExcelCoordinate(Point point, bool excel2007)
		{
			ValidateExcelCoordinate(point, excel2007);
			Stack<int> stack = new Stack<int>();
			int num = point.X + 1;
			// Each step takes one letter from the right. A remainder of 0 stands for Z, so 26 is
			// pushed and one is borrowed from the quotient. For example X=51 gives num 52, and
			// DivRem gives 2 remainder 0, so 26 is pushed and num becomes 1, which yields "AZ".
			while(num > 26)
			{
				int result;
				num = Math.DivRem(num, 26, out result);
				if(result == 0)
				{
					stack.Push(26);
					num--;
				}
				else
				{
					stack.Push(result);
				}
			}
			stack.Push(num);
			StringBuilder stringBuilder = new StringBuilder();
			while(stack.Count > 0)
			{
				// Values 1 to 26 plus 64 give 'A' to 'Z'. The stack hands back the leftmost letter
				// first.
				stringBuilder.Append(Convert.ToChar(stack.Pop() + 64));
			}
			stringBuilder.Append(point.Y + 1);
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Rectangle ParseExcelRange(string range, bool excel2007)
		{
			// Text without exactly one colon gives Rectangle.Empty, and each half must pass
			// ExcelCoordinateToPoint.
			string[] array = range.Split(new char[]
			{
				':'
			});
			if(array.Length != 2)
			{
				return Rectangle.Empty;
			}
			Point point = ExcelCoordinateToPoint(array[0], excel2007);
			Point point2 = ExcelCoordinateToPoint(array[1], excel2007);
			// The size is the span from the start to the end point, inclusive: "B2:C3" gives 2.
			return new Rectangle(point, new Size(point2.X - point.X + 1, point2.Y - point.Y + 1));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string[] GetExcelColumnNames(int count)
		{
			// A count of 0 returns an empty array and builds no names.
			if(count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			ExcelHelper.LetterCounter letterCounter = new ExcelHelper.LetterCounter(count);
			StringBuilder stringBuilder = new StringBuilder();
			string[] array = new string[count];
			for(int i = 0; i < count; i++)
			{
				stringBuilder.Length = 0;
				for(int j = 0; j < letterCounter.Length; j++)
				{
					stringBuilder.Append(letterCounter[j]);
				}
				array[i] = stringBuilder.ToString();
				// The counter's buffer holds exactly enough letters for count names. One more
				// Increase after the last name could overflow it, for example past "Z" when count
				// is 26.
				if(i != count - 1)
				{
					letterCounter.Increase();
				}
			}
			return array;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ValidateExcelCoordinate(Point point, bool excel2007)
		{
			// Upper limits are exclusive because indices are zero-based.
			if(point.X < 0 || point.Y < 0)
			{
				throw new ArgumentException("Invalid excel coordinate.");
			}
			if(excel2007)
			{
				if(point.Y >= ExcelHelper.Excel2007AndLaterMaxRows || point.X >= ExcelHelper.Excel2007AndLaterMaxColumns)
				{
					throw new ArgumentException("Invalid excel coordinate.");
				}
			}
			else
			{
				if(point.Y >= ExcelHelper.Excel2003AndEarlyMaxRows || point.X >= ExcelHelper.Excel2003AndEarlyMaxColumns)
				{
					throw new ArgumentException("Invalid excel coordinate.");
				}
			}
		}

		public const int Excel2003AndEarlyMaxRows = 65536;

		public const int Excel2003AndEarlyMaxColumns = 256;

		public const int Excel2007AndLaterMaxRows = 1048576;

		public const int Excel2007AndLaterMaxColumns = 16384;

		/// <summary>
		/// Only the named groups are captured, because of ExplicitCapture.
		/// </summary>
		private static Regex regex = new Regex("(?'letters'[A-Z]+)(?'digits'[0-9]+)", RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private struct LetterCounter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public LetterCounter(int maxValue)
			{
				if(maxValue < 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				int num = 0;
				// i is the first name position that needs the current number of letters (1, 27,
				// 703), and j is how many names have that length (26, 676). For example maxValue
				// 27 needs 2 letters and 26 needs 1.
				for(int i = 1, j = 26; j <= maxValue || (i <= maxValue && maxValue <= j); i += j, j *= 26)
				{
					num++;
				}
				this.buffer = new char[num];
				this.min = 'A';
				// Names start at one letter and grow into the spare buffer slots as carries
				// happen. A zero-size buffer means no names at all.
				this.length = ((num != 0) ? 1 : 0);
				// max is the character after 'Z' and serves as the wrap-around marker.
				this.max = (char)((int)this.min + 26);
				for(int j = 0; j < this.buffer.Length; j++)
				{
					this.buffer[j] = this.min;
				}
			}

			public int Length
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.length;
				}
			}

			[IndexerName("Item")]
			public char this[int index]
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					if(index < 0 || index >= this.buffer.Length)
					{
						throw new IndexOutOfRangeException();
					}
					return this.buffer[index];
				}
			}

			[SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals", Justification = "As simple as it can be.")]
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ToString()
			{
				if(this.Length == 0)
				{
					return string.Empty;
				}
				StringBuilder stringBuilder = new StringBuilder();
				for(int i = 0; i < this.length; i++)
				{
					stringBuilder.Append(this.buffer[i]);
				}
				return stringBuilder.ToString();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Increase()
			{
				// The last letter is stepped first. When it reaches max it wraps to 'A' and the
				// carry moves left.
				int num = this.length - 1;
				this.buffer[num]++;
				if(this.buffer[num] != this.max)
				{
					return;
				}
				this.buffer[num] = this.min;
				int i;
				for(i = num - 1; i >= 0; i--)
				{
					this.buffer[i]++;
					if(this.buffer[i] != this.max)
					{
						break;
					}
					this.buffer[i] = this.min;
				}
				// If i is above -1, the carry stopped inside the name. Otherwise every letter
				// wrapped (for example "ZZ" became "AA"), and appending one 'A' gives "AAA". If no
				// slot is left, the counter throws.
				if(i > -1)
				{
					return;
				}
				if(this.length < this.buffer.Length)
				{
					this.buffer[this.length] = this.min;
					this.length++;
					return;
				}
				throw new IndexOutOfRangeException();
			}

			private char min;

			private char max;

			private int length;

			private char[] buffer;
		}
	}
}
