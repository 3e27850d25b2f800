using System;
using System.Collections.Generic;
using Devart.Shell.Integration.Interfaces;

namespace Devart.Shell.Common
{
  /// <summary>
  /// The base of the studio's modules: the shell attaches a module to its integration (Attach), and a module
  /// that has nothing more to give answers no tool windows and no services.
  /// The loader's SetupUI hands the module to its RegisterCommands (groups it adds belong to the module, so
  /// the command service sends their commands to the module's CommandTarget), and the first request for one
  /// of its services (a registry entry names the module) has its RegisterServices name the implementations.
  /// </summary>
  public abstract class ModuleBase : IModule, ICommandTarget, ICommandsIntegration, IServicesIntegration
  {
    private readonly CommandTargetHelper commandTarget = new CommandTargetHelper();
    private Dictionary<Guid, Type> serviceTypes;

    /// <summary>The shell's integration the module was attached to.</summary>
    protected IShellIntegration ShellIntegration { get; private set; }

    /// <summary>The handlers of the commands of the module's groups.</summary>
    protected CommandTargetHelper CommandTarget
    {
      get { return commandTarget; }
    }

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
      RegisterCommands(this);
    }

    public virtual void RegisterServices(IServicesIntegration services)
    {
    }

    public virtual void RegisterCommands(ICommandsIntegration commands)
    {
    }

    public virtual IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return null;
    }

    public virtual object GetService(Guid serviceId)
    {
      if (serviceTypes == null)
      {
        serviceTypes = new Dictionary<Guid, Type>();
        RegisterServices(this);
      }
      Type type;
      return serviceTypes.TryGetValue(serviceId, out type) ? Activator.CreateInstance(type, true) : null;
    }

    void IServicesIntegration.RegisterService<TService, TImplementation>()
    {
      serviceTypes[typeof(TService).GUID] = typeof(TImplementation);
    }

    ICommand ICommandsIntegration.Add(string commandName, string commandGroup, string category, string displayText, string toolTipText, int imageId, CommandBehaviour behavior)
    {
      return ServiceManager.Commands.AddCommand(commandName, commandGroup, category, displayText, toolTipText, imageId, behavior);
    }

    void ICommandsIntegration.AddGroup(string commandGroup)
    {
      ServiceManager.Commands.RegisterCommandGroup(commandGroup, GetType().GUID);
    }

    bool ICommandsIntegration.Contains(string commandName, string commandGroup)
    {
      return ServiceManager.Commands.FindCommand(commandName, commandGroup) != null;
    }

    string ICommandTarget.ShortcutContext
    {
      get { return commandTarget.ShortcutContext; }
    }

    void ICommandTarget.RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
      commandTarget.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
    }

    CommandStatus ICommandTarget.UpdateCommand(ICommand command, object instance)
    {
      return commandTarget.UpdateCommand(command, instance);
    }

    CommandStatus ICommandTarget.InvokeCommand(ICommand command, object instance)
    {
      return commandTarget.InvokeCommand(command, instance);
    }
  }
}
