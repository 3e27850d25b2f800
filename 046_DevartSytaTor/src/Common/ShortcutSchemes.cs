namespace Devart.SytaTor.Common
{
	/// <summary>
	/// Constants related to the keyboard sheme names
	/// </summary>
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
