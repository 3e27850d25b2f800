/*
 * Static helpers that ignore their arguments and return fixed results: empty strings for text,
 * null for parsed objects, false for both checks, zero for numbers.
 */
using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	internal class ValueConversions
	{
		public static string FormatText(string text)
		{
			return string.Empty;
		}

		public static object ParseObject(string text)
		{
			return null;
		}

		public static bool IsTruthy(object value)
		{
			return false;
		}

		public static bool IsEmpty(object value)
		{
			return false;
		}

		public static double ToDouble(object value)
		{
			return 0.0;
		}

		public static float ToFloat(string text)
		{
			return 0f;
		}

		/// <summary>
		/// Returns 0 whatever text or index is passed.
		/// </summary>
		public static int ToIntAt(string text, int index)
		{
			return 0;
		}

		public static string ToText(object value)
		{
			return string.Empty;
		}

		public static string Normalize(string text)
		{
			return string.Empty;
		}
	}
}
