/*
 * Declares an empty UserSettingsProvider subclass for the MySQL profiler; all its behavior is
 * inherited, and only the attribute metadata sets it apart.
 */
using Devart.SytaTor;
using Devart.SytaTor.MySql;
using Devart.Shell.Common;

namespace Devart.SytaTor.QueryProfiler.MySql.Options
{
    /// <summary>
    /// Name and Description hold key-style strings, given together with the CommonServicesSR
    /// resource type.
    /// </summary>
    [MySqlProfilerUserSettingsCategoryAttribute]
    [Devart.Shell.OptionsUserSettingsCategoryAttribute]
    [Devart.Shell.UserSettingsProviderAttribute(Feature = "QueryProfilerModule")]
    [Devart.Shell.UserSettingsOptionAttribute("MySqlProfiler", Category = "MySqlProfiler", Name = "UserSettings_ProfilerGeneral", Description = "UserSettings_ProfilerGeneralDescription", Resource = typeof(CommonServicesSR))]
    internal class MySqlProfilerUserSettingsProvider : UserSettingsProvider
    {
    }
}
