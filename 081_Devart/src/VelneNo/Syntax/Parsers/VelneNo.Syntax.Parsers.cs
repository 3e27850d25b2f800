/*
 * Two syntax rules build a fresh parse node around themselves in CreateState. A static helper
 * class ignores its arguments and returns a fixed empty string, null, false or zero.
 * Missing-documentation warning 1591 is suppressed until the closing restore.
 */
#pragma warning disable 1591

namespace VelneNo.Syntax.Parsers
{
	internal class PrimarySyntaxRule : SyntaxRuleBase
	{
		/// <summary>
		/// Each call constructs a new node, passing this rule instance to it.
		/// </summary>
		public override ParseNode CreateState()
		{
			return new i(this);
		}
	}
	internal class FallbackValues
	{
		public static string ReturnEmptyText(string value)
		{
			return string.Empty;
		}

		public static object ReturnNullObject(string value)
		{
			return null;
		}

		public static bool ReturnFalse(object value)
		{
			return default(bool);
		}

		public static bool ReturnFalseFlag(object value)
		{
			return default(bool);
		}

		public static double ReturnZeroDouble(object value)
		{
			return default(double);
		}

		public static float ReturnZeroFloat(string value)
		{
			return default(float);
		}

		/// <summary>
		/// Returns 0 whatever both arguments hold, e.g. ReturnZeroInt("7", 5) gives 0.
		/// </summary>
		public static int ReturnZeroInt(string value, int defaultValue)
		{
			return default(int);
		}

		public static string ReturnEmptyTextFromObject(object value)
		{
			return string.Empty;
		}

		public static string ReturnEmptyTextFromString(string value)
		{
			return string.Empty;
		}
	}
}
namespace VelneNo.Syntax.Parsers
{
	internal class SecondarySyntaxRule : SyntaxRuleBaseAlt
	{
		/// <summary>
		/// Mirrors PrimarySyntaxRule but derives from SyntaxRuleBaseAlt.
		/// </summary>
		public override ParseNode CreateState()
		{
			return new i(this);
		}
	}
}
#pragma warning restore 1591
