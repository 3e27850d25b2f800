/*
 * Holds the single feature-name constant for the find-invalid-objects module.
 */
namespace Devart.SytaTor.Features
{
	public static class FindInvalidObjects
	{
		public const string Module = "FindInvalidObjects";
	}
}
