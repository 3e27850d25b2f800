/*
 * Holds the single feature-name constant for the pivot grid module.
 */
namespace Devart.SytaTor.Features
{
	public static class PivotGrid
	{
		public const string Module = "PivotGrid";
	}
}
