/*
 * Exports, imports and resets keyboard shortcuts for the Shortcuts user-settings category by
 * handing the work to the shortcut manager, which must be a ShortcutManager for the casts to
 * succeed.
 */
using System.Xml;
using Devart.Shell.Res;

namespace Devart.Shell.OptionPages
{
	[UserSettingsProvider(Feature = "Shortcuts")]
	[GeneralUserSettingsCategory]
	[UserSettingsOption("Shortcuts", Category = "General", Name = "OptionsForm_Keyboard", Description = "UserSettings_ShortcutsDescription",
		Order = 1, Resource = typeof(ShellSR))]
	internal class ShortcutsUserSettingsProvider : IUserSettings
	{
		public void ExportSettings(string category, XmlTextWriter writer)
		{
			// Calls for any other category are ignored.
			if (category == "Shortcuts")
			{
				((ShortcutManager)ServiceManager.Shortcuts).SaveToXml(writer);
			}
		}

		public void ImportSettings(string category, XmlTextReader reader)
		{
			if (category == "Shortcuts")
			{
				ShortcutManager shortcutManager = (ShortcutManager)ServiceManager.Shortcuts;
				shortcutManager.LoadFromXml(reader);
				// Saves after loading so the imported shortcuts persist.
				shortcutManager.Save();
			}
		}

		public void ResetSettings(string category)
		{
			if (category == "Shortcuts")
			{
				((ShortcutManager)ServiceManager.Shortcuts).ResetSettings(category);
			}
		}
	}
}
