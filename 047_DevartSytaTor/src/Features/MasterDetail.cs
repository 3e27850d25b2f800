/*
 * Feature-name constants for the master-detail module and SingleDatabase.
 */
namespace Devart.SytaTor.Features
{
	public static class MasterDetail
	{
		public const string Module = "MasterDetail";

		public const string SingleDatabase = "SingleDatabase";
	}
}
