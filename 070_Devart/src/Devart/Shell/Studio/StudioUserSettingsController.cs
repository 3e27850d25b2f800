/*
 * Imports, exports and resets the user's toolbar customizations and window layouts, chosen by the
 * category strings declared in the attributes on the class. Any other category does nothing. The
 * constructor copies the default-layout resource assembly and name from the shell's init
 * parameters. ResetWindowsLayout later hands those two values to the gQZC call. Import runs
 * between BeginLayout and EndLayout on the window service. Export of window layouts first passes
 * in the window returned by GetInitialToolWindow.
 */
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Xml;

using DevExpress.XtraBars;
using fE2I;

namespace Devart.Shell.Studio
{
	[GeneralUserSettingsCategory]
	[UserSettingsOption("WindowLayouts", Category = "General",
		Name = "UserSettings_WindowLayoutsCaption",
		Description = "UserSettings_WindowLayoutsDescription", Resource = typeof(ShellSR))]
	[UserSettingsProvider(Feature = "SettingsManagmentToolbarsAndWindows")]
	[UserSettingsOption("ToolbarCustomization", Category = "General",
		Name = "UserSettings_ToolbarCustomizationCaption",
		Description = "UserSettings_ToolbarCustomizationDescription", Resource = typeof(ShellSR))]
	public class StudioUserSettingsController : IUserSettings
	{
		private Assembly defaultLayoutResourceAssembly;
		private string defaultLayoutResourceName;

		public StudioUserSettingsController()
		{
			// When the shell has no init parameters, both default-layout properties stay null
			// unless set later. Otherwise the cast requires StudioInitParameters and throws
			// InvalidCastException for any other type.
			if (ServiceManager.Shell.InitParameters != null)
			{
				StudioInitParameters initParameters = (StudioInitParameters)ServiceManager.Shell.InitParameters;

				DefaultLayoutResourceAssembly = initParameters.DefaultLayoutResourceAssembly;
				DefaultLayoutResourceName = initParameters.DefaultLayoutResourceName;
			}
		}

		public Assembly DefaultLayoutResourceAssembly
		{
			get
			{
				return defaultLayoutResourceAssembly;
			}

			set
			{
				defaultLayoutResourceAssembly = value;
			}
		}

		public string DefaultLayoutResourceName
		{
			get
			{
				return defaultLayoutResourceName;
			}

			set
			{
				defaultLayoutResourceName = value;
			}
		}

		public void ExportSettings(string category, XmlTextWriter writer)
		{
			switch (category)
			{
				case "ToolbarCustomization":
				{
					gQZC.TQZO(writer);

					break;
				}
				case "WindowLayouts":
				{
					// GetInitialToolWindow closes and hides Find/Replace before the layout is
					// written, so this export changes the visible window state.
					gQZC.zQZV(GetInitialToolWindow(), writer);

					break;
				}
			}
		}

		public void ImportSettings(string category, XmlTextReader reader)
		{
			IStudioWindowService windowService = ServiceManager.Windows as IStudioWindowService;

			// EndLayout sits in the finally block, so every BeginLayout is matched by one
			// EndLayout even when reading throws.
			windowService.BeginLayout();

			try
			{
				switch (category)
				{
					case "ToolbarCustomization":
					{
						gQZC.PQZe(reader);

						break;
					}
					case "WindowLayouts":
					{
						gQZC.HQZH(reader);

						// If the layout read stops short of an end tag, Skip moves past the rest
						// of the current node, so reading goes on after it.
						if (reader.NodeType != XmlNodeType.EndElement)
						{
							reader.Skip();
						}

						// When the mode read back is SDI, that same value is passed to GQZm.
						if (gQZC.tQZw() == WindowsLayout.SDI)
						{
							gQZC.GQZm(gQZC.tQZw());
						}

						break;
					}
				}
			}
			finally
			{
				windowService.EndLayout();
			}
		}

		public void ResetSettings(string category)
		{
			switch (category)
			{
				case "ToolbarCustomization":
				{
					// Toolbar layout is reset first, and then each user-customized bar is reset on
					// its own.
					ResetToolbarsLayout();
					ResetCustomizedBars();

					break;
				}
				case "WindowLayouts":
				{
					ResetWindowsLayout();

					break;
				}
			}
		}

		public virtual bool ResetWindowsLayout()
		{
			// Returns the gQZC result for the assembly and resource name set by the constructor or
			// the properties; either may be null.
			return gQZC.nQZL(DefaultLayoutResourceAssembly, DefaultLayoutResourceName);
		}

		public void ResetToolbarsLayout()
		{
			((nQ8h)ServiceManager.CommandBars).YQ8n();
		}

		/// <summary>
		/// Returns the active window if it is a tool window, otherwise null. If Find/Replace exists
		/// it is closed and hidden, and when it was the active window, null is returned instead of
		/// it.
		/// </summary>
		public virtual IToolWindow GetInitialToolWindow()
		{
			IToolWindow activeWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;
			IStudioToolWindow findReplaceWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindReplace) as IStudioToolWindow;

			if (findReplaceWindow != null)
			{
				findReplaceWindow.Close();
				findReplaceWindow.Visibility = WindowVisibility.Hidden;

				if (activeWindow == findReplaceWindow)
				{
					activeWindow = null;
				}
			}

			return activeWindow;
		}

		private void ResetCustomizedBars()
		{
			foreach (Bar bar in iEGn.BEG2(ServiceManager.GetService<IMainForm>()).Bars)
			{
				// The status bar and main menu are never reset. Only bars marked
				// IsCustomizedByUser are passed to Reset.
				if (!bar.IsStatusBar && !bar.IsMainMenu && bar.IsCustomizedByUser)
				{
					bar.Reset();
				}
			}
		}
	}

	/// <summary>
	/// Registers the Environment "Shell" option group. The empty body takes all behavior from the
	/// base provider.
	/// </summary>
	[EnvironmentUserSettingsCategory]
	[OptionsUserSettingsCategory]
	[UserSettingsOption("Shell", Category = "Environment",
		Name = "UserSettings_AppShellCaption", Description = "UserSettings_AppShellDescription", Resource = typeof(ShellSR))]
	[UserSettingsProvider]
	internal class ShellOptionGroupProvider : Devart.Shell.Common.UserSettingsProvider
	{
	}
}
