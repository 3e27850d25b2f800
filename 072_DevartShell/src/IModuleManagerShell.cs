using System.Security;
using System.Runtime.Remoting.Lifetime;
using Devart.Shell.Common.Extensions;

namespace Devart.Shell
{
  /// <summary>
  /// Interface for creating modules manager in another appdomain.
  /// </summary>
  public interface IModuleManagerShell
  {
    /// <summary>
    /// Loads the startup modules.
    /// </summary>
    void LoadStartupModules();

    /// <summary>
    /// Begins loading.
    /// </summary>
    /// <returns>The value indicating whether the module manager was prepared.</returns>
    bool BeginLoad();

    /// <summary>
    /// Ends the load.
    /// </summary>
    void EndLoad();
  }
}
