/*
 * Hands the "Shortcuts" settings category to the shortcut manager for export, import and reset,
 * and ignores every other category. Each method casts ServiceManager.Shortcuts to ShortcutManager.
 */
using System.Windows.Forms;
using System.Xml;
using Devart.Shell.Common;

namespace Devart.Shell.OptionPages
{
	[UserSettingsProvider(Feature = "Shortcuts")]
	[GeneralUserSettingsCategory]
	[UserSettingsOption("Shortcuts", Category = "General", Name = "OptionsForm_Keyboard", Description = "UserSettings_ShortcutsDescription", Order = 1, Resource = typeof(ShellSR))]
	internal class ShortcutsUserSettingsProvider : IUserSettings
	{
		#region IUserSettings Members

		public void ExportSettings(string category, XmlTextWriter writer)
		{
			if (category == "Shortcuts")
				((ShortcutManager)ServiceManager.Shortcuts).SaveToXml(writer);
		}

		public void ImportSettings(string category, XmlTextReader reader)
		{
			if (category == "Shortcuts")
			{
				ShortcutManager manager = (ShortcutManager)ServiceManager.Shortcuts;
				manager.LoadFromXml(reader);
				// Save follows LoadFromXml, so the shortcuts read from XML are then saved; neither
				// export nor reset calls Save here.
				manager.Save();
			}
		}

		public void ResetSettings(string category)
		{
			if (category == "Shortcuts")
				((ShortcutManager)ServiceManager.Shortcuts).ResetSettings(category);
		}

		#endregion
	}
}
