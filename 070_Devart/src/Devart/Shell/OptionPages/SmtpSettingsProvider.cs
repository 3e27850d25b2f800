/*
 * Registers the SMTP options as an Environment user-settings entry, gated by the SmtpOptions
 * feature; behaviour comes from the base class and these attributes.
 */
using Devart.Shell.Common;
using Devart.Shell.Res;

namespace Devart.Shell.OptionPages
{
	[UserSettingsProvider(Feature = "SmtpOptions")]
	[EnvironmentUserSettingsCategory]
	[OptionsUserSettingsCategory]
	[UserSettingsOption("Smtp", Category = "Environment", Name = "OptionsForm_Smtp", Description = "UserSettings_SmtpDescription",
		Resource = typeof(ShellSR), Order = 40)]
	internal class SmtpSettingsProvider : UserSettingsProvider
	{
	}
}
