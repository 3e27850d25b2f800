using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Every member ignores its arguments and returns a fixed result: empty string, null, false, or
	/// zero, so null or malformed input never throws here.
	/// </summary>
	internal class ValueConversions
	{
		public static string FormatText(string A_0)
		{
			return string.Empty;
		}

		public static object ParseObject(string A_0)
		{
			return null;
		}

		public static bool IsTruthy(object A_0)
		{
			return false;
		}

		public static bool IsEmpty(object A_0)
		{
			return false;
		}

		public static double ToDouble(object A_0)
		{
			return 0.0;
		}

		public static float ToFloat(string A_0)
		{
			return 0f;
		}

		/// <summary>
		/// The position argument is not read; the result is zero for any text and index.
		/// </summary>
		public static int ToIntAt(string A_0, int A_1)
		{
			return 0;
		}

		public static string ToText(object A_0)
		{
			return string.Empty;
		}

		public static string Normalize(string A_0)
		{
			return string.Empty;
		}
	}
}
