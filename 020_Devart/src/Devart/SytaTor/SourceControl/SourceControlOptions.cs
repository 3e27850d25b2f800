/*
 * Key names for source control options; each value spells its constant's own name exactly, so a
 * key can be read straight from the code.
 */
namespace Devart.SytaTor.SourceControl
{
	internal static class SourceControlOptions
	{
		public const string LocalFolder = "LocalFolder";

		public const string DatabaseFolderPath = "DatabaseFolderPath";

		public const string SourceFolderPath = "SourceFolderPath";

		public const string LinkFolderPath = "LinkFolderPath";

		public const string SourceFolderRoot = "SourceFolderRoot";

		public const string LinkFolderRoot = "LinkFolderRoot";

		public const string IncludeDependencies = "IncludeDependencies";
	}
}
