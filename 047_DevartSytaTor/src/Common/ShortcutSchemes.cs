/*
 * Names the keyboard shortcut schemes as string constants; each value equals its field name, and
 * the last five get theirs through nameof.
 */
namespace Devart.SytaTor.Common
{
	/// <summary>
	/// Represents constants for the keyboard shortcuts schemes.
	/// </summary>
	public static class ShortcutSchemes
	{
		public const string Eclipse = "Eclipse";
		public const string BDS = "BDS";
		public const string MSSMS = nameof(MSSMS);
		public const string OracleSqlDeveloper = nameof(OracleSqlDeveloper);
		public const string SqlNavigator = nameof(SqlNavigator);
		public const string Toad = nameof(Toad);
		public const string VC6 = nameof(VC6);
	}
}
