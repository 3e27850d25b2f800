using System;
using System.Collections.Generic;
using Devart.Shell.Core.Interfaces.Services.Command;

namespace Devart.Shell.Common
{
  /// <summary>
  /// A command target built from registered handlers: each command, known by its name and group,
  /// has a handler to carry it out and one to update its state. Filters added to the helper are
  /// asked before the handlers. Windows and modules keep one and hand their command target
  /// calls to it, or derive from it.
  /// </summary>
  public class CommandTargetHelper : ICommandTarget, IFilterCommands, IDisposable
  {
    private class HandlerEntry
    {
      public CommandHandler Invoke;
      public CommandHandler Update;
      public ICommandHandler Handler;
    }

    private Dictionary<string, HandlerEntry> handlers = new Dictionary<string, HandlerEntry>();
    private List<ICommandTarget> filters = new List<ICommandTarget>();
    private string shortcutContext = string.Empty;

    public CommandTargetHelper()
    {
    }

    public CommandTargetHelper(string shortcutContext)
    {
      this.shortcutContext = shortcutContext ?? string.Empty;
    }

    private static string GetKey(string commandName, string commandGroup)
    {
      return commandGroup + "." + commandName;
    }

    /// <summary>
    /// The name of the shortcut context of the window or module that uses the helper.
    /// </summary>
    public virtual string ShortcutContext
    {
      get { return shortcutContext; }
      set { shortcutContext = value ?? string.Empty; }
    }

    /// <summary>
    /// Registers the handlers of the command; registering again replaces them. A command without
    /// an update handler is enabled whenever it is asked about.
    /// </summary>
    public virtual void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler = null)
    {
      HandlerEntry entry = new HandlerEntry();
      entry.Invoke = invokeHandler;
      entry.Update = updateHandler;
      handlers[GetKey(commandName, commandGroup)] = entry;
    }

    public virtual void RegisterCommandHandler(string commandName, string commandGroup, ICommandHandler handler)
    {
      HandlerEntry entry = new HandlerEntry();
      entry.Handler = handler;
      handlers[GetKey(commandName, commandGroup)] = entry;
    }

    public virtual void UnregisterCommandHandlers(string commandName, string commandGroup)
    {
      handlers.Remove(GetKey(commandName, commandGroup));
    }

    public void AddCommandsFilter(ICommandTarget target)
    {
      if (target != null && !filters.Contains(target))
        filters.Insert(0, target);
    }

    public void RemoveCommandsFilter(ICommandTarget target)
    {
      filters.Remove(target);
    }

    /// <summary>
    /// Asks the filters, the last added first, and then the command's update handler. A command
    /// with no handler here is not supported.
    /// </summary>
    public virtual CommandStatus UpdateCommand(ICommand command, object instance)
    {
      if (command == null)
        return CommandStatus.StatusNotSupported;
      foreach (ICommandTarget filter in filters.ToArray())
      {
        CommandStatus filterStatus = filter.UpdateCommand(command, instance);
        if (filterStatus == CommandStatus.StatusHandled)
          return filterStatus;
      }
      HandlerEntry entry;
      if (!handlers.TryGetValue(GetKey(command.Name, command.Group), out entry))
        return CommandStatus.StatusNotSupported;
      CommandStatus status = CommandStatus.StatusHandled;
      if (entry.Handler != null)
        entry.Handler.Update(command, ref status, instance);
      else
      if (entry.Update != null)
        entry.Update(command, ref status, instance);
      else
        command.Enabled = true;
      return status;
    }

    /// <summary>
    /// Asks the filters, the last added first, and then carries the command out with its invoke
    /// handler. A command with no handler here is not supported.
    /// </summary>
    public virtual CommandStatus InvokeCommand(ICommand command, object instance)
    {
      if (command == null)
        return CommandStatus.StatusNotSupported;
      foreach (ICommandTarget filter in filters.ToArray())
      {
        CommandStatus filterStatus = filter.InvokeCommand(command, instance);
        if (filterStatus == CommandStatus.StatusHandled)
          return filterStatus;
      }
      HandlerEntry entry;
      if (!handlers.TryGetValue(GetKey(command.Name, command.Group), out entry))
        return CommandStatus.StatusNotSupported;
      CommandStatus status = CommandStatus.StatusHandled;
      if (entry.Handler != null)
        entry.Handler.Invoke(command, ref status, instance);
      else
      if (entry.Invoke != null)
        entry.Invoke(command, ref status, instance);
      else
        return CommandStatus.StatusNotHandled;
      return status;
    }

    public virtual void Dispose()
    {
      handlers.Clear();
      filters.Clear();
    }
  }
}
