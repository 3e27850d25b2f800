/*
 * Holds OLE DB connection-string parts: a database-password keyword, two provider names, and a
 * base string whose {0} takes the provider and {1} the mode.
 */
namespace Devart.SytaTor
{
	/// <summary>
	/// Constants related to the OleDbProviderAdapter
	/// </summary>
	public static class OleDbProviderAdapterConstants
	{
		public const string PasswordKey = "Jet OLEDB:Database Password";
		public const string JetProviderName = "Microsoft.Jet.OLEDB.4.0";
		public const string AceProviderName = "Microsoft.ACE.OLEDB.12.0";
		public const string BaseConnectionString = "Provider={0};Persist Security Info=True;Mode={1}";
	}
}
