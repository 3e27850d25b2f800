/*
 * Feature-name constants for the query builder. ToolBehavior's value is QueryBuilderApplication,
 * and the rest carry the QueryBuilder prefix.
 */
namespace Devart.SytaTor.Features
{
	public static class QueryBuilder
	{
		public const string ToolBehavior = "QueryBuilderApplication";

		public const string Module = "QueryBuilder";

		public const string ObjectNumbersLimit = "QueryBuilderObjectNumbersLimit";

		public const string DmlStatements = "QueryBuilderDmlStatements";

		public const string SubQueries = "QueryBuilderSubQueries";

	}
}
