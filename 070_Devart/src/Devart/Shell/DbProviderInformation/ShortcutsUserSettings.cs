/*
 * Connects the keyboard shortcut settings to the user-settings export, import and reset flow. Each
 * method acts only when the category is "Shortcuts" and forwards to the concrete ShortcutService
 * behind ServiceManager.Shortcuts.
 */
using System.Xml;
using Devart.Shell.Resources;

namespace Devart.Shell.DbProviderInformation
{
	[GeneralUserSettingsCategory]
	[UserSettingsOption("Shortcuts", Category = "General", Name = "OptionsForm_Keyboard", Description = "UserSettings_ShortcutsDescription", Order = 1, Resource = typeof(ShellSR))]
	[UserSettingsProvider(Feature ="Shortcuts")]
	class ShortcutsUserSettings : IUserSettings
	{
		#region IUserSettings Members

		public void ExportSettings(string category, XmlTextWriter writer)
		{
			if (category != "Shortcuts")
				return;
			((ShortcutService)ServiceManager.Shortcuts).ExportSettings(writer);
		}

		public void ImportSettings(string category, XmlTextReader reader)
		{
			if (category != "Shortcuts")
				return;
			var service = (ShortcutService)ServiceManager.Shortcuts;
			service.ImportSettings(reader);
			// Imported shortcuts are saved at once, while export and reset make no Save call here.
			service.Save();
		}

		public void ResetSettings(string category)
		{
			if (category != "Shortcuts")
				return;

			((ShortcutService)ServiceManager.Shortcuts).ResetSettings(category);
		}

		#endregion
	}
}
