namespace Devart.Shell
{
  /// <summary>
  /// The bits of a module's LoadBehavior, the DWORD value of its key under the shell's "Modules"
  /// registry key (ModuleEntry.LoadBehavior).
  /// </summary>
  public static class ModuleLoadBehavior
  {
    /// <summary>The module is loaded when the shell starts (ModuleManagerBase.LoadStartupModules).</summary>
    public const int LoadAtStartup = 1;
  }
}
