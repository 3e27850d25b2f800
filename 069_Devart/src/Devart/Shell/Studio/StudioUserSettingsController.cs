using System.Xml;
using Devart.Shell.Studio;
using Devart.Shell;
using System.Reflection;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// Defines base class for providing setting for controls that can be customized by end-user.
  /// </summary>
  [UserSettingsProvider(Feature = "SettingsManagmentToolbarsAndWindows")]
  [UserSettingsOption("ToolbarCustomization", Category = "General", Name = "UserSettings_ToolbarCustomizationCaption", Description = "UserSettings_ToolbarCustomizationDescription", Resource = typeof(ShellSR))]
  [UserSettingsOption("WindowLayouts", Category = "General", Name = "UserSettings_WindowLayoutsCaption", Description = "UserSettings_WindowLayoutsDescription", Resource = typeof(ShellSR))]
  [GeneralUserSettingsCategory]
  public class StudioUserSettingsController : IUserSettings
  {
    #region Fields

    private Assembly defaultLayoutResourceAssembly;
    private string defaultLayoutResourceName;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes new instance of the UserSettingsController class.
    /// </summary>
    public StudioUserSettingsController()
    {
      // Without init parameters the default layout resource stays null, which ResetWindowsLayout
      // passes on unchanged.
      if (ServiceManager.Shell.InitParameters != null)
      {
        // Direct cast: any init parameters that are not StudioInitParameters throw here.
        StudioInitParameters parameters = (StudioInitParameters)ServiceManager.Shell.InitParameters;
        this.DefaultLayoutResourceAssembly = parameters.DefaultLayoutResourceAssembly;
        this.DefaultLayoutResourceName = parameters.DefaultLayoutResourceName;
      }

    }
    #endregion Constructors

    /// <summary>
    /// Gets or sets the default layout resoruce assemly name.
    /// </summary>
    /// <value>The default layout resoruce assemly name.</value>
    public Assembly DefaultLayoutResourceAssembly
    {
      get { return defaultLayoutResourceAssembly; }
      set { defaultLayoutResourceAssembly = value; }
    }

    /// <summary>
    /// Gets or sets the default layout resource name.
    /// </summary>
    /// <value>The default layout resource name.</value>
    public string DefaultLayoutResourceName
    {
      get { return defaultLayoutResourceName; }
      set { defaultLayoutResourceName = value; }
    }

    #region Interface Members

    /// <summary>
    /// Exports user settings to the <see cref="XmlTextWriter"/>.
    /// </summary>
    /// <param name="category">Name of the user setting category.</param>
    /// <param name="writer">Write to that gets settings.</param>
    public void ExportSettings(string category, XmlTextWriter writer)
    {
      // Categories match the UserSettingsOption names on the class; any other category writes
      // nothing.
      if (category == "ToolbarCustomization")
      {
        im.lay.FDg(writer);
      }
      else if (category == "WindowLayouts")
      {
        im.lay.PDS(GetInitialToolWindow(), writer);
      }
    }

    /// <summary>
    /// Imports user settings from the <see cref="XmlTextReader"/>.
    /// </summary>
    /// <param name="category">Name of the user setting category.</param>
    /// <param name="reader">Read from that gets settings.</param>
    public void ImportSettings(string category, XmlTextReader reader)
    {
      // Cast with as: a window service of another type gives null, and BeginLayout then throws.
      Oj.nY ws = ServiceManager.Windows as Oj.nY;
      // Batches window changes during the import; the finally ensures EndLayout runs even when
      // reading throws.
      ws.BeginLayout();
      try
      {
        if (category == "ToolbarCustomization")
        {
          im.lay.KD7(reader);
        }
        else if (category == "WindowLayouts")
        {
          im.lay.FDY(reader);
          // Moves the reader past any unread content so the next category starts at the correct
          // node.
          if (reader.NodeType != XmlNodeType.EndElement)
          {
            reader.Skip();
          }
          if (im.lay.jD9() == WindowsLayout.NotApplied)
          {
            //if Layout not applied build default windows layout
            im.lay.uDB(im.lay.jD9());
          }
        }
      }
      finally { ws.EndLayout(); }
    }

    /// <summary>
    /// Resets the user settings to the original state.
    /// </summary>
    /// <param name="category">Name of the user setting category.</param>
    public void ResetSettings(string category)
    {
      if (category == "ToolbarCustomization")
      {
        this.ResetToolbarsLayout();
        // Resets the toolbar layout first, then each customized bar's own settings.
        this.ResetBarSettings();
      }
      else if (category == "WindowLayouts")
      {
        ResetWindowsLayout();
      }
    }

    #endregion Interface Members

    /// <summary>
    /// Resets the the window layout settings.
    /// </summary>
    /// <returns><b>True</b> if default layout as resetted successfully; otherwise <b>false</b>.</returns>
    public virtual bool ResetWindowsLayout()
    {
      return im.lay.NDh(DefaultLayoutResourceAssembly, DefaultLayoutResourceName);
    }

    /// <summary>
    /// Resets toolbars layout.
    /// </summary>
    public void ResetToolbarsLayout()
    {
      ((im.paw)ServiceManager.CommandBars).BVb();
    }

    /// <summary>
    /// Gets the initial tool window.
    /// </summary>
    /// <returns>An <see cref="IToolWindow"/> that represents the initial tool window.</returns>
    public virtual IToolWindow GetInitialToolWindow()
    {
      // Closes and hides Find/Replace before a layout export so it is not stored as the initial
      // window; if it was active, null is returned.
      IToolWindow activeWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;
      IToolWindow findWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.FindReplace);
      if (findWindow != null)
      {
        findWindow.Close();
        findWindow.Visibility = WindowVisibility.Invisible;
        if (activeWindow == findWindow)
        {
          activeWindow = null;
        }
      }
      return activeWindow;
    }

    private void ResetBarSettings()
    {
      foreach (DevExpress.XtraBars.Bar bar in im.gmb.v2z(ServiceManager.GetService<im.UaZ>()).Bars)
      {
        // reset all the bars except for main menu & status bar
        if (!bar.IsStatusBar && !bar.IsMainMenu)
        {
          // Only bars the user customized are reset; main menu and status bar are always left
          // alone.
          if (bar.IsCustomizedByUser)
          {
            bar.Reset();
          }
        }
      }
    }
  }
}
