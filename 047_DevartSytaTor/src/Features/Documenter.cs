/*
 * Feature-name constants for the documenter module and its command line.
 */
namespace Devart.SytaTor.Features
{
	public static class Documenter
	{
		public const string Module = "Documenter";

		public const string CommandLine = "DocumenterCmd";
	}
}
