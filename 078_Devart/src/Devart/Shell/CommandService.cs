/*
 * Keeps a registry of named command groups, each tied to a module id, and routes command
 * invocation and state updates through a chain of command targets. RegisterCommandGroup must come
 * before AddCommand for that group, since commands are stored inside their CommandGroup and every
 * lookup goes by group first, then by command name. Each call builds a chain with the filters
 * first, then targets from the dialog owner or the active tool or document window, and the group's
 * module last. The first target that returns OK ends the walk. SaveToCache and LoadFromCache write
 * and read the same group and command layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.Utils;

namespace Devart.Shell
{
  internal class CommandService: ICommandService, ICommandTarget, ICacheable, IFilterCommands
  {
    /// <summary>
    /// Tags each chain entry with where it came from; UpdateCommand uses ActiveWindow and
    /// ActiveDocument to skip document targets once a window target has answered.
    /// </summary>
    internal enum CommandTargetType
    {
      ActiveWindow,
      ActiveDocument,
      Module,
      Filter
    }

    /// <summary>
    /// Pairs a target with its origin so the chain can be filtered by origin without type checks on
    /// the target itself.
    /// </summary>
    internal struct CommandTargetListEntry
    {
      public ICommandTarget Instance;
      public CommandTargetType Type;
      public CommandTargetListEntry(ICommandTarget instance, CommandTargetType type)
      {
        Instance = instance;
        Type = type;
      }
    }

    /// <summary>
    /// Maps a group name to its CommandGroup; names are unique because RegisterCommandGroup throws
    /// on a repeat.
    /// </summary>
    private Hashtable commandGroups = new Hashtable();
    /// <summary>
    /// Filters registered through IFilterCommands; they head every target chain built by
    /// GetCommandTargetChain.
    /// </summary>
    private IList<ICommandTarget> commandFilters = new List<ICommandTarget>(2);

    public CommandService()
    {
    }

    /// <summary>
    /// Flattens the commands of every group into a new list; the order follows Hashtable
    /// enumeration, not registration order.
    /// </summary>
    internal IList<ICommand> GetCommandList()
    {
      List<ICommand> commands = new List<ICommand>();
      foreach (CommandGroup cmdGroup in commandGroups.Values)
      {
        foreach (Command cmd in cmdGroup.Commands.Values)
        {
          commands.Add(cmd);
        }
      }
      return commands;
    }

    /// <summary>
    /// Returns null when the group is unknown, when its module is not loaded and loadModule is
    /// false, or when the module does not implement ICommandTarget. Invoke passes true so the
    /// module is loaded on demand; update passes false so refreshing UI state does not load
    /// modules.
    /// </summary>
    protected ICommandTarget GetTargetByGroup(string commandGroup, bool loadModule)
    {
      ICommandTarget result = null;
      CommandGroup group = commandGroups[commandGroup] as CommandGroup;
      if(group != null)
      {
        IModule module = null;
        if (ServiceManager.Modules.IsModuleLoaded(group.ModuleId) || loadModule)
          module = ServiceManager.Modules.LoadModule(group.ModuleId);
        result = module as ICommandTarget;
      }
      return result;
    }

    /// <summary>
    /// This list is static and cleared on every call; each caller gets back its own copy of the
    /// chain.
    /// </summary>
    static List<CommandTargetListEntry> commandTargetList = new List<CommandTargetListEntry>(5);

    /// <summary>
    /// Builds the chain as filters, then window targets, then the module. Example: with one filter
    /// and an active document window whose document and view control are targets, the chain is
    /// filter, document, view control, module.
    /// </summary>
    internal IList<CommandTargetListEntry> GetCommandTargetChain(string commandGroup, bool loadModule)
    {
      commandTargetList.Clear();
      for (int i = 0; i < commandFilters.Count; i++)
        commandTargetList.Add(new CommandTargetListEntry(
          commandFilters[i], CommandTargetType.Filter));
      {
        ICommandTarget ctarget;
        IWindow window;

        IWin32Window mainWindow = ServiceManager.Windows.DialogOwner;
        // When the dialog owner is not the main window, only that owner is consulted for window
        // targets, and tool and document windows are ignored.
        if (mainWindow.Handle != ServiceManager.MainWindow.Handle)
        {
          ctarget = mainWindow as ICommandTarget;
          if (ctarget != null)
            commandTargetList.Add(new CommandTargetListEntry(
              ctarget, CommandTargetType.ActiveWindow));
        }
        else
        {
          window = ServiceManager.Windows.ActiveWindow;
          IToolWindow toolWindow = window as IToolWindow;
          if (toolWindow != null)
          {
            // Until the tool window's control is created, neither the tool window nor the document
            // window adds any target.
            if (toolWindow.IsControlCreated)
            {
              ctarget = toolWindow.HostedControl as ICommandTarget;
              if (ctarget != null)
                commandTargetList.Add(new CommandTargetListEntry(
                  ctarget, CommandTargetType.ActiveWindow));

              // For groups other than "Standard", the active document window behind the tool
              // window is added too, typed ActiveDocument so UpdateCommand can skip it once the
              // tool window's control has answered.
              if (commandGroup != "Standard")
              {
                IDocumentWindow docWindow = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
                if (docWindow != null)
                {
                  ctarget = docWindow.Document as ICommandTarget;
                  if (ctarget != null)
                    commandTargetList.Add(new CommandTargetListEntry(
                      ctarget, CommandTargetType.ActiveDocument));

                  IDocumentView view = docWindow.ActiveView;
                  if (view != null)
                  {
                    ctarget = view.Control as ICommandTarget;
                    if (ctarget != null)
                      commandTargetList.Add(new CommandTargetListEntry(
                        ctarget, CommandTargetType.ActiveDocument));
                  }
                }
              }
            }
          }
          else
          {
            // Here the document window is itself the active window, so its targets are typed
            // ActiveWindow and are never skipped.
            IDocumentWindow docWindow = window as IDocumentWindow;
            if (docWindow != null)
            {
              ctarget = docWindow.Document as ICommandTarget;
              if (ctarget != null)
                commandTargetList.Add(new CommandTargetListEntry(
                  ctarget, CommandTargetType.ActiveWindow));

              IDocumentView view = docWindow.ActiveView;
              if (view != null)
              {
                ctarget = view.Control as ICommandTarget;
                if (ctarget != null)
                  commandTargetList.Add(new CommandTargetListEntry(
                    ctarget, CommandTargetType.ActiveWindow));
              }
            }
          }
        }
      }
      {
        // The module comes last, so it only gets a command that no filter or window target
        // returned OK for.
        ICommandTarget module = GetTargetByGroup(commandGroup, loadModule);
        if (module != null)
          commandTargetList.Add(new CommandTargetListEntry(
            module, CommandTargetType.Module));
      }
      // A copy is returned because callers remove entries from it, while the static list is
      // cleared and reused on the next call.
      return new List<CommandTargetListEntry>(commandTargetList);

    }

    #region ICommandService Members

    public string ShortcutContext
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Throws MessageException when the group is not registered or already holds a command with
    /// this name. The ListType flag selects ListCommand, which adds items and a selected index.
    /// </summary>
    public ICommand AddCommand(string commandName, string commandGroup, string category, string displayText,
      string toolTipText, int imageId, CommandBehaviour behavior)
    {
      CommandGroup group = commandGroups[commandGroup] as CommandGroup;
      if (group == null)
        throw new MessageException(String.Format(
          CultureInfo.CurrentCulture, "Unknown command group \"{0}\"", commandGroup));
      if (group.FindCommand(commandName) != null)
        throw new MessageException(String.Format(CultureInfo.CurrentCulture,
          "Command group \"{0}\" already contains command \"{1}\"", commandGroup, commandName));

      Command command;
      if ((behavior & CommandBehaviour.ListType) > 0)
        command = new ListCommand(commandName, commandGroup, category, displayText, toolTipText,
          imageId, behavior);
      else
        command = new Command(commandName, commandGroup, category, displayText,
          toolTipText, imageId, behavior);

      group.AddCommand(command);
      return command;
    }

    /// <summary>
    /// Returns false for null, an unknown group, or when the entry registered under that name is a
    /// different instance; only an exact reference match is removed.
    /// </summary>
    public bool RemoveCommand(ICommand command)
    {
      if (command == null)
        return false;
      CommandGroup group = commandGroups[command.Group] as CommandGroup;
      if (group == null)
        return false;
      if (group.Commands[command.Name] != command)
        return false;
      group.Commands.Remove(command.Name);
      return true;
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      throw new InvalidOperationException(); // will be obsolete in future
    }

    /// <summary>
    /// NotSupported means the group is unknown; Unknown means the group exists but has no such
    /// command.
    /// </summary>
    public CommandStatus InvokeCommand(string commandName, string commandGroup, object instance)
    { 
      CommandGroup group = commandGroups[commandGroup] as CommandGroup;
      if (group == null)
        return CommandStatus.NotSupported; // COMMAND_E_NOTSUPPORTED;

      ICommand command = group.FindCommand(commandName);
      if (command != null)
        return InvokeCommand(command, instance);
      else
        return CommandStatus.Unknown;
    }

    /// <summary>
    /// The caller's targets become Filter entries, so none are skipped as document targets; the
    /// active windows and the module are not consulted.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, object instance, IEnumerable<ICommandTarget> commandTargetChain)
    {
      if (command == null)
        return CommandStatus.NotSupported; // COMMAND_E_NOTSUPPORTED;
      if (commandTargetChain == null)
        throw new ArgumentNullException("commandTargetChain");
      IList<CommandTargetListEntry> advancedChain = new List<CommandTargetListEntry>();
      foreach (ICommandTarget target in commandTargetChain)
        advancedChain.Add(new CommandTargetListEntry(target, CommandTargetType.Filter));
      return InvokeCommand(command, instance, advancedChain);
    }

    /// <summary>
    /// Builds the chain with loadModule true, so invoking a command can load its module.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      if (command == null)
        return CommandStatus.NotSupported; // COMMAND_E_NOTSUPPORTED;
      IList<CommandTargetListEntry> commandTargetChain = 
        GetCommandTargetChain(command.Group, true);
      return InvokeCommand(command, instance, commandTargetChain);
    }

    /// <summary>
    /// Non-list commands are first updated with removal on, which drops every target before the one
    /// that returned OK, so the invoke loop starts at that target. List commands skip the update
    /// and are forced enabled. If the update leaves the command disabled, its status is returned
    /// and no target is invoked; an empty chain for a list command yields NotSupported.
    /// </summary>
    internal CommandStatus InvokeCommand(ICommand command, object instance, IList<CommandTargetListEntry> commandTargetChain)
    {
      CommandStatus status = CommandStatus.NotSupported; // COMMAND_E_NOTSUPPORTED
      if ((command.Behaviour & CommandBehaviour.ListType) == 0)
        status = UpdateCommand(command, instance, commandTargetChain, true);
      else
        command.Enabled = true;
      if (command.Enabled)
      {
        for (int i = 0; i < commandTargetChain.Count; i++)
        {
          status = commandTargetChain[i].Instance.InvokeCommand(command, instance);
          if (status == CommandStatus.OK)
            break;
        }
      }
      return status;
    }

    /// <summary>
    /// A null or unknown name or group makes FindCommand return null, which yields Unknown.
    /// </summary>
    public CommandStatus UpdateCommand(string commandName, string commandGroup, object instance)
    {
      return UpdateCommand(FindCommand(commandName, commandGroup), instance);
    }

    /// <summary>
    /// Uses loadModule false, so a module that is not loaded yet is left out of the chain.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      CommandStatus status = CommandStatus.Unknown; //(int)COMMAND_E_UNKNOWNGROUP
      if (command != null)
        return UpdateCommand(command, instance, GetCommandTargetChain(command.Group, false), false);
      return status;
    }
  
    public CommandStatus UpdateCommand(ICommand command, object instance, IEnumerable<ICommandTarget> commandTargetChain)
    {
      if (command == null)
        return CommandStatus.NotSupported; //COMMAND_E_NOTSUPPORTED
      if (commandTargetChain == null)
        throw new ArgumentNullException("commandTargetChain");
      List<CommandTargetListEntry> advancedChain = new List<CommandTargetListEntry>();
      foreach (ICommandTarget target in commandTargetChain)
        advancedChain.Add(new CommandTargetListEntry(target, CommandTargetType.Filter));
      return UpdateCommand(command, instance, advancedChain, false);
    }

    /// <summary>
    /// Resets state from the flags first: Enabled and Visible follow Disabled and Hidden, and with
    /// DynamicText the tooltip and, for non-list commands, the text return to their defaults.
    /// Targets then only change what differs. Setting Enabled to false on a Command also clears
    /// Checked. Targets are asked in order until one returns OK.
    /// </summary>
    internal CommandStatus UpdateCommand(ICommand command, object instance, 
      IList<CommandTargetListEntry> commandTargetChain, bool removeUnhandledCommandTargets)
    {
      command.Enabled = (command.Behaviour & CommandBehaviour.Disabled) == 0;
      command.Visible = (command.Behaviour & CommandBehaviour.Hidden) == 0;
      if ((command.Behaviour & CommandBehaviour.DynamicText) != 0)
      {
        Command cmd = command as Command;
        if (cmd != null)
        {
          if ((cmd.Behaviour & CommandBehaviour.ListType) == 0)
            cmd.Text = cmd.DefaultText;
          cmd.ToolTip = cmd.DefaultToolTip;
        }
      }
      // Set once an ActiveWindow target returns a status other than OK or NotSupported; later
      // ActiveDocument entries are then skipped. Example without removal: tool control returns
      // Unknown, so the document and view entries are skipped and the module is asked next.
      bool chainHasActiveDocument = false;
      CommandStatus status = CommandStatus.Unknown;
      for (int i = 0; i < commandTargetChain.Count; i++)
      {
        if (chainHasActiveDocument && 
          commandTargetChain[i].Type == CommandTargetType.ActiveDocument)
          continue;
        status = commandTargetChain[i].Instance.UpdateCommand(command, instance);
        if (status == CommandStatus.OK)
          break;
        // With removal on, every non-OK target is dropped; otherwise only NotSupported ones are.
        // Stepping the index back keeps the entry that shifted into slot i from being skipped.
        if (removeUnhandledCommandTargets || status == CommandStatus.NotSupported)
        {
          commandTargetChain.RemoveAt(i);
          i--;
        }
        else
          chainHasActiveDocument = chainHasActiveDocument || 
            (commandTargetChain[i].Type == CommandTargetType.ActiveWindow);
      }
      return status;
    }

    /// <summary>
    /// The null guard is needed because a Hashtable lookup throws on a null key.
    /// </summary>
    public ICommand FindCommand(string commandName, string commandGroup)
    {
      if (commandGroup == null || commandName == null)
        return null;
      CommandGroup group = commandGroups[commandGroup] as CommandGroup;
      if (group != null)
        return group.FindCommand(commandName);
      return null;
    }

    #endregion
    #region IClientCommandService Members

    /// <summary>
    /// Binds a group name to the module that handles its commands; a repeated name throws
    /// MessageException.
    /// </summary>
    public void RegisterCommandGroup(string commandGroup, Guid moduleId)
    {
      if (commandGroups.ContainsKey(commandGroup))
        throw new MessageException(
          string.Format(CultureInfo.CurrentCulture, "Command group {0} already registered.", commandGroup));
      commandGroups.Add(commandGroup, new CommandGroup(commandGroup, moduleId));
    }

    #endregion
    #region ICacheableComponent Members

    public void Unload()
    {
      DiscardLoadedData();
    }

    /// <summary>
    /// Disposes each group's commands, releasing their icons and icon streams, but leaves the
    /// groups registered; LoadFromCache clears them afterwards.
    /// </summary>
    public void DiscardLoadedData()
    {
      if (commandGroups != null)
        foreach (CommandGroup cg in commandGroups.Values)
          cg.Dispose();
    }

    /// <summary>
    /// Reads a short group count, then for each group its name, module id and a short command
    /// count, then for each command its name, text, tooltip, category, image id, behaviour flags
    /// and icon stream, field for field as SaveToCache writes them. Entries go through
    /// RegisterCommandGroup and AddCommand, so a repeated name in the stream throws.
    /// </summary>
    public void LoadFromCache(Stream stream)
    {
      DiscardLoadedData();
      commandGroups.Clear();
      int count = StreamHelper.ReadShort(stream);
      for (int i = 0; i < count; i++)
      {
        string commandGroup = StreamHelper.ReadString(stream);
        Guid moduleId = StreamHelper.ReadGuid(stream);
        RegisterCommandGroup(commandGroup, moduleId);
        int count2 = StreamHelper.ReadShort(stream);
        for (int j = 0; j < count2; j++)
        {
          string commandName = StreamHelper.ReadString(stream);
          string displayText = StreamHelper.ReadString(stream);
          string toolTipText = StreamHelper.ReadString(stream);
          string category = StreamHelper.ReadString(stream);
          int imageID = StreamHelper.ReadInt(stream);
          CommandBehaviour behavior = (CommandBehaviour)StreamHelper.ReadInt(stream);
          Command command = (Command)AddCommand(commandName, commandGroup, category, displayText, toolTipText,
            imageID, behavior);
          // The icon stays as raw bytes until Command.Icon is first read, which decodes it at that
          // point.
          command.IconMemoryStream = StreamHelper.ReadStream(stream);
        }
      }
    }

    /// <summary>
    /// Saves the current text and tooltip, which become the defaults on load. An empty tooltip is
    /// saved as the text without ampersands, so "&amp;Open" with "" is saved as "Open".
    /// </summary>
    public void SaveToCache(Stream stream)
    {
      ICollection commandGroups = this.commandGroups.Values;
      StreamHelper.WriteShort(stream, commandGroups.Count);
      foreach (CommandGroup commandGroup in commandGroups)
      {
        StreamHelper.WriteString(stream, commandGroup.Name);
        StreamHelper.WriteGuid(stream, commandGroup.ModuleId);
        ICollection commands = commandGroup.Commands.Values;
        StreamHelper.WriteShort(stream, commands.Count);
        foreach (Command command in commands)
        {
          StreamHelper.WriteString(stream, command.Name);
          StreamHelper.WriteString(stream, command.Text);
          StreamHelper.WriteString(stream, command.ToolTip);
          StreamHelper.WriteString(stream, command.Category);
          StreamHelper.WriteInt(stream, command.ImageId);
          StreamHelper.WriteInt(stream, (int)command.Behaviour);
          // Reading Icon may decode a pending stream, or fetch the image from
          // ServiceManager.Images when ImageId is not negative.
          StreamHelper.WriteImage(stream, command.Icon);
        }
      }
    }

    #endregion
    #region IFilterCommands Members

    /// <summary>
    /// Inserting at the front means the latest filter sees each command before earlier filters do.
    /// </summary>
    void IFilterCommands.AddCommandsFilter(ICommandTarget target)
    {
      commandFilters.Insert(0, target);
    }

    void IFilterCommands.RemoveCommandsFilter(ICommandTarget target)
    {
      commandFilters.Remove(target);
    }

    #endregion
  }
}
