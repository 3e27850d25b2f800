/*
 * Handles the "ToolbarLayouts" and "ToolbarCustomization" user settings categories. Export and
 * import act only on customization, through StudioWindowLayout, and import runs between
 * BeginMdiInit and EndMdiInit. Resetting layouts hides deletable bars. Resetting customization
 * also disposes deletable bars and resets the other bars, except the status bar and main menu.
 * Both resets run inside a BarManager update.
 */
using System;
using System.Xml;
using DevExpress.XtraBars;
using Devart.Shell.Studio;

namespace Devart.Shell.Studio
{
	[UserSettingsOption("ToolbarLayouts")]
	[UserSettingsOption("ToolbarCustomization", Category = "General", Name = "UserSettings_ToolbarCustomizationCaption", Description = "UserSettings_ToolbarCustomizationDescription", Resource = typeof(ShellSR))]
	[GeneralUserSettingsCategory]
	[UserSettingsProvider(Feature = "SettingsManagmentToolbars")]
	public class StudioToolbarsUserSettingsController : IUserSettings
	{
		#region IUserSettings Members

		public void ExportSettings(string category, XmlTextWriter writer)
		{
			if (category == "ToolbarCustomization")
			{
				StudioWindowLayout.SaveCustomizations(writer);
			}
		}

		public void ImportSettings(string category, XmlTextReader reader)
		{
			var windows = (WindowsManager)ServiceManager.Windows;
			windows.BeginMdiInit();
			try
			{
				if (category == "ToolbarCustomization")
				{
					StudioWindowLayout.LoadCustomizations(reader);
				}
			}
			finally
			{
				windows.EndMdiInit();
			}
		}

		public void ResetSettings(string category)
		{
			switch (category)
			{
				case "ToolbarLayouts":
					PerformSafeOperation(barManager => CleanBars(barManager));
					break;
				case "ToolbarCustomization":
					PerformSafeOperation(
						delegate(BarManager barManager)
						{
							CleanBars(barManager);
							RemoveCustomBars(barManager);
						});
					break;
				default:
					// Unknown categories throw here, whereas export and import ignore them.
					throw new InvalidOperationException("Unknown the " + category + " category.");
			}
		}

		/// <summary>
		/// EndUpdate sits in finally so the BeginUpdate/EndUpdate pair stays balanced if the action
		/// throws.
		/// </summary>
		private static void PerformSafeOperation(Action<BarManager> action)
		{
			var barManager = BarManagerUtils.GetBarManager(ServiceManager.GetService<IMainWindow>());
			barManager.BeginUpdate();
			try
			{
				action(barManager);
			}
			finally
			{
				barManager.EndUpdate();
			}
		}

		private static void CleanBars(BarManager barManager)
		{
			// Iterates over a copy of the Bars collection. After the bars are hidden, the command
			// bar manager refreshes its visibility state.
			foreach (Bar bar in new System.Collections.ArrayList(barManager.Bars))
			{
				if (bar.OptionsBar.AllowDelete)
				{
					bar.Visible = false;
				}
			}
			((StudioBarManager)ServiceManager.CommandBars).UpdateVisibilityState();
		}

		private static void RemoveCustomBars(BarManager barManager)
		{
			foreach (Bar bar in new System.Collections.ArrayList(barManager.Bars))
			{
				// The status bar and main menu are skipped. Deletable bars are disposed; the rest
				// are reset.
				if (!bar.IsStatusBar && !bar.IsMainMenu)
				{
					if (bar.OptionsBar.AllowDelete)
					{
						bar.Dispose();
					}
					else
					{
						bar.Reset();
					}
				}
			}
		}


		#endregion
	}
}
