using System;

namespace Devart.Shell
{
  /// <summary>
  /// A module (a package of features) that the shell loads: it attaches to the shell, builds its
  /// UI and gives its tool window controls and services.
  /// </summary>
  public interface IModule
  {
    void Attach();

    void Detach();

    /// <summary>Registers the module's commands, menus and toolbars.</summary>
    void SetupUI();

    /// <summary>The control of one of the module's tool windows, or null.</summary>
    IToolWindowControl CreateToolWindowControl(Guid windowId);

    /// <summary>One of the module's services, or null.</summary>
    object GetService(Guid serviceId);
  }
}
