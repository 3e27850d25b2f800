/*
 * Holds the single feature-name constant for the Search module.
 */
namespace Devart.SytaTor.Features
{
	public static class Search
	{
		public const string Module = "Search";
	}
}
