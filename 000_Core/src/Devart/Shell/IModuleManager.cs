using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Knows the registered modules, loads them on demand (a loaded module is attached to the
  /// shell) and unloads them; the ServiceManager loads through it the modules that give services.
  /// </summary>
  [Guid("84C61578-1947-4C00-A2E5-7D0ECCDB7E48")]
  public interface IModuleManager
  {
    /// <summary>The ids of the registered modules.</summary>
    Guid[] GetModuleList();

    IModuleInfo GetModuleInfo(Guid moduleId);

    bool IsModuleLoaded(Guid moduleId);

    bool IsModuleRegistered(Guid moduleId);

    /// <summary>Loads and attaches the module if it is not loaded; null when it cannot be loaded.</summary>
    IModule LoadModule(Guid moduleId);

    void UnloadModule(Guid moduleId);

    /// <summary>Gives a registered module an instance made elsewhere, such as the shell itself.</summary>
    void SetModuleInstance(Guid moduleId, IModule module);

    /// <summary>Loads the modules registered to load when the program starts.</summary>
    void LoadStartupModules();
  }
}
