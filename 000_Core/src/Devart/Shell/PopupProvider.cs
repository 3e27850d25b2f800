using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Base of the context-menu providers: a subclass registers, in Initialize, the commands its
  /// menu shows (by name and group, at a position, top level or under a parent command) and the
  /// handlers that update and run them. Initialize runs once, before the provider is first asked
  /// for its commands or for a command's state. A provider created for an object type registers
  /// itself for that type with the popup service.
  /// </summary>
  public class PopupProvider : IPopupProvider, ICommandTarget, IDisposable
  {
    private readonly List<Entry> entries = new List<Entry>();
    private readonly Dictionary<string, Handlers> handlers = new Dictionary<string, Handlers>(StringComparer.Ordinal);
    private string commandGroup = string.Empty;
    private string commandPrefix = string.Empty;
    private bool initialized;
    private bool disposed;

    public PopupProvider()
    {
    }

    public PopupProvider(Type objectType, string commandGroup, string commandPrefix)
    {
      this.commandGroup = commandGroup ?? string.Empty;
      this.commandPrefix = commandPrefix ?? string.Empty;
      IPopupService popupService = ServiceManager.CommandBars;
      if (objectType != null && popupService != null)
        popupService.RegisterPopupProvider(objectType, this);
    }

    /// <summary>The command group the provider was registered with.</summary>
    public string CommandGroup
    {
      get { return this.commandGroup; }
      set { this.commandGroup = value ?? string.Empty; }
    }

    /// <summary>The prefix of the provider's command names it was registered with.</summary>
    public string CommandPrefix
    {
      get { return this.commandPrefix; }
      set { this.commandPrefix = value ?? string.Empty; }
    }

    public virtual string ShortcutContext
    {
      get { return string.Empty; }
    }

    /// <summary>Registers the provider's commands and handlers; called once, on first use.</summary>
    protected virtual void Initialize(string commandGroup, string commandPrefix)
    {
    }

    protected void EnsureInitialized()
    {
      if (this.initialized)
        return;
      this.initialized = true;
      Initialize(this.commandGroup, this.commandPrefix);
    }

    /// <summary>A top-level menu entry of the given kind at the position.</summary>
    protected void RegisterCommandInfo(string commandName, string commandGroup, int position, CommandBarControlType controlType)
    {
      RegisterCommandInfo(commandName, commandGroup, null, null, position, controlType);
    }

    /// <summary>A top-level menu (a command that opens the entries registered under it) at the position.</summary>
    protected void RegisterCommandInfo(string commandName, string commandGroup, int position)
    {
      RegisterCommandInfo(commandName, commandGroup, null, null, position, CommandBarControlType.Menu);
    }

    /// <summary>An entry under the parent command (null parent: top level) at the position.</summary>
    protected void RegisterCommandInfo(string commandName, string commandGroup, string parentCommandName, string parentCommandGroup, int position, CommandBarControlType controlType)
    {
      if (string.IsNullOrEmpty(commandName))
        throw new ArgumentNullException("commandName");
      this.entries.RemoveAll(e => e.Name == commandName && e.Group == commandGroup && e.ParentName == parentCommandName && e.ParentGroup == parentCommandGroup);
      this.entries.Add(new Entry(commandName, commandGroup, parentCommandName, parentCommandGroup, position, controlType));
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
      this.handlers[GetKey(commandName, commandGroup)] = new Handlers(invokeHandler, updateHandler);
    }

    /// <summary>
    /// The entries registered under the command (the top-level ones for null), sorted by position,
    /// whose commands exist and pass IsCommandInfoValid.
    /// </summary>
    public virtual IList<CommandInfo> GetPopupCommands(object objectItem, ICommand command)
    {
      EnsureInitialized();
      List<CommandInfo> result = new List<CommandInfo>();
      ICommandService commands = ServiceManager.Commands;
      if (commands == null)
        return result;
      List<Entry> matching = this.entries.FindAll(e => command == null ? e.ParentName == null : (e.ParentName == command.Name && e.ParentGroup == command.Group));
      matching.Sort((a, b) => a.Position.CompareTo(b.Position));
      foreach (Entry entry in matching)
      {
        ICommand found = commands.FindCommand(entry.Name, entry.Group);
        if (found == null)
          continue;
        CommandInfo info = new CommandInfo(found, entry.Position, entry.ControlType);
        if (IsCommandInfoValid(info, objectItem, command))
          result.Add(info);
      }
      return result;
    }

    /// <summary>Whether the entry is shown for the object; every entry with a command by default.</summary>
    protected virtual bool IsCommandInfoValid(CommandInfo info, object objectItem, ICommand command)
    {
      return info.Command != null;
    }

    public virtual CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return Run(command, instance, false);
    }

    public virtual CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return Run(command, instance, true);
    }

    private CommandStatus Run(ICommand command, object instance, bool invoke)
    {
      if (command == null || this.disposed)
        return CommandStatus.NotSupported;
      EnsureInitialized();
      Handlers pair;
      if (!this.handlers.TryGetValue(GetKey(command.Name, command.Group), out pair))
        return CommandStatus.NotSupported;
      CommandHandler handler = invoke ? pair.Invoke : pair.Update;
      if (handler == null)
        return CommandStatus.NotSupported;
      CommandStatus status = CommandStatus.Handled;
      handler(command, ref status, instance);
      return status;
    }

    public virtual void Dispose()
    {
      this.disposed = true;
      this.handlers.Clear();
      this.entries.Clear();
    }

    private static string GetKey(string commandName, string commandGroup)
    {
      return (commandGroup ?? string.Empty) + "\n" + commandName;
    }

    private sealed class Entry
    {
      public readonly string Name;
      public readonly string Group;
      public readonly string ParentName;
      public readonly string ParentGroup;
      public readonly int Position;
      public readonly CommandBarControlType ControlType;

      public Entry(string name, string group, string parentName, string parentGroup, int position, CommandBarControlType controlType)
      {
        Name = name;
        Group = group;
        ParentName = parentName;
        ParentGroup = parentGroup;
        Position = position;
        ControlType = controlType;
      }
    }

    private sealed class Handlers
    {
      public readonly CommandHandler Invoke;
      public readonly CommandHandler Update;

      public Handlers(CommandHandler invoke, CommandHandler update)
      {
        Invoke = invoke;
        Update = update;
      }
    }
  }
}
