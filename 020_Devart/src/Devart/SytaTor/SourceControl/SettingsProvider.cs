using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SourceControl
{
	/// <summary>
	/// Settings provider for source control options.
	/// </summary>
	[UserSettingsProvider(Feature = "SourceControl")]
	[UserSettingsOption("SourceControl", Category = "Options", Name = "UserSettings_SourceControlCaption",
		Description = "UserSettings_SourceControlDescription", Order = 120, Resource = typeof(SourceControlSR))]
	[OptionsUserSettingsCategory()]
	internal class SettingsProvider : UserSettingsProvider { }
}
