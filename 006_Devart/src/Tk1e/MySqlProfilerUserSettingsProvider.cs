/*
 * Declares by attributes only a user-settings provider for the MySqlProfiler category under the
 * QueryProfilerModule feature; the empty body leaves all behaviour to UserSettingsProvider.
 */
using Devart.SytaTor;
using Devart.SytaTor.MySql;
using Devart.Shell;
using Devart.Shell.Common;

namespace Tk1e
{
  [OptionsUserSettingsCategory]
  [UserSettingsOption("MySqlProfiler",
    Category = "MySqlProfiler",
    Name = "UserSettings_ProfilerGeneral",
    Description = "UserSettings_ProfilerGeneralDescription",
    Resource = typeof(CommonServicesSR))]
  [UserSettingsProvider(Feature = "QueryProfilerModule"), MySqlProfilerUserSettingsCategory]
  class MySqlProfilerUserSettingsProvider : UserSettingsProvider
  {
  }
}
