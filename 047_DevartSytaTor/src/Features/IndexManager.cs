/*
 * Feature-name constants for the index manager and its command line.
 */
namespace Devart.SytaTor.Features
{
	public static class IndexManager
	{
		public const string Module = "IndexManager";

		public const string CommandLine = "IndexManagerCommandLine";
	}
}
