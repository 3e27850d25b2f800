/*
 * Holds the single feature-name constant for the Projects module.
 */
namespace Devart.SytaTor.Features
{
	public static class Projects
	{
		public const string Module = "Projects";

	}
}
