using System.Windows.Forms;
using Devart.Shell.Common;

namespace Devart.Shell.OptionPages
{
	/// <summary>
	/// Represents provider of user settings for the SMTP options
	/// </summary>
	[EnvironmentUserSettingsCategory]
	[OptionsUserSettingsCategory]
	[UserSettingsOption("Smtp", Category = "Environment", Name = "OptionsForm_Smtp", Order = 40, Description = "UserSettings_SmtpDescription", Resource = typeof(ShellSR))]
	[UserSettingsProvider(Feature = "SmtpOptions")]
	internal class SmtpSettingsProvider : UserSettingsProvider
	{
	}
}
