/*
 * Registers the RestoreDocuments setting as a user-settings entry in the Documents category, gated
 * by the RestoreDocuments feature; all behaviour comes from the UserSettingsProvider base class
 * and these attributes.
 */
using Devart.Shell.Common;
using Devart.Shell.Res;

namespace Devart.Shell.OptionPages
{
	[DocumentsUserSettingsCategory]
	[UserSettingsProvider(Feature = "RestoreDocuments")]
	[UserSettingsOption("RestoreDocuments", Category = "Documents", Name = "OptionsForm_RestoreDocuments", Description = "UserSettings_RestoreDocumentsDescription",
		Resource = typeof(ShellSR), Order = 30)]
	[OptionsUserSettingsCategory]
	[EnvironmentUserSettingsCategory]
	internal class RestoreDocumentsSettingsProvider : UserSettingsProvider
	{
	}
}
