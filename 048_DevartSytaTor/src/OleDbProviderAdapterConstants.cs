/*
 * Holds OLE DB connection settings: Jet and ACE provider names, the Jet password property key, and
 * a read-mode connection-string template.
 */
namespace Devart.SytaTor
{
	public static class OleDbProviderAdapterConstants
	{
		public const string PasswordKey = "Jet OLEDB:Database Password";

		public const string JetProviderName = "Microsoft.Jet.OLEDB.4.0";

		public const string AceProviderName = "Microsoft.ACE.OLEDB.12.0";

		/// <summary>
		/// {0} is a composite-format slot for a provider name such as JetProviderName or
		/// AceProviderName.
		/// </summary>
		public const string BaseConnectionString = "Provider={0};Persist Security Info=True;Mode=Read";
	}
}
