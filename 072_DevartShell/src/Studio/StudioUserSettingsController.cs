/*
 * Connects the toolbar and window-layout user settings to the studio's layout manager. The class
 * attributes declare two options, ToolbarCustomization and WindowLayouts. Export, import and reset
 * each act on those two category strings and ignore any other. Import runs between BeginLayout and
 * EndLayout on the window service. Resetting window layouts reloads a layout from the assembly and
 * resource name copied from the shell's init parameters at construction. A second, empty class
 * exists only to carry the attributes that declare the Shell option.
 */
using System;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraVerticalGrid;
using System.Xml;
using System.Reflection;
using Devart.Shell.TextEditor.Interfaces;
using Devart.Ole.UndoManager;
using Devart.Shell.Helpers;
using System.ComponentModel.Composition;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using System.Windows;
using Devart.Shell.Design.UndoRedoBinding;
using DevExpress.XtraEditors;
using System.Xml.Serialization;

namespace Devart.Shell.Studio
{
	[UserSettingsOption("ToolbarCustomization",
		Category = "General",
		Name = "UserSettings_ToolbarCustomizationCaption",
		Description = "UserSettings_ToolbarCustomizationDescription",
		Resource = typeof(ShellSR))]
	[UserSettingsOption("WindowLayouts",
		Category = "General",
		Name = "UserSettings_WindowLayoutsCaption",
		Description = "UserSettings_WindowLayoutsDescription",
		Resource = typeof(ShellSR))]
	[UserSettingsProvider(Feature = "StudioUIOptions")]
	[GeneralUserSettingsCategory]
	public class StudioUserSettingsController : IUserSettings
	{
		#region Properties
		private Assembly defaultLayoutResourceAssembly;
		private string defaultLayoutResourceName;

		public Assembly DefaultLayoutResourceAssembly
		{
			get { return defaultLayoutResourceAssembly; }
			set { defaultLayoutResourceAssembly = value; }
		}

		public string DefaultLayoutResourceName
		{
			get { return defaultLayoutResourceName; }
			set { defaultLayoutResourceName = value; }
		}
		#endregion

		public StudioUserSettingsController()
		{
			// Without init parameters both default-layout properties stay null, and
			// ResetWindowsLayout passes them to LoadLayout as they are.
			if (ServiceManager.Shell.InitParameters != null)
			{
				// This is a direct cast, so init parameters of any other type throw
				// InvalidCastException during construction.
				StudioInitParameters initParameters = (StudioInitParameters)ServiceManager.Shell.InitParameters;
				this.DefaultLayoutResourceAssembly = initParameters.DefaultLayoutResourceAssembly;
				this.DefaultLayoutResourceName = initParameters.DefaultLayoutResourceName;
			}
		}

		#region Overrides
		public void ExportSettings(string category, XmlTextWriter writer)
		{
			// Window layouts are saved relative to GetInitialToolWindow. That method also closes
			// and hides the find-replace tool window before the layout is written.
			if (category == "ToolbarCustomization")
				StudioLayoutManager.SaveToolBarsToXml(writer);
			else if (category == "WindowLayouts")
				StudioLayoutManager.SaveWindowLayoutsToXml(this.GetInitialToolWindow(), writer);

		}

		public void ImportSettings(string category, XmlTextReader reader)
		{
			// The as-cast gives null when the windows service is not an IStudioWindowService, and
			// in that case BeginLayout throws before any reading starts.
			IStudioWindowService windowService = ServiceManager.Windows as IStudioWindowService;
			windowService.BeginLayout();
			try
			{
				if (category == "ToolbarCustomization")
					StudioLayoutManager.LoadToolBarsFromXml(reader);
				else if (category == "WindowLayouts")
				{
					StudioLayoutManager.LoadWindowLayoutsFromXml(reader);
					// If loading did not stop on an end element, Skip moves the reader past the
					// current node so the caller continues after it.
					if (reader.NodeType != XmlNodeType.EndElement)
						reader.Skip();
					// A Custom layout that was just read is applied explicitly through
					// SetWindowLayout.
					if (StudioLayoutManager.Layout == WindowsLayout.Custom)
						StudioLayoutManager.SetWindowLayout(StudioLayoutManager.Layout);
				}
			}
			finally
			{
				// EndLayout is in finally so a failed import still closes the batch that
				// BeginLayout opened.
				windowService.EndLayout();
			}
		}

		public void ResetSettings(string category)
		{
			if (category == "ToolbarCustomization")
			{
				// Toolbar reset has two steps: first the command bar service's own reset, then a
				// per-bar reset of bars the user customized.
				this.ResetToolbarsLayout();
				this.ResetCommandBarsLayout();
			}
			else if (category == "WindowLayouts")
				this.ResetWindowsLayout();
		}

		#endregion

		#region Methods

		public virtual bool ResetWindowsLayout()
		{
			return StudioLayoutManager.LoadLayout(this.DefaultLayoutResourceAssembly,
				this.DefaultLayoutResourceName);
		}

		public void ResetToolbarsLayout()
		{
			StudioCommandBarService srv = (StudioCommandBarService)ServiceManager.CommandBars;
			srv.ResetToolbarsLayout();
		}

		public virtual IToolWindow GetInitialToolWindow()
		{
			// The active window is read before find-replace is closed, so the comparison below can
			// clear it when find-replace itself was active.
			IToolWindow window = ServiceManager.Windows.ActiveWindow as IToolWindow;
			IStudioToolWindow findToolWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindReplace) as IStudioToolWindow;
			if (findToolWindow != null)
			{
				findToolWindow.Close();
				findToolWindow.Visibility = WindowVisibility.Hidden;
				if (window == findToolWindow)
					window = null;
			}
			return window;
		}

	    private void ResetCommandBarsLayout()
	    {
	        var mainForm = ServiceManager.GetService<IMainForm>();
	        // This is a direct cast, so the main form's BarManager must be a DevExpress
	        // BarManager.
	        DevExpress.XtraBars.BarManager barManager = (DevExpress.XtraBars.BarManager)mainForm.BarManager;
            foreach (Bar bar in barManager.Bars)
	        {
	            // Only user-customized bars are reset, and the status bar and main menu are
	            // skipped. For example, a rearranged status bar keeps its layout.
	            if ((bar.IsStatusBar == false) && (bar.IsMainMenu == false) && (bar.IsCustomizedByUser))
	            {
	                bar.Reset();
	            }
	            
	        }
	    }
	    #endregion
	}

	[UserSettingsOption("Shell",
		Category = "Environment",
		Name = "UserSettings_AppShellCaption",
		Description = "UserSettings_AppShellDescription",
		Resource = typeof(ShellSR))]
	[UserSettingsProvider]
	[EnvironmentUserSettingsCategory]
	[OptionsUserSettingsCategory]
	internal class ShellOptionGroupProvider : UserSettingsProvider
	{
	}
}
