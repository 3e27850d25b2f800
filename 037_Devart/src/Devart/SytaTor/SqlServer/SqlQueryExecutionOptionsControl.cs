/*
 * Registers the general query-execution options page and passes the base control the name
 * SqlServerQueryExecution, the same name the settings provider registers.
 */
using Devart.Shell;
using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer
{
	[QueryExecutionOptionPageCategory]
	[OptionPageAttribute(Id = "QueryExecutionGeneral", Order = 0, Resource = typeof(GlossaryRes), Category = "QueryExecution", Name = "General",
		Feature = "QueryExecutionOptions")]
	class SqlQueryExecutionOptionsControl : QueryExecutionOptionsControl
	{
		public SqlQueryExecutionOptionsControl()
			: base("SqlServerQueryExecution")
		{ }
	}
}
