/*
 * Declares, through attributes alone, the "Shell" user settings option in the Environment
 * category, with caption and description resources from ShellSR.
 */
using System;
using Devart.Shell.Common;
using Devart.Shell.Common.Settings;
using Devart.Shell.Options;
using Devart.Shell.UI.Common;

namespace Devart.Shell.Studio
{
	[OptionsUserSettingsCategory]
	[EnvironmentUserSettingsCategory]
	[UserSettingsOption(
		"Shell",
		Category = "Environment",
		Name = "UserSettings_AppShellCaption",
		Description = "UserSettings_AppShellDescription",
		Resource = typeof(ShellSR)
		)]
	[UserSettingsProvider]
	internal class ShellOptionGroupProvider : UserSettingsProvider
	{
	}
}
