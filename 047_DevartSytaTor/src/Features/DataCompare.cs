/*
 * Feature-name constants for data comparison. Every value except AlwaysShowStartPageAtStartup
 * carries a DataComparer prefix, so fields named alike in SchemaCompare hold different values.
 */
namespace Devart.SytaTor.Features
{
	public static class DataCompare
	{
		public const string Comparer = "DataComparer";

		public const string UI = "DataComparerUI";

		public const string CommandLine = "DataComparerCommandLine";

		public const string CustomQuery = "DataComparerCustomQuery";

		public const string HideUnmodifiedColumns = "DataComparerHideUnmodifiedColumns";

		public const string WhereFilter = "DataComparerWhereFilter";

		public const string ToolBehavior = "DataComparerToolBehavior";

		public const string AlwaysShowStartPageAtStartup = "AlwaysShowStartPageAtStartup";

		public const string AllDatatypesSupport = "DataComparerAllDatatypesSupport";
	}
}
