/*
 * Names option groups as string constants whose values equal their identifiers, adding to the
 * groups inherited from ShellOptionGroups so code can refer to a group without repeating a
 * literal.
 */
using Devart.Shell;

namespace Devart.SytaTor
{
	public class CommonOptionGroups : ShellOptionGroups
	{
		public const string CodeAnalysisProfiles = "CodeAnalysisProfiles";
		public const string DataEditor = "DataEditor";
		public const string DataWindow = "DataWindow";
		public const string DbExplorer = "DbExplorer";
		public const string DdlGlobal = "DdlGlobal";
		public const string Document = "Document";
		public const string SchemaCompareDocument = "SchemaCompareDocument";
		public const string DataComparisonCommon = "DataComparisonCommon";
		public const string DataGeneration = "DataGeneration";
		public const string Diagramming = "Diagramming";
		public const string DbEditor = "DbEditor";
		public const string ObjectViewer = "ObjectViewer";
		public const string MasterDetail = "MasterDetail";
		public const string ProfilerPageSettings = "ProfilerPageSettings";
		public const string ScriptsFolderSynchronization = "ScriptsFolderSynchronization";
		public const string Debugger = "Debugger";
		public const string Language = "Language";
		public const string FormattingGeneral = "FormattingGeneral";
		public const string FormatProfiles = "FormatProfiles";
		/// <summary>
		/// This is not CommonModules.QueryBuilder, which holds a Guid string under the same name,
		/// so qualify by class wherever both types are in scope.
		/// </summary>
		public const string QueryBuilder = "QueryBuilder";
		/// <summary>
		/// The three constants from here on are per-server variants of one group, differing only in
		/// their suffix.
		/// </summary>
		public const string ZalbeLiaOracle = "ZalbeLiaOracle";
		public const string ZalbeLiaMySql = "ZalbeLiaMySql";
		public const string ZalbeLiaSqlServer = "ZalbeLiaSqlServer";
		public const string TextCompare = "TextCompare";
	}
}
