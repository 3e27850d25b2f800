/*
 * Registers an empty user settings provider for the QueryBuilder feature, shown under the Options
 * category with its caption and description keys resolved against QueryBuilderSR.
 */
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.UI;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder.Integration
{
	/// <summary>
	/// Order = 70 sets this entry's position relative to other options.
	/// </summary>
	[OptionsUserSettingsCategory]
	[UserSettingsOption("QueryBuilder", Category = "Options", Description = "UserSettings_QueryBuilderDescription", Order = 70, Resource = typeof(QueryBuilderSR), Name = "UserSettings_QueryBuilderCaption")]
	[UserSettingsProvider(Feature = "QueryBuilder")]
	internal class QueryBuilderUserSettingsProvider : UserSettingsProvider
	{
	}
}
