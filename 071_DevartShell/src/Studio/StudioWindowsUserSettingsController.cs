using System.ComponentModel;
using System.Xml;
using Devart.Shell.Studio;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Exports, imports and resets the window layout user settings.
	/// </summary>
	[UserSettingsProvider(Feature = "SettingsManagmentWindows")]
	[UserSettingsOption("WindowLayouts", Category = "General", Name = "UserSettings_WindowLayoutsCaption", Description = "UserSettings_WindowLayoutsDescription", Resource = typeof(ShellSR))]
	[GeneralUserSettingsCategory]
	public class StudioWindowsUserSettingsController : IUserSettings
	{
		private System.Reflection.Assembly defaultLayoutResourceAssembly;

		private string defaultLayoutResourceName;

		/// <summary>
		/// Initializes a new instance of the <see cref="StudioWindowsUserSettingsController"/> class.
		/// </summary>
		public StudioWindowsUserSettingsController()
		{
			// Without init parameters, the default layout source stays null until set through the
			// properties.
			if (ServiceManager.Shell.InitParameters != null)
			{
				var parameters = (StudioInitParameters)ServiceManager.Shell.InitParameters;
				this.DefaultLayoutResourceAssembly = parameters.DefaultLayoutResourceAssembly;
				this.DefaultLayoutResourceName = parameters.DefaultLayoutResourceName;
			}
		}

		#region IUserSettings Members

		/// <summary>
		/// Gets or sets the <see cref="System.Reflection.Assembly">assembly</see>
		/// containing resources to load default windows layout.
		/// </summary>
		public System.Reflection.Assembly DefaultLayoutResourceAssembly
		{
			get { return this.defaultLayoutResourceAssembly; }
			set { this.defaultLayoutResourceAssembly = value; }
		}

		/// <summary>
		/// Gets or sets the filename of resource to load default windows layout.
		/// </summary>
		public string DefaultLayoutResourceName
		{
			get { return this.defaultLayoutResourceName; }
			set { this.defaultLayoutResourceName = value; }
		}

		/// <summary>
		/// Exports the specified settings to the specified <see cref="System.Xml.XmlWriter"/> instance.
		/// </summary>
		/// <param name="category">The name of category to be exported.</param>
		/// <param name="writer">The <see cref="System.Xml.XmlWriter"/> instance.</param>
		public void ExportSettings(string category, XmlTextWriter writer)
		{
			if (category == "WindowLayouts")
			{
				// Only the active window, taken as a tool window, is passed along with the writer.
				// Other categories write nothing.
				StudioWindowLayout.SaveWindowState(ServiceManager.Windows.ActiveWindow as IToolWindow, writer);
			}
		}

		/// <summary>
		/// Imports the settings by the specified <see cref="XmlTextReader"/>.
		/// </summary>
		/// <param name="category">The name of category to be imported.</param>
		/// <param name="reader">The <see cref="XmlTextReader"/> instance.</param>
		public void ImportSettings(string category, XmlTextReader reader)
		{
			if (category != "WindowLayouts")
			{
				return;
			}

			// Batches window changes while the saved layout is read. The finally block makes sure
			// the batch is always closed, even on a failed import.
			var windows = (WindowsManager)ServiceManager.Windows;
			windows.BeginMdiInit();
			try
			{
				StudioWindowLayout.RestoreWindowState(reader);
				// The restore may stop partway into the element. Skipping moves the reader past it
				// so the next category reads from the right place.
				if (reader.NodeType != XmlNodeType.EndElement)
				{
					reader.Skip();
				}
				// The tool-tabs-left layout also needs its windows docked again after the state is
				// read.
				if (StudioWindowLayout.Layout == WindowsLayout.ToolTabsLeft)
				{
					StudioWindowLayout.RestoreWindowsToDock(StudioWindowLayout.Layout);
				}
			}
			finally
			{
				windows.EndMdiInit();
			}
		}

		/// <summary>
		/// Resets the specified settings to their default values.
		/// </summary>
		/// <param name="category">The name of category to reset.</param>
		public void ResetSettings(string category)
		{
			if (category == "WindowLayouts")
			{
				this.ResetWindowsLayout();
			}
		}

		/// <summary>
		/// Resets the windows layout.
		/// </summary>
		/// <returns><b>true</b> if windows layout can be reset.</returns>
		protected virtual bool ResetWindowsLayout()
		{
			return StudioWindowLayout.LoadDefaultWindowsLayout(this.DefaultLayoutResourceAssembly, this.DefaultLayoutResourceName);
		}

		#endregion
	}
}
