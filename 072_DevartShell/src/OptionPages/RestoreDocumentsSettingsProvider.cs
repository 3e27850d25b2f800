using System.Windows.Forms;
using Devart.Shell.Common;

namespace Devart.Shell.OptionPages
{
	/// <summary>
	/// Represents provider of user setting that determines which documents to Code Studio open after starting 
	/// </summary>
	[EnvironmentUserSettingsCategory]
	[OptionsUserSettingsCategory]
	[DocumentsUserSettingsCategory]
	[UserSettingsOption("RestoreDocuments", Category = "Documents", Name = "OptionsForm_RestoreDocuments", Order = 30, Description = "UserSettings_RestoreDocumentsDescription", Resource = typeof(ShellSR))]
	[UserSettingsProvider(Feature = "RestoreDocuments")]
	internal class RestoreDocumentsSettingsProvider : UserSettingsProvider
	{
	}
}
