/*
 * Feature-name constants for execution history and its options; the last two name separate options
 * pages for SytaTorStudio and ZalbeLia.
 */
namespace Devart.SytaTor.Features
{
	public static class ExecutionHistory
	{
		public const string Module = "ExecutionHistory";

		public const string ExtendedDisplayInterval = "ExtendedDisplayInterval";

		public const string ShowDatabase = "ShowDatabase";

		public const string ExportToCsv = "ExportToCsv";

		public const string SytaTorStudioOptionsPage = "SytaTorStudioOptionsPage";

		public const string ZalbeLiaOptionsPage = "ZalbeLiaOptionsPage";
	}
}
