/*
 * Holds the single feature-name constant for the source control module.
 */
namespace Devart.SytaTor.Features
{
	public static class SourceControl
	{
		public const string Module = "SourceControl";
	}
}
