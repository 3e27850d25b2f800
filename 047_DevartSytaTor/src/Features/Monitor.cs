/*
 * Holds the single feature-name constant for the Monitor module.
 */
namespace Devart.SytaTor.Features
{
	public static class Monitor
	{
		public const string Module = "Monitor";
	}
}
