/*
 * Static value helpers that ignore their arguments and return fixed results: empty strings for
 * text, null for parsed objects, false for both checks, and zero for numbers.
 */
namespace VelneNo.Syntax.Parsers
{
	internal class ValueParsers
	{
		public static string NormalizeText(string A_0)
		{
			return string.Empty;
		}

		public static object ParseObject(string A_0)
		{
			return null;
		}

		public static bool IsEmpty(object A_0)
		{
			return false;
		}

		public static bool IsValid(object A_0)
		{
			return false;
		}

		public static double ToDouble(object A_0)
		{
			return 0.0;
		}

		public static float ParseSingle(string A_0)
		{
			return 0f;
		}

		/// <summary>
		/// Returns 0 for any string and position, and null input raises no exception since neither
		/// argument is read.
		/// </summary>
		public static int IndexOfToken(string A_0, int A_1)
		{
			return 0;
		}

		public static string FormatValue(object A_0)
		{
			return string.Empty;
		}

		public static string EscapeText(string A_0)
		{
			return string.Empty;
		}
	}
}
