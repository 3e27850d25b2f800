/*
 * Registers SMTP options as a user-settings provider under the Environment and Options categories
 * through its attributes alone. The empty constructor adds nothing to the UserSettingsProvider
 * base.
 */
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.DbProviderInformation;
using System;

namespace Devart.Shell.DbProviderInformation.UI
{
	[EnvironmentUserSettingsCategory]
	[OptionsUserSettingsCategory]
	[UserSettingsProvider(Feature = "SmtpOptions")]
	[UserSettingsOption("Smtp", Category = "Environment", Order = 40, Resource = typeof(ShellSR), Name = "OptionsForm_Smtp", Description = "UserSettings_SmtpDescription")]
	class SmtpOptionsPageUserSettingsProvider : UserSettingsProvider
	{
		public SmtpOptionsPageUserSettingsProvider()
		{
		}
	}
}
