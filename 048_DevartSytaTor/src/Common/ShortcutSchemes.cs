/*
 * Holds shortcut scheme names as compile-time string constants; each value is spelled exactly like
 * the name of its constant.
 */
namespace Devart.SytaTor.Common
{
	public static class ShortcutSchemes
	{
		public const string Eclipse = "Eclipse";

		public const string BDS = "BDS";

		public const string MSSMS = "MSSMS";

		public const string OracleSqlDeveloper = "OracleSqlDeveloper";

		public const string SqlNavigator = "SqlNavigator";

		public const string Toad = "Toad";

		public const string VC6 = "VC6";
	}
}
