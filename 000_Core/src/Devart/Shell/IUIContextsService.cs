using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The UI contexts of the shell ("document open", "debugging", ...): named states that modules
  /// switch on and off, and that show or hide the command bars and tool windows attached to them.
  /// Changes can be suspended while a batch of them is made, and are applied together when the
  /// suspension ends.
  /// </summary>
  [Guid("26AC32FC-BFEF-4C91-AB82-06A60E1EDBC7")]
  public interface IUIContextsService : IService
  {
    IUIContextCollection Contexts { get; }

    /// <summary>
    /// A new collection of the contexts that are active now.
    /// </summary>
    IUIContextCollection ActiveContexts { get; }

    bool GetUIContextActive(string contextName);

    void SetUIContextActive(string contextName, bool active);

    /// <summary>
    /// Suspends (true) or resumes (false) the changes of the contexts; calls nest. False when it
    /// is called from a change of a context, and ignored then.
    /// </summary>
    bool SetUIContextChangesSuspense(bool suspended);

    /// <summary>
    /// Names a context before the service is first used.
    /// </summary>
    void RegisterUIContext(string contextName, Guid id);

    /// <summary>
    /// Shows the command bar while the context is active and hides it otherwise.
    /// </summary>
    void SetCommandBarAutoVisibility(string commandBarName, string contextName);

    /// <summary>
    /// Shows the tool window while the context is active and hides it otherwise.
    /// </summary>
    void SetToolWindowAutoVisibility(Guid toolWindowID, string contextName);
  }
}
