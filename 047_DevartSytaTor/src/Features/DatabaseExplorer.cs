/*
 * Feature-name constants for the database explorer and its summary window; ShowTableSize's value
 * is TableSize.
 */
namespace Devart.SytaTor.Features
{
	public static class DatabaseExplorer
	{
		public const string Explorer = "DatabaseExplorer";

		public const string ExplorerOptions = "ExplorerOptions";

		public const string Summary = "SummaryWindow";

		public const string ShowTableSize = "TableSize";
	}
}
