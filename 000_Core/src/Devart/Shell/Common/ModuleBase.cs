using System;
using Devart.Shell.Integration.Interfaces;

namespace Devart.Shell.Common
{
  /// <summary>
  /// The base of the studio's modules: the shell attaches a module to its integration (Attach), and a module
  /// that has nothing more to give answers no tool windows and no services.
  /// </summary>
  public abstract class ModuleBase : IModule
  {
    /// <summary>The shell's integration the module was attached to.</summary>
    protected IShellIntegration ShellIntegration { get; private set; }

    public virtual void Attach(IShellIntegration shellIntegration)
    {
      ShellIntegration = shellIntegration;
    }

    public virtual void Detach()
    {
      ShellIntegration = null;
    }

    void IModule.Attach()
    {
      Attach(ShellIntegration);
    }

    public virtual void SetupUI()
    {
    }

    public virtual IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return null;
    }

    public virtual object GetService(Guid serviceId)
    {
      return null;
    }
  }
}
