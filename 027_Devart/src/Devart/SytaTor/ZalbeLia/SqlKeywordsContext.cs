/*
 * Two keyword context names as string constants, each value equal to its member name.
 */
namespace Devart.SytaTor.ZalbeLia
{
	internal static class SqlKeywordsContext
	{
		public const string QueryOptions = "QueryOptions";
		public const string SortOrder = "SortOrder";
	}
}
