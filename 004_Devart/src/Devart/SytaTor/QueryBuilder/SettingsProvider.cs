/*
 * Defines the QueryBuilder user settings page in the Options category at order 70 through
 * attributes only, with caption and description keys paired with QueryBuilderSR; it adds nothing
 * to UserSettingsProvider.
 */
using Devart.Shell.Common;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder
{
	[UserSettingsOption("QueryBuilder", Category = "Options", Name = "UserSettings_QueryBuilderCaption", Description = "UserSettings_QueryBuilderDescription", Order = 70, Resource = typeof(QueryBuilderSR))]
    [OptionsUserSettingsCategory]
    [UserSettingsProvider(Feature = "QueryBuilder")]
	internal class SettingsProvider : UserSettingsProvider
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingsProvider()
        {
		}
	}
}
