/*
 * Holds the settings for starting the shell: callers set the plain properties, while the
 * constructor supplies default feature and UI objects.
 */
using Devart.Shell.Resources;
using DevExpress.XtraEditors;

namespace Devart.Shell
{
  public class ShellInitParameters : IShellInitParameters
  {
    public IProductInfo ProductInfo { get; set; }
    public string ApplicationName { get; set; }
    public string ConfigFolderName { get; set; }
    public string RegistryRoot { get; set; }
    public IdeType IdeType { get; set; }
    public IShellFeatures Features { get; private set; }
    /// <summary>
    /// Virtual, so a subclass can return its own UI settings instead of the constructor's default.
    /// </summary>
    public virtual IShellUISettings UI { get; private set; }

    public ShellInitParameters()
    {
      Features = new ShellFeatures();
      UI = new ShellUISettings();
    }
  }
}
