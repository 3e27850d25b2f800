/*
 * Keeps a table of named command groups, each tied to a module GUID and holding its commands, and
 * routes update and invoke requests through an ordered chain of command targets. CollectTargets
 * builds that chain from the registered filters, then the dialog or the active tool or document
 * window, then the group's module, into one static list that is cleared and refilled on every
 * call. UpdateWithChain resets a command's state from its behaviour flags and asks each target in
 * turn until one returns Ok. InvokeWithChain runs that update first and invokes targets only if
 * the command ends up enabled. LoadFromCache and SaveToCache read and write groups and commands in
 * the same field order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Utils;
using CommandGroup = Devart.Shell.Vs.CommandGroup;
using CommandInfo2 = Devart.Shell.Vs.CommandInfo2;
using ListCommand = Devart.Shell.Vs.ListCommand;

/// <summary>
/// Provides functionality for managing <c>ICommands</c>.
/// </summary>
internal class CommandRegistry : ICommandService, ICacheable, IFilterCommands
{
  /// <summary>
  /// Keyed by group name with CommandGroup values; the Hashtable indexer yields null for an unknown
  /// name, so every lookup uses "as CommandGroup" and a null check.
  /// </summary>
  private Hashtable commandGroups = new Hashtable();
  /// <summary>
  /// AddCommandsFilter inserts at index 0, so the most recently added filter is asked first, ahead
  /// of window, document and module targets.
  /// </summary>
  private IList<ICommandTarget> filterTargets = new List<ICommandTarget>(2);
  /// <summary>
  /// Initializes a new instance of the <see cref="CommandRegistry"/> class.
  /// </summary>
  public CommandRegistry()
  {
  }
  /// <summary>
  /// Flattens the commands of every group into a new list; the order follows Hashtable enumeration,
  /// not registration order.
  /// </summary>
  internal IList<ICommand> GetAllCommands()
  {
    List<ICommand> list = new List<ICommand>();
    foreach (object obj in this.commandGroups.Values)
    {
      foreach (CommandInfo2 command in ((CommandGroup) obj).GetCommands().Values)
        list.Add((ICommand) command);
    }
    return (IList<ICommand>) list;
  }

  /// <summary>
  /// Returns null when the group is unknown, or when its module is not loaded and loadModule is
  /// false. The non-short-circuit "|" still calls IsModuleLoaded when loadModule is true. A loaded
  /// module that does not implement ICommandTarget also gives null. Failures are traced with the
  /// group name and module id, then rethrown with the original stack.
  /// </summary>
  protected ICommandTarget LoadGroupTarget(string groupName, bool loadModule)
  {
    ICommandTarget commandTarget = (ICommandTarget) null;
    CommandGroup group = this.commandGroups[(object) groupName] as CommandGroup;
    if (group != null)
    {
      try
      {
        IModule module = (IModule) null;
        if (ServiceManager.Modules.IsModuleLoaded(group.GetGuid()) | loadModule)
          module = ServiceManager.Modules.LoadModule(group.GetGuid());
        commandTarget = module as ICommandTarget;
      }
      catch (Exception ex)
      {
        Tracer.WriteLine(string.Format("cmdGroup: {0}, moduleId:{1}", (object) groupName, (object) group.GetGuid()));
        Tracer.WriteException(ex);
        throw;
      }
    }
    return commandTarget;
  }

  /// <summary>
  /// Builds the chain in order: filters (Chain), then window or document targets depending on what
  /// is active, then the group's module (Module). The returned list is the shared static
  /// targetChain, so it is only valid until the next call, and UpdateWithChain may remove entries
  /// from it.
  /// </summary>
  internal IList<CommandRegistryEntry> CollectTargets(string groupName, bool loadModule)
  {
    targetChain.Clear();
    for (int index = 0; index < this.filterTargets.Count; ++index)
      targetChain.Add(new CommandRegistryEntry(this.filterTargets[index], TargetSource.Chain));
    // When the dialog owner is not the main window, only that owner or a focused ancestor control
    // is used, and no document targets are added.
    IWin32Window dialogOwner = ServiceManager.Windows.DialogOwner;
    if (dialogOwner.Handle != ServiceManager.MainWindow.Handle)
    {
      ICommandTarget commandTarget = dialogOwner as ICommandTarget;
      if (commandTarget == null)
      {
        // Walks up the Parent chain from the focused control until an ICommandTarget is found. If
        // the focus handle maps to no managed control, fromHandle is null and the loop ends after
        // one pass with no target.
        Control fromHandle = Control.FromHandle(UnsafeNativeMethods.GetFocus());
        do
        {
          commandTarget = fromHandle as ICommandTarget;
          if (fromHandle != null)
            fromHandle = fromHandle.Parent;
        }
        while (commandTarget == null && fromHandle != null);
      }
      if (commandTarget != null)
        targetChain.Add(new CommandRegistryEntry(commandTarget, TargetSource.Window));
    }
    else
    {
      IWindow activeWindow = ServiceManager.Windows.ActiveWindow;
      IToolWindow toolWindow = activeWindow as IToolWindow;
      if (toolWindow != null)
      {
        if (toolWindow.IsControlCreated)
        {
          ICommandTarget commandTarget = toolWindow.HostedControl as ICommandTarget;
          if (commandTarget != null)
            targetChain.Add(new CommandRegistryEntry(commandTarget, TargetSource.Window));
          // For groups other than "Standard", the active document and its view follow the tool
          // window's control. They are tagged Document so UpdateWithChain can skip them after a
          // Window target has answered.
          if (groupName != "Standard")
          {
            IDocumentWindow documentWindow = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
            if (documentWindow != null)
            {
              commandTarget = documentWindow.Document as ICommandTarget;
              if (commandTarget != null)
                targetChain.Add(new CommandRegistryEntry(commandTarget, TargetSource.Document));
              IDocumentView activeView1 = documentWindow.ActiveView;
              if (activeView1 != null)
              {
                commandTarget = activeView1.Control as ICommandTarget;
                if (commandTarget != null)
                  targetChain.Add(new CommandRegistryEntry(commandTarget, TargetSource.Document));
              }
            }
          }
        }
      }
      else
      {
        // When a document window is active, its document and view are both tagged Window, so
        // neither is ever skipped.
        IDocumentWindow documentWindow = activeWindow as IDocumentWindow;
        if (documentWindow != null)
        {
          ICommandTarget commandTarget = documentWindow.Document as ICommandTarget;
          if (commandTarget != null)
            targetChain.Add(new CommandRegistryEntry(commandTarget, TargetSource.Window));
          IDocumentView activeView2 = documentWindow.ActiveView;
          if (activeView2 != null)
          {
            ICommandTarget commandTarget2 = activeView2.Control as ICommandTarget;
            if (commandTarget2 != null)
              targetChain.Add(new CommandRegistryEntry(commandTarget2, TargetSource.Window));
          }
        }
      }
    }
    // Added last. InvokeCommand passes true and forces the module to load; UpdateCommand passes
    // false, so an unloaded module is left out.
    ICommandTarget groupTarget = this.LoadGroupTarget(groupName, loadModule);
    if (groupTarget != null)
      targetChain.Add(new CommandRegistryEntry(groupTarget, TargetSource.Module));
    return (IList<CommandRegistryEntry>) targetChain;
  }

  #region ICommandService Members

  /// <inheritdoc/>
  public string ShortcutContext
  {
    // Always the empty string.
    get { return string.Empty; }
  }

  /// <inheritdoc/>
  public ICommand AddCommand(string commandName, string commandGroup, string category, string displayText, string toolTipText, int imageId, CommandBehaviour behavior)
  {
    // Throws MessageException for an unknown group or a duplicate command name. The DynamicList
    // flag selects ListCommand instead of plain CommandInfo2.
    CommandGroup cmdGroup = this.commandGroups[commandGroup] as CommandGroup;
    if (cmdGroup == null)
      throw new MessageException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Unknown command group \"{0}\"", (object) commandGroup));
    if (cmdGroup.FindCommand(commandName) != null)
      throw new MessageException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Command group \"{0}\" already contains command \"{1}\"", (object) commandGroup, (object) commandName));
    CommandInfo2 command;
    if ((behavior & CommandBehaviour.DynamicList) > CommandBehaviour.None)
      command = new ListCommand(commandName, commandGroup, category, displayText, toolTipText, imageId, behavior);
    else
      command = new CommandInfo2(commandName, commandGroup, category, displayText, toolTipText, imageId, behavior);
    cmdGroup.AddCommand((ICommand) command);
    return (ICommand) command;
  }

  /// <inheritdoc/>
  public bool RemoveCommand(ICommand command)
  {
    // Removes the command only if the entry stored under its name is this same instance (reference
    // comparison). Another ICommand with the same name returns false.
    if (command == null)
      return false;
    CommandGroup cmdGroup = this.commandGroups[command.Group] as CommandGroup;
    if (cmdGroup == null || cmdGroup.GetCommands()[command.Name] != (object) command)
      return false;
    cmdGroup.GetCommands().Remove(command.Name);
    return true;
  }

  public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
  {
    // Every call throws InvalidOperationException.
    throw new InvalidOperationException();
  }

  /// <inheritdoc/>
  public CommandStatus InvokeCommand(string commandName, string commandGroup, object instance)
  {
    // An unknown group gives Unable; a known group without the command gives Disabled.
    CommandGroup cmdGroup = this.commandGroups[commandGroup] as CommandGroup;
    if (cmdGroup == null)
      return CommandStatus.Unable;
    ICommand command = cmdGroup.FindCommand(commandName);
    return command != null ? this.InvokeCommand(command, instance) : CommandStatus.Disabled;
  }

  /// <inheritdoc/>
  public CommandStatus InvokeCommand(ICommand command, object instance, IEnumerable<ICommandTarget> commandTargetChain)
  {
    if (command == null)
      return CommandStatus.Unable;
    if (commandTargetChain == null)
      throw new ArgumentNullException("commandTargetChain");
    // Caller-supplied targets are all tagged Chain. No module target is appended, and the
    // Document-skip rule never applies.
    List<CommandRegistryEntry> list = new List<CommandRegistryEntry>();
    foreach (ICommandTarget commandTarget in commandTargetChain)
      list.Add(new CommandRegistryEntry(commandTarget, TargetSource.Chain));
    return this.InvokeWithChain(command, instance, (IList<CommandRegistryEntry>) list);
  }

  /// <inheritdoc/>
  public CommandStatus InvokeCommand(ICommand command, object instance)
  {
    if (command == null)
      return CommandStatus.Unable;
    return this.InvokeWithChain(command, instance, this.CollectTargets(command.Group, true));
  }

  /// <summary>
  /// For normal commands, the update runs with pruning, which removes each target before the one
  /// that returns Ok. Example: [filter Disabled, window Ok, module] leaves [window, module], so
  /// invoking starts at the window. If no target answers Ok, the list ends empty, nothing is
  /// invoked, and the update status is returned.
  /// </summary>
  internal CommandStatus InvokeWithChain(ICommand command, object instance, IList<CommandRegistryEntry> targets)
  {
    var flag = CommandStatus.Unable;
    if ((command.Behaviour & CommandBehaviour.DynamicList) == CommandBehaviour.None)
    {
      flag = this.UpdateWithChain(command, instance, targets, true);
    }
    else
    {
      // Dynamic-list commands skip the update and are forced enabled, so every collected target is
      // tried.
      command.Enabled = true;
    }
    // AlwaysDisabled, or a target clearing Enabled during the update, stops the invoke; the status
    // from the update is returned instead.
    if (command.Enabled)
    {
      for (int i1 = 0; i1 < targets.Count; ++i1)
      {
        flag = targets[i1].Target.InvokeCommand(command, instance);
        if (flag == CommandStatus.Ok)
          break;
      }
    }
    return flag;
  }

  /// <inheritdoc/>
  public CommandStatus UpdateCommand(string commandName, string commandGroup, object instance)
  {
    // An unknown name or group makes FindCommand return null, and the overload below then returns
    // Disabled.
    return this.UpdateCommand(this.FindCommand(commandName, commandGroup), instance);
  }

  /// <inheritdoc/>
  public CommandStatus UpdateCommand(ICommand command, object instance)
  {
    CommandStatus commandStatus = CommandStatus.Disabled;
    if (command != null)
      commandStatus = this.UpdateWithChain(command, instance, this.CollectTargets(command.Group, false), false);
    return commandStatus;
  }

  /// <inheritdoc/>
  public CommandStatus UpdateCommand(ICommand command, object instance, IEnumerable<ICommandTarget> commandTargetChain)
  {
    if (command == null)
      return CommandStatus.Unable;
    if (commandTargetChain == null)
      throw new ArgumentNullException("commandTargetChain");
    List<CommandRegistryEntry> list = new List<CommandRegistryEntry>();
    foreach (ICommandTarget commandTarget in commandTargetChain)
      list.Add(new CommandRegistryEntry(commandTarget, TargetSource.Chain));
    return this.UpdateWithChain(command, instance, (IList<CommandRegistryEntry>) list, false);
  }

  /// <summary>
  /// Each call first resets Enabled, Visible and, for DynamicText commands, the tooltip and (except
  /// for dynamic lists) the text to their originals. Targets therefore always start from the
  /// defaults. Returns the last status seen, or Disabled when no target is asked.
  /// </summary>
  internal CommandStatus UpdateWithChain(ICommand command, object instance, IList<CommandRegistryEntry> targets, bool pruneTargets)
  {
    command.Enabled = (command.Behaviour & CommandBehaviour.AlwaysDisabled) == CommandBehaviour.None;
    command.Visible = (command.Behaviour & CommandBehaviour.AlwaysInvisible) == CommandBehaviour.None;
    if ((command.Behaviour & CommandBehaviour.DynamicText) != CommandBehaviour.None)
    {
      CommandInfo2 commandInfo = command as CommandInfo2;
      if (commandInfo != null)
      {
        if ((commandInfo.Behaviour & CommandBehaviour.DynamicList) == CommandBehaviour.None)
          commandInfo.Text = commandInfo.GetOriginalText();
        commandInfo.ToolTip = commandInfo.GetOriginalToolTip();
      }
    }
    // Becomes true once a Window-tagged target answers with neither Ok nor Unable. From then on,
    // Document-tagged targets are skipped.
    bool flag = false;
    CommandStatus commandStatus = CommandStatus.Disabled;
    for (int i1 = 0; i1 < targets.Count; ++i1)
    {
      if (!flag || targets[i1].Source != TargetSource.Document)
      {
        commandStatus = targets[i1].Target.UpdateCommand(command, instance);
        if (commandStatus == CommandStatus.Ok)
          break;
        // Targets returning Unable are dropped even without pruning, which changes the caller's
        // list. Decrementing i1 keeps the index on the entry that shifted into this slot.
        if (pruneTargets || commandStatus == CommandStatus.Unable)
        {
          targets.RemoveAt(i1);
          --i1;
        }
        else
          flag = flag || targets[i1].Source == TargetSource.Window;
      }
    }
    return commandStatus;
  }

  /// <inheritdoc/>
  public ICommand FindCommand(string commandName, string commandGroup)
  {
    // Returns null before the lookup, because a null key would make the Hashtable indexer throw
    // ArgumentNullException.
    if (commandGroup == null || commandName == null)
      return (ICommand) null;
    CommandGroup cmdGroup = this.commandGroups[commandGroup] as CommandGroup;
    if (cmdGroup != null)
      return cmdGroup.FindCommand(commandName);
    return (ICommand) null;
  }

  /// <inheritdoc/>
  public void RegisterCommandGroup(string commandGroup, Guid moduleId)
  {
    // Registering a duplicate group name throws MessageException rather than replacing the group.
    if (this.commandGroups.ContainsKey((object) commandGroup))
      throw new MessageException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Command group {0} already registered.", (object) commandGroup));
    this.commandGroups.Add((object) commandGroup, (object) new CommandGroup(commandGroup, moduleId));
  }

  #endregion
  public void Discard()
  {
    this.DiscardLoadedData();
  }

  #region ICacheable Members

  /// <inheritdoc/>
  public void DiscardLoadedData()
  {
    // Disposes every group before clearing the table.
    if (this.commandGroups != null)
    {
      foreach (object obj in this.commandGroups.Values)
        ((CommandGroup) obj).Dispose();
      this.commandGroups.Clear();
    }
  }

  /// <inheritdoc/>
  public void LoadFromCache(System.IO.Stream stream)
  {
    // Existing groups are discarded first. The format is a short group count; then, per group, a
    // name, a GUID and a short command count; then, per command, name, text, tooltip, category,
    // image id, behaviour and icon. Because it goes through RegisterCommandGroup and AddCommand,
    // duplicates in the stream throw MessageException.
    this.DiscardLoadedData();
    int num1 = StreamHelper.ReadShort(stream);
    for (int index1 = 0; index1 < num1; ++index1)
    {
      string commandGroup = StreamHelper.ReadString(stream);
      Guid moduleId = StreamHelper.ReadGuid(stream);
      this.RegisterCommandGroup(commandGroup, moduleId);
      int num2 = StreamHelper.ReadShort(stream);
      for (int index2 = 0; index2 < num2; ++index2)
      {
        string commandName = StreamHelper.ReadString(stream);
        string displayText = StreamHelper.ReadString(stream);
        string toolTipText = StreamHelper.ReadString(stream);
        string category = StreamHelper.ReadString(stream);
        int imageId = StreamHelper.ReadInt(stream);
        CommandBehaviour behavior = (CommandBehaviour) StreamHelper.ReadInt(stream);
        ((CommandInfo2) this.AddCommand(commandName, commandGroup, category, displayText, toolTipText, imageId, behavior)).SetIconStream(StreamHelper.ReadStream(stream));
      }
    }
  }

  /// <inheritdoc/>
  public void SaveToCache(System.IO.Stream stream)
  {
    // Mirrors LoadFromCache field for field. The current Text and ToolTip are written and are read
    // back as the display and tooltip text.
    ICollection values1 = (ICollection) this.commandGroups.Values;
    StreamHelper.WriteShort(stream, values1.Count);
    foreach (CommandGroup group in (IEnumerable) values1)
    {
      StreamHelper.WriteString(stream, group.GetName());
      StreamHelper.WriteGuid(stream, group.GetGuid());
      ICollection values2 = (ICollection) group.GetCommands().Values;
      StreamHelper.WriteShort(stream, values2.Count);
      foreach (CommandInfo2 command in (IEnumerable) values2)
      {
        StreamHelper.WriteString(stream, command.Name);
        StreamHelper.WriteString(stream, command.Text);
        StreamHelper.WriteString(stream, command.ToolTip);
        StreamHelper.WriteString(stream, command.Category);
        StreamHelper.WriteInt(stream, command.ImageId);
        StreamHelper.WriteInt(stream, (int) command.Behaviour);
        StreamHelper.WriteImage(stream, command.Icon);
      }
    }
  }

  #endregion

  /// <inheritdoc/>
  void IFilterCommands.AddCommandsFilter(ICommandTarget target)
  {
    // Insert at the front so newer filters take precedence over older ones.
    this.filterTargets.Insert(0, target);
  }

  /// <inheritdoc/>
  void IFilterCommands.RemoveCommandsFilter(ICommandTarget target)
  {
    this.filterTargets.Remove(target);
  }

  /// <summary>
  /// Static, so it is shared by every registry instance and reused across calls.
  /// </summary>
  private static List<CommandRegistryEntry> targetChain = new List<CommandRegistryEntry>(5);

  /// <summary>
  /// Pairs a target with where it came from; UpdateWithChain reads Source for its skip rule.
  /// </summary>
  internal struct CommandRegistryEntry
  {
    public ICommandTarget Target;
    public TargetSource Source;

    public CommandRegistryEntry(ICommandTarget target, TargetSource source)
    {
      this.Target = target;
      this.Source = source;
    }
  }

  /// <summary>
  /// Only Window and Document change UpdateWithChain's behaviour; Module and Chain are treated
  /// alike.
  /// </summary>
  internal enum TargetSource
  {
    Window = 0,
    Document = 1,
    Module = 2,
    Chain = 3,
  }
}
