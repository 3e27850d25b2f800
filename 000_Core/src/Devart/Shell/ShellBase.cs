using System;
using System.Configuration;
using System.IO;

namespace Devart.Shell
{
  /// <summary>
  /// Members of the shell that its callers read through IShell and IUIShell (the rest of the class
  /// is in 078_Devart's Devart/Shell/ShellBase.cs).
  /// </summary>
  public abstract partial class ShellBase
  {
    /// <summary>
    /// Whether the shell runs as the 32-bit edition; by default the product's own answer, which
    /// also names the UI cache file.
    /// </summary>
    public virtual bool IsX86
    {
      get { return ProductInfo != null && ProductInfo.IsX86; }
    }

    /// <summary>The shell's windows are shown unless it was started for the console.</summary>
    public virtual GUIMode GUIMode
    {
      get { return IdeType == IdeType.Console ? GUIMode.Console : GUIMode.Standard; }
    }

    /// <summary>
    /// The value of an appSettings key: from the RootConfigurationFile when the shell names one
    /// and it exists, else from the program's own configuration file; null when it is not set.
    /// </summary>
    public virtual string GetConfigurationSetting(string key)
    {
      string configFile = RootConfigurationFile;
      if (!string.IsNullOrEmpty(configFile) && File.Exists(configFile))
      {
        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
        map.ExeConfigFilename = configFile;
        Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        KeyValueConfigurationElement element = configuration.AppSettings.Settings[key];
        return element != null ? element.Value : null;
      }
      return ConfigurationManager.AppSettings[key];
    }

    /// <summary>
    /// Fills the feature list (IFeaturesService) as the core services are registered: each switch of
    /// the start's IShellFeatures that is on adds its feature name; a product's shell adds its own.
    /// </summary>
    protected virtual void InitializeFeatures(IFeaturesContainer features)
    {
      IShellFeatures flags = InitParameters != null ? InitParameters.Features : null;
      if (flags == null)
        return;
      if (flags.SettingsManagment) features.AddFeature("SettingsManagment");
      if (flags.ErrorList) features.AddFeature("ErrorList");
      if (flags.OutputWindow) features.AddFeature("Output");
      if (flags.DocumentCategories) features.AddFeature("DocumentsCategories");
      if (flags.ProjectSupport) features.AddFeature("Projects");
      if (flags.FindReplace) features.AddFeature("FindReplace");
      if (flags.PropertyBrowser) features.AddFeature("PropertyBrowser");
      if (flags.Shortcuts) features.AddFeature("Shortcuts");
      if (flags.OptionsWindow) features.AddFeature("Options");
      if (flags.AdvancedTextEditorOptions) features.AddFeature("AdvancedTextEditorOptions");
      if (flags.AdvancedFontsColorsList) features.AddFeature("TextEditorAdvancedFontsColors");
      if (flags.EnableSaveDialogFilterVSBehaviour) features.AddFeature("SaveDialogFilterLikeVS");
      if (flags.SmtpOptions) features.AddFeature("SmtpOptions");
    }
  }
}
