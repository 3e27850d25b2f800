/*
 * Builds shell parameters from a Visual Studio service provider. The constructor fills the IDE
 * type, application name, version and edition from the DTE object or from the host executable.
 * SetProductInfo later derives the registry root and config folder from the product's company and
 * short name.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using System.Globalization;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// VsInitParameters
  /// </summary>
  public sealed class VsInitParameters : ShellInitParameters
  {
    /// <summary>
    /// PackageServiceProvider
    /// </summary>
    public Microsoft.VisualStudio.OLE.Interop.IServiceProvider ServiceProvider;
    /// <summary>
    /// UserSettingsFolder
    /// </summary>
    public string UserSettingsFolder;

    /// <summary>
    /// VsInitParameters constructor
    /// </summary>
    /// <param name="serviceProvider">IServiceProvider interface from IDE</param>
    public VsInitParameters(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider)
    {
      ServiceProvider = serviceProvider;
      DTE dte = (DTE)VsServiceProvider.GetService(serviceProvider, typeof(DTE).GUID);
      // Without a DTE, version data comes from the current process's main module file, and
      // IdeEdition stays unset.
      FileVersionInfo fi = FileVersionInfo.GetVersionInfo(dte != null ? dte.FileName : System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
      IdeType = IdeType.VisualStudio;
      ApplicationName = fi.FileDescription;
      // ProductVersion has to be a parseable version string, since the Version constructor throws
      // on a null or malformed one.
      IdeVersion = new Version(fi.ProductVersion);
      if (dte != null)
        IdeEdition = dte.Edition;
    }

    /// <summary>
    /// SetProductInfo()
    /// </summary>
    /// <param name="productInfo">IProductInfo interface</param>
    public void SetProductInfo(IProductInfo productInfo)
    {
      ProductInfo = productInfo;
      string companyName = productInfo.GetString(ProductInfoString.CompanyName);
      string productName = productInfo.GetString(ProductInfoString.ProductNameShort);

      // For company C and product P this gives the registry root Software\C\P and the folder C\P;
      // the registry string is formatted with the current culture.
      RegistryRoot = String.Format(CultureInfo.CurrentCulture, @"Software\{0}\{1}", companyName, productName);
      ConfigFolderName = Path.Combine(companyName, productName);
    }
  }
}
