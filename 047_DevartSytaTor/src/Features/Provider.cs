/*
 * Feature-name constants for the provider module, query execution options, secure connections and
 * Azure authentication provider support.
 */
namespace Devart.SytaTor.Features
{
	public static class Provider
	{
        public const string Module = "Provider";

        public const string QueryExecutionOptions = "QueryExecutionOptions";

		public const string SecureConnectionSupport = "SecureConnectionSupport";

		public const string AzureAuthenticationProviderSupport = "AzureAuthenticationProviderSupport";
	}
}
