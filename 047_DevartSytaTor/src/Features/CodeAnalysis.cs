/*
 * Holds the feature-name string for the code analysis module.
 */
namespace Devart.SytaTor.Features
{
	public static class CodeAnalysis
	{
		public const string Module = "CodeAnalysis";
	}
}
