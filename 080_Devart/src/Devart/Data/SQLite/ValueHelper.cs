/*
 * Convert SQL values to decimal, double, int and long, reading text with '.' as the decimal point
 * whatever the current culture. Also compute mean, variance and standard deviation for the
 * aggregates.
 */
using System;
using System.Globalization;

namespace Devart.Data.SQLite
{
	internal static class ValueHelper
	{
		private const string InvariantDecimalSeparator = ".";

		public static decimal ToDecimal(object value)
		{
			string text = value as string;
			if (text != null)
			{
				// Under a culture that uses a comma, "1.5" becomes "1,5" before parsing with the
				// current culture, so it still reads as 1.5.
				text = NormalizeDecimalSeparator(text);
				return decimal.Parse(text);
			}
			return Convert.ToDecimal(value);
		}

		public static double ToDouble(object value)
		{
			string text = value as string;
			if (text != null)
			{
				text = NormalizeDecimalSeparator(text);
				return double.Parse(text);
			}
			return Convert.ToDouble(value);
		}

		public static int ToInt32(object value)
		{
			return ToInt32Mode(value, false);
		}

		public static int ToInt32Mode(object value, bool truncate)
		{
			decimal number;
			string text = value as string;
			if (text != null)
			{
				text = NormalizeDecimalSeparator(text);
				number = decimal.Parse(text);
			}
			else
				number = Convert.ToDecimal(value);
			if (truncate)
				number = decimal.Truncate(number);
			// Convert.ToInt32 on a decimal rounds half to even, so without truncation 2.5 gives 2
			// and 3.5 gives 4; with truncation, 2.9 gives 2 and -2.9 gives -2. A result outside
			// the int range throws OverflowException.
			return Convert.ToInt32(number);
		}

		public static long ToInt64(object value)
		{
			return ToInt64Mode(value, false);
		}

		public static long ToInt64Mode(object value, bool truncate)
		{
			decimal number;
			string text = value as string;
			if (text != null)
			{
				text = NormalizeDecimalSeparator(text);
				number = decimal.Parse(text);
			}
			else
				number = Convert.ToDecimal(value);
			if (truncate)
				number = decimal.Truncate(number);
			return Convert.ToInt64(number);
		}

		public static double Variance(double[] values, bool population)
		{
			int count = values.Length;
			// Population divides by n and sample by n - 1; a single sample value makes the divisor
			// 0, so 0 / 0 yields NaN.
			int divisor = population ? count : count - 1;
			if (values.Length == 0)
				return 0d;
			double mean = Mean(values);
			double sum = 0d;
			for (int i = 0; i < count; i++)
				sum += Math.Pow(values[i] - mean, 2d);
			return sum / divisor;
		}

		public static double StandardDeviation(double[] values, bool population)
		{
			double variance = Variance(values, population);
			return Math.Sqrt(variance);
		}

		public static bool IsNull(object value)
		{
			return value == null || Convert.IsDBNull(value);
		}

		private static string NormalizeDecimalSeparator(string text)
		{
			string separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			return text.Replace(InvariantDecimalSeparator, separator);
		}

		private static double Mean(double[] values)
		{
			if (values.Length == 0)
				return 0d;
			int count = values.Length;
			double sum = 0d;
			for (int i = 0; i < count; i++)
				sum += values[i];
			return sum / count;
		}
	}
}
