/*
 * Registers the SqlServerQueryExecution user-settings option under Options for the
 * QueryExecutionOptions feature, relying wholly on attributes and the base class.
 */
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer
{
	[OptionsUserSettingsCategory]
	[UserSettingsOptionAttribute("SqlServerQueryExecution", Category = "Options", Order = 20, Description = "UserSettings_ExecutionOptionsDescription",
		Name = "UserSettings_ExecutionOptions", Resource = typeof(CommonServicesSR))]
	[UserSettingsProvider(Feature = "QueryExecutionOptions")]
	class SqlQueryExecutionSettingsProvider : UserSettingsProvider
	{ }
}
