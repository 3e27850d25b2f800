/*
 * Registers a user settings page for the query profiler feature under the MySqlProfiler option
 * group, the same group ID that the profiler control reads its difference delta from and watches
 * for changes.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.MySql;
using Devart.Shell;
using Devart.Shell.Common;

namespace App.MySqlProfiler.Settings
{
	[OptionsUserSettingsCategory]
	[MySqlProfilerUserSettingsCategory]
	[UserSettingsProvider(Feature = "QueryProfilerModule")]
	[UserSettingsOption("MySqlProfiler", Category = "MySqlProfiler",
		Name = nameof(MySqlSR.UserSettings_ProfilerGeneral),
		Description = nameof( MySqlSR.UserSettings_ProfilerGeneralDescription),
		Resource = typeof(CommonServicesSR))]
	internal class MySqlProfilerSettingsProvider : Devart.Shell.Common.UserSettingsProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MySqlProfilerSettingsProvider()
		{
		}
	}
}
