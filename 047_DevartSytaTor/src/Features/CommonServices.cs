/*
 * Feature-name constants for the common services modules, connection categories and the import of
 * legacy categories.
 */
namespace Devart.SytaTor.Features
{
	public static class CommonServices
	{
		public const string BasicModule = "CommonServicesBasicModule";

		public const string Module = "CommonServicesModule";

		public const string ConnectionCategoryModule = "ConnectionCategoryModule";

		public const string ImportLegacyCategories = "ImportLegacyCategories";
	}
}
