/*
 * Converts between Excel A1-style cell references and zero-based points, turns "A1:B3" ranges into
 * rectangles, and builds runs of column names. Both conversion directions check the result against
 * sheet limits. The older format allows 256 columns by 65536 rows, and 16384 by 1048576 apply when
 * excel2007 is true. GetExcelColumnNames drives the private AlphaRange struct as a letter
 * odometer, advancing it once per column name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Devart.SytaTor.Excel
{
    public static class ExcelHelper
    {
        public const int Excel2003AndEarlyMaxColumns = 256;
        public const int Excel2003AndEarlyMaxRows = 65536;
        public const int Excel2007AndLaterMaxColumns = 16384;
        public const int Excel2007AndLaterMaxRows = 1048576;

        /// <summary>
        /// All letters must come before all digits, and a digit needs at least one letter before
        /// it; any other character throws ArgumentException. Null or empty input returns
        /// Point.Empty without validation.
        /// </summary>
        public static Point ExcelCoordinateToPoint(string coordinate, bool excel2007)
        {
            if (string.IsNullOrEmpty(coordinate))
                return Point.Empty;
            StringBuilder stringBuilder1 = new StringBuilder(coordinate.Length);
            StringBuilder stringBuilder2 = new StringBuilder(coordinate.Length);
            for (int index = 0; index < coordinate.Length; ++index)
            {
                char c = coordinate[index];
                if (char.IsLetter(c))
                {
                    if (stringBuilder2.Length > 0)
                        throw new ArgumentException("Invalid excel coordinate.");
                    stringBuilder1.Append(c);
                }
                else
                {
                    if (!char.IsDigit(c))
                        throw new ArgumentException("Invalid excel coordinate.");
                    if (stringBuilder1.Length == 0)
                        throw new ArgumentException("Invalid excel coordinate.");
                    stringBuilder2.Append(c);
                }
            }
            string str = stringBuilder1.ToString();
            int x = 0;
            int index1 = str.Length - 1;
            int num = 1;
            // Column letters are read as bijective base 26 from the right: "AB" is 1*26 + 2 = 28,
            // made zero-based below as 27. Each letter is read as uppercase, since 'A' minus
            // 64 is 1.
            while (index1 >= 0)
            {
                x += ((int)char.ToUpperInvariant(str[index1]) - 64) * num;
                --index1;
                num *= 26;
            }
            // Both axes become zero-based: "C5" gives column 3 and row 5, so the point is (2, 4).
            // Validation runs after conversion, so a column or row beyond the chosen format's
            // limit throws.
            Point point = new Point(x - 1, Convert.ToInt32(stringBuilder2.ToString(), (IFormatProvider)CultureInfo.InvariantCulture) - 1);
            ValidateExcelCoordinate(point, excel2007);
            return point;
        }

        /// <summary>
        /// Reverses ExcelCoordinateToPoint, collecting base-26 digits from least significant upward
        /// on a stack and popping them as letters. For (27, 0), 28 splits into quotient 1 and
        /// remainder 2, which gives "A" then "B", and the text is "AB1".
        /// </summary>
        public static string PointToExcelCoordinate(Point point, bool excel2007)
        {
            ValidateExcelCoordinate(point, excel2007);
            Stack<int> intStack = new Stack<int>();
            int columnNumber = point.X + 1;
            while (columnNumber > 26)
            {
                int number;
                columnNumber = Math.DivRem(columnNumber, 26, out number);
                // A zero remainder stands for Z (26) in bijective base 26, so one is borrowed from
                // the quotient. Column number 52 gives quotient 2 and remainder 0, which becomes
                // 26 and 1, so the result is "AZ".
                if (number == 0)
                {
                    intStack.Push(26);
                    --columnNumber;
                }
                else
                    intStack.Push(number);
            }
            intStack.Push(columnNumber);
            StringBuilder stringBuilder = new StringBuilder();
            while (intStack.Count > 0)
                stringBuilder.Append(Convert.ToChar(intStack.Pop() + 64));
            stringBuilder.Append(point.Y + 1);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Any input that does not split into exactly two parts on ':' returns Rectangle.Empty. The
        /// size counts both corners, so "A1:B3" gives origin (0,0) and size 2 by 3.
        /// </summary>
        public static Rectangle ParseExcelRange(string range, bool excel2007)
        {
            string[] strArray = range.Split(':');
            if (strArray.Length != 2)
                return Rectangle.Empty;
            Point pt1 = ExcelCoordinateToPoint(strArray[0], excel2007);
            Point pt2 = ExcelCoordinateToPoint(strArray[1], excel2007);
            return new Rectangle(pt1, new Size(pt2.X - pt1.X + 1, pt2.Y - pt1.Y + 1));
        }

        /// <summary>
        /// Returns the first count names in Excel order: A to Z, then AA, AB and so on. A count of
        /// 0 gives an empty array.
        /// </summary>
        public static string[] GetExcelColumnNames(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException();
            ExcelHelper.AlphaRange alphaRange = new ExcelHelper.AlphaRange(count);
            StringBuilder stringBuilder = new StringBuilder();
            string[] strArray = new string[count];
            for (int index = 0; index < count; ++index)
            {
                stringBuilder.Length = 0;
                // aggregate counts down from Length, so the index Length - aggregate runs from 0
                // upward and copies the active letters left to right.
                for (int aggregate = alphaRange.Length; aggregate > 0; --aggregate)
                    stringBuilder.Append(alphaRange[alphaRange.Length - aggregate]);
                strArray[index] = stringBuilder.ToString();
                // The increment is skipped after the last name because the struct is sized for
                // exactly that width. For count 26 the capacity is one letter, and advancing past
                // "Z" would throw IndexOutOfRangeException.
                if (index != count - 1)
                    alphaRange.IncrementCurrentLastChar();
            }
            return strArray;
        }

        /// <summary>
        /// Rows and columns are zero-based here, so in the older format Y 65535 is the last valid
        /// row and X 255 the last valid column.
        /// </summary>
        private static void ValidateExcelCoordinate(Point point, bool excel2007)
        {
            if (point.X < 0 || point.Y < 0)
                throw new ArgumentException("Invalid excel coordinate.");
            if (excel2007)
            {
                if (point.Y >= 1048576 || point.X >= 16384)
                    throw new ArgumentException("Invalid excel coordinate.");
            }
            else if (point.Y >= 65536 || point.X >= 256)
                throw new ArgumentException("Invalid excel coordinate.");
        }

        /// <summary>
        /// Fixed-capacity odometer over 'A' to 'Z'. chars holds the widest name needed, and length
        /// is how many leading slots are in use.
        /// </summary>
        private struct AlphaRange
        {
            private char first;
            private char end;
            private int length;
            private char[] chars;

            public AlphaRange(int count)
            {
                if (count < 0)
                    throw new ArgumentOutOfRangeException();
                int num = 0;
                int val1 = 1;
                int num1 = num;
                int num2 = 26;
                // val1 is the 1-based position where names of the next width begin (1, 27, 703)
                // and num2 is 26 to a power. For count 27, the loop makes two passes, giving two
                // slots, because name 27 is "AA". For count 26 it stops after one pass.
                while (num2 <= count || val1 <= count && count <= num2)
                {
                    val1 += num2;
                    num2 *= 26;
                    ++num1;
                }
                this.chars = new char[num1];
                this.first = 'A';
                // Only one letter is active at first, even when more slots were reserved. A
                // capacity of 0 leaves length at 0.
                this.length = num1 == 0 ? 0 : 1;
                // end is the character one past 'Z'; a letter that reaches it wraps back to 'A'.
                this.end = (char)((uint)this.first + 26U);
                for (int index = 0; index < this.chars.Length; ++index)
                    this.chars[index] = this.first;
            }

            public int Length
            {
                get
                {
                    return this.length;
                }
            }

            /// <summary>
            /// The bound is the capacity, not length, so slots beyond the active width can be read
            /// and hold 'A'.
            /// </summary>
            public char this[int index]
            {
                get
                {
                    if (index < 0 || index >= this.chars.Length)
                        throw new IndexOutOfRangeException();
                    return this.chars[index];
                }
            }

            public override string ToString()
            {
                if (this.Length == 0)
                    return string.Empty;
                StringBuilder stringBuilder = new StringBuilder();
                for (int index = 0; index < this.length; ++index)
                    stringBuilder.Append(this.chars[index]);
                return stringBuilder.ToString();
            }

            /// <summary>
            /// Adds one to the rightmost active letter and carries leftward. "AZ" becomes "BA".
            /// When every letter wraps, as for "Z" or "ZZ", all reset to 'A' and one more 'A' slot
            /// is activated, giving "AA" or "AAA".
            /// </summary>
            public void IncrementCurrentLastChar()
            {
                int index1 = this.length - 1;
                this.chars[index1]++;
                if ((int)this.chars[index1] != (int)this.end)
                    return;
                this.chars[index1] = this.first;
                int index2;
                for (index2 = index1 - 1; index2 >= 0; --index2)
                {
                    this.chars[index2]++;
                    if ((int)this.chars[index2] != (int)this.end)
                        break;
                    this.chars[index2] = this.first;
                }
                // index2 above -1 means some letter took the carry without wrapping, so the width
                // stays the same.
                if (index2 > -1)
                    return;
                // A full wrap with no spare slot throws, which is why the caller never advances
                // past its final name.
                if (this.length < this.chars.Length)
                {
                    this.chars[this.length] = this.first;
                    ++this.length;
                }
                else
                    throw new IndexOutOfRangeException();
            }
        }
    }
}
