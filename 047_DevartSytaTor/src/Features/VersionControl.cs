/*
 * Holds the single feature-name constant for the version control module.
 */
namespace Devart.SytaTor.Features
{
	public static class VersionControl
	{
		public const string Module = "VersionControl";
	}
}
