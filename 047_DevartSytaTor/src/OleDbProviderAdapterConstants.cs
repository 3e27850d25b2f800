/*
 * OLE DB constants: two provider names, a password key, and a connection-string format whose {0}
 * takes the provider and {1} the mode.
 */
namespace Devart.SytaTor
{
	public static class OleDbProviderAdapterConstants
	{
		public const string PasswordKey = "Jet OLEDB:Database Password";
		public const string JetProviderName = "Microsoft.Jet.OLEDB.4.0";
		public const string AceProviderName = "Microsoft.ACE.OLEDB.12.0";
		public const string BaseConnectionString = "Provider={0};Persist Security Info=True;Mode={1}";
	}
}
