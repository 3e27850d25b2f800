/*
 * Feature-name constants for comparison tools. Several values carry a Comparer prefix, and
 * MultiSchemaMapping's value is ShowMultiSchemaMapping, so field name and value can differ.
 */
namespace Devart.SytaTor.Features
{
	public static class Compare
	{
		public const string Options = "ComparerOptions";

		public const string Backup = "ComparerBackup";

		public const string Report = "ComparerReport";

		public const string TextCompareControlOptions = "TextCompareControlOptions";

		public const string ScriptsFolder = "ComparerScriptsFolder";

		public const string ScriptsFolderStructureOptions = "ScriptsFolderStructureOptions";

		public const string MultiSchemaMapping = "ShowMultiSchemaMapping";

		public const string DirectConnection = "DirectConnection";
	}
}
