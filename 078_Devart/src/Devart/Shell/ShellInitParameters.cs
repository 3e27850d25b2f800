/*
 * Carries the settings a shell is built from: product details, application and config names,
 * registry root, and IDE type, version and edition, plus feature flags and UI settings. Shell
 * casts its InitParameters to this type and reads Features and UI to decide which commands to
 * register. VsInitParameters fills the remaining values from the IDE.
 */
using System;

namespace Devart.Shell
{
  /// <summary>
  /// Shell initialization parameters
  /// </summary>
  public class ShellInitParameters : IShellInitParameters
  {
    #region Private Variables

    /// <summary>
    /// Plain backing fields. Every property except Features and UI can be set by any caller, and no
    /// setter checks its value.
    /// </summary>
    private IProductInfo productInfo;
    private string appName;
    private string configFolderName;
    private string registryRoot;
    private IdeType ideType;
    private Version ideVersion;
    private string ideEdition;
    private IShellFeatures features;
    private IShellUISettings uiSettings;

    #endregion
    #region ctor
    /// <summary>
    /// ctor
    /// </summary>
    public ShellInitParameters()
    {
      // Features and UI start as default objects and have private setters. Outside this class only
      // their contents can change, and the base getters never return null.
      Features = new ShellFeatures();
      UI = new ShellUISettings();
    }
    #endregion
    #region IShellInitParameters Members

    /// <summary>
    /// ProductInfo
    /// </summary>
    public IProductInfo ProductInfo
    {
      get { return productInfo; }
      set { productInfo = value; }
    }
    /// <summary>
    /// ApplicationName
    /// </summary>
    public string ApplicationName
    {
      get { return appName; }
      set { appName = value; }
    }
    /// <summary>
    /// ConfigFolderName
    /// </summary>
    public string ConfigFolderName
    {
      get { return configFolderName; }
      set { configFolderName = value; }
    }
    /// <summary>
    /// RegistryRoot
    /// </summary>
    public string RegistryRoot
    {
      get { return registryRoot; }
      set { registryRoot = value; }
    }
    /// <summary>
    /// IdeType
    /// </summary>
    public IdeType IdeType
    {
      get { return ideType; }
      set { ideType = value; }
    }
    /// <summary>
    /// IdeVersion
    /// </summary>
    public Version IdeVersion
    {
      get { return ideVersion; }
      set { ideVersion = value; }
    }
    /// <summary>
    /// IdeEdition
    /// </summary>
    public string IdeEdition
    {
      get { return ideEdition; }
      set { ideEdition = value; }
    }
    /// <summary>
    /// Features
    /// </summary>
    public IShellFeatures Features
    {
      get { return features; }
      private set { features = value; }
    }
    /// <summary>
    /// UI
    /// </summary>
    public virtual IShellUISettings UI
    {
      get { return uiSettings; }
      private set { uiSettings = value; }
    }

    #endregion
  }
}
