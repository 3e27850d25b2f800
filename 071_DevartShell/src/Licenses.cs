/*
 * Holds the settings a shell is started with: ShellFeatures sets its defaults in its constructor,
 * and ShellInitParameters bundles product and application identity with a features object and a UI
 * settings object. Those two objects are created when ShellInitParameters is constructed and are
 * exposed through private setters. Callers change them by setting properties on the instances they
 * get back.
 */
using System;

namespace Devart.Shell
{
  public class ShellFeatures : IShellFeatures
  {
    /// <summary>
    /// Every feature starts with an explicit default, so a caller only sets the ones it wants to
    /// change. Most flags start true; the Enable*, ForceShowAtTaskBar, SmtpOptions and
    /// DocumentCategories flags and two others start false.
    /// </summary>
    public ShellFeatures()
    {
      this.SettingsManagment = true;
      this.DocumentOutline = true;
      this.ErrorList = true;
      this.OutputWindow = true;
      this.ProjectSupport = true;
      this.FindReplace = true;
      this.PropertyBrowser = true;
      this.Shortcuts = true;
      this.OptionsWindow = true;
      this.EnableDuplicateMonikers = false;
      this.AdvancedFontsColorsList = true;
      this.AdvancedTextEditorOptions = true;
      this.IndentSizeOption = true;
      this.EnableSaveDialogFilterVSBehaviour = false;
      this.CheckTrialOnFirstDocumentActivation = true;
      this.ForceShowAtTaskBar = false;
      // A null handler means no custom action is assigned for dropped files or the About form.
      this.AppDropFilesHandler = null;
      this.AppAboutFormHandler = null;
      this.SearchHiddenTextByDefault = false;
      // Stored as a float, so fractional sizes are possible; the default is 10.
      this.DefaultFontSize = 10;
      this.BlockIndentStyleAsDefault = false;
      this.SmtpOptions = false;
      this.DocumentCategories = false;
    }

    public bool SettingsManagment {get; set;}
    public bool DocumentOutline {get; set;}
    public bool ErrorList {get; set;}
    public bool OutputWindow {get; set;}

    public bool DocumentCategories {get; set;}
    public bool ProjectSupport {get; set;}

    public bool FindReplace {get; set;}
    public bool PropertyBrowser {get; set;}

    public bool Shortcuts {get; set;}
    public bool OptionsWindow {get; set;}

    public bool EnableDuplicateMonikers {get; set;}

    public bool AdvancedFontsColorsList {get; set;}
    public bool AdvancedTextEditorOptions {get; set;}
    public bool IndentSizeOption {get; set;}

    public bool EnableSaveDialogFilterVSBehaviour {get; set;}

    public bool CheckTrialOnFirstDocumentActivation {get; set;}

    public bool ForceShowAtTaskBar {get; set;}

    public Action<string[]> AppDropFilesHandler { get; set; }

    public Action<IProductInfo> AppAboutFormHandler { get; set; }

    public bool SearchHiddenTextByDefault { get; set; }

    public float DefaultFontSize { get; set; }

    public bool BlockIndentStyleAsDefault { get; set; }

    public bool SmtpOptions { get; set; }
  }

  public class ShellInitParameters : IShellInitParameters
  {
    /// <summary>
    /// Features and UI are filled here and can't be replaced later, so they are never null after
    /// construction.
    /// </summary>
    public ShellInitParameters()
    {
      Features = new ShellFeatures();
      UI = new ShellUISettings();
    }

    public IProductInfo ProductInfo {get; set;}

    public String ApplicationName {get; set;}

    public string ConfigFolderName {get; set;}

    public String RegistryRoot {get; set;}

    public IdeType IdeType {get; set;}

    public IShellFeatures Features { get; private set; }

    public virtual IShellUISettings UI { get; private set; }

    /// <summary>
    /// Always returns version 1.0 unless a subclass overrides it.
    /// </summary>
    public virtual Version IdePlatformVersion
    {
      get { return new Version(1, 0); }
    }
  }
}
