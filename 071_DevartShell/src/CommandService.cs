/*
 * Registers command groups, each tied to a module id, and the commands in them. It routes update
 * and invoke requests along a chain of command targets, stopping at the first one that reports
 * StatusHandled. The chain is built per request: registered filters come first, then targets found
 * from the dialog, the focused control or the active tool or document window, and finally the
 * module that owns the group. Between BeginUpdate and EndUpdate, added and removed commands are
 * queued and applied only when the nesting count returns to zero. SaveToCache and LoadFromCache
 * write and read groups and commands in the same field order, so the two must change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Studio;
using Devart.Common;
using id = Devart.Shell.Resources.IDString;

namespace Devart.Shell
{
  internal class CommandService: ILazyCommandService,
    ICommandTarget, ICommandServiceEx, ICacheable, IFilterCommands
  {
    /// <summary>
    /// Nesting depth of BeginUpdate calls; while it is above zero, AddCommand and RemoveCommand
    /// only queue their work.
    /// </summary>
    private int updateCount;
    /// <summary>
    /// Maps group name to CommandGroup; every command must belong to a group registered here.
    /// </summary>
    private Hashtable commandGroups = new Hashtable();
    private List<Command> tempCommands = new List<Command>();
    private List<Command> tempCommandsToRemove = new List<Command>();
    /// <summary>
    /// AddCommandsFilter inserts at index 0, so the filter added last is asked first.
    /// </summary>
    private IList<ICommandTarget> commandFilters = new List<ICommandTarget>(2);

    public CommandService()
    {
    }

    private bool IsUpdating
    {
      get
      {
        return updateCount > 0;
      }
    }


    /// <summary>
    /// Flattens all registered commands; commands still queued by an open update batch are not
    /// included.
    /// </summary>
    internal IList<ICommand> GetCommandList()
    {
      List<ICommand> commands = new List<ICommand>();
      foreach (CommandGroup cmdGroup in commandGroups.Values)
        foreach (Command cmd in cmdGroup.Commands.Values)
          commands.Add(cmd);

      return commands;
    }

    /// <summary>
    /// Returns the group's module as a command target. The module is loaded only when it is already
    /// loaded or loadModule is true. An unknown group, or a module that is not an ICommandTarget,
    /// yields null. A load failure is logged with the group and module id and then rethrown.
    /// </summary>
    protected ICommandTarget GetTargetByGroup(string commandGroup, bool loadModule)
    {
      ICommandTarget result = null;
      CommandGroup cmdGroup = commandGroups[commandGroup] as CommandGroup;
      if (cmdGroup != null)
      {
        try
        {
          IModule humble = null;
          if (ServiceManager.Modules.IsModuleLoaded(cmdGroup.ModuleId) || loadModule)
          {
            humble = (IModule)ServiceManager.Modules.LoadModule(cmdGroup.ModuleId);
          }
          result = humble as ICommandTarget;
        }
        catch (Exception e)
        {
          Tracer.WriteLine(string.Format("cmdGroup: {0}, moduleId:{1}", commandGroup, cmdGroup.ModuleId));
          Tracer.WriteException(e);
          throw;
        }
      }

      return result;
    }

    /// <summary>
    /// Builds the target list in asking order. Filters come first, tagged Filter. Next come entries
    /// from a shown dialog, the focused control, or the active window and document, followed by an
    /// entry for the group's module. The Type tags later let UpdateCommand decide which entries it
    /// may skip.
    /// </summary>
    private IList<ICommandTargetItem> GetCommandTargetChain(string commandGroup, bool loadModule)
    {
      ICommandTarget comandTarget;
      List<ICommandTargetItem> result = new List<ICommandTargetItem>(5);
      for (int i = 0; i < commandFilters.Count; i++)
        result.Add(new CommandTargetListEntry(commandFilters[i], CommandTargetType.Filter));

      IWin32Window dialogOwner = ServiceManager.Windows.DialogOwner;
      if (dialogOwner.Handle != ServiceManager.MainWindow.Handle)
      {
        // Asked for command when dialog is shown
        comandTarget = dialogOwner as ICommandTarget;
        if (comandTarget == null)
        {

          // Ask focused control whether it is command target
          Control c = Control.FromHandle(UnsafeNativeMethods.GetFocus());
          do
          {
            comandTarget = c as ICommandTarget;
            if (c != null)
              c = c.Parent;
          }
          while (comandTarget == null && c != null);
        }

        if (comandTarget != null)
          result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Current));
      }
      else
      {
        IWindow activeWindow = ServiceManager.Windows.ActiveWindow;
        IToolWindow toolWindow = activeWindow as IToolWindow;
        bool requestIsLocal = true;
        if (ServiceManager.Shell.IdeType == IdeType.ShellInternal && UpdateHelper.IsShellRegistered(ServiceManager.Shell.ProductInfo))
        {
          // When another process owns the foreground window, only the focused control is
          // considered. If it is a syntax edit control, its parent editor is added as a Filter
          // entry.
          int processId = 0;
          UnsafeNativeMethods.GetWindowThreadProcessId(UnsafeNativeMethods.GetForegroundWindow(), ref processId);
          requestIsLocal = (processId == System.Diagnostics.Process.GetCurrentProcess().Id);
          if (!requestIsLocal)
          {
            Control c = Control.FromHandle(UnsafeNativeMethods.GetFocus());
            comandTarget = c as ICommandTarget;
            if (comandTarget == null)
            { 
              ICustomSyntaxEdit iCustomSyntaxEdit = c as ICustomSyntaxEdit;
              if (iCustomSyntaxEdit != null)
              {
                comandTarget = iCustomSyntaxEdit.ParentEditor;
                if (comandTarget != null)
                  result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Filter));
              }
            }
          }
        }
        if (requestIsLocal)
        {
          if (toolWindow != null)
          {
            if (toolWindow.IsControlCreated)
            {
              comandTarget = toolWindow.HostedControl as ICommandTarget;
              if (comandTarget != null)
                result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Current));

              // For groups other than the standard one, the active document and its view are
              // queued behind the tool window's control, tagged Document.
              if (commandGroup != StdCommandButtonSets.StandardCommand)
              {
                IDocumentWindow activeDocWindow = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
                if (activeDocWindow != null)
                {
                  comandTarget = activeDocWindow.Document as ICommandTarget;

                  // for internal shell project is command target,
                  // it means that project comands are delegated to documents
                  // notworking for command groups while project handles it's own commands
                  if (comandTarget != null)
                    result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Document));

                  IDocumentView activeView = activeDocWindow.ActiveView;
                  if (activeView != null)
                  {
                    comandTarget = activeView.Control as ICommandTarget;
                    if (comandTarget != null)
                      result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Document));
                  }
                }
              }
            }
          }
          else
          {
            IDocumentWindow docWindow = activeWindow as IDocumentWindow;
            if (docWindow != null)
            {
              comandTarget = docWindow.Document as ICommandTarget;
              if (comandTarget != null)
                result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Current));

              IDocumentView docActiveView = docWindow.ActiveView;
              if (docActiveView != null)
              {
                comandTarget = docActiveView.Control as ICommandTarget;
                if (comandTarget != null)
                  result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Current));
              }

              // A studio document window's CommandTargetControl is added without a null check,
              // unlike the entries above.
              StudioDocumentWindow studioDocWindow = docWindow as StudioDocumentWindow;
              if (studioDocWindow != null)
              {
                comandTarget = studioDocWindow.CommandTargetControl;
                result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Current));
              }
            }
          }
        }
      }
      // Added last, so the owning module answers only after every window-based target has
      // declined.
      comandTarget = GetTargetByGroup(commandGroup, loadModule);
      if (comandTarget != null)
        result.Add(new CommandTargetListEntry(comandTarget, CommandTargetType.Group));

      return result;
    }

    /// <summary>
    /// Throws MessageException if the group is not registered or already holds a command with that
    /// name.
    /// </summary>
    private void AddCommandToGroup(Command command)
    {
      CommandGroup cmdGroup = commandGroups[command.Group] as CommandGroup;
      if (cmdGroup == null)
        throw new MessageException(string.Format(CultureInfo.CurrentCulture, "Unknown command group \"{0}\"", command.Group));

      ICommand oldCmd = cmdGroup.FindCommand(command.Name);
      if (oldCmd != null)
      {
        throw new MessageException(string.Format(CultureInfo.CurrentCulture, "Command group \"{0}\" already contains command \"{1}\"", command.Group, command.Name));
      }

      cmdGroup.AddCommand(command);
    }

    #region ICommandService Members

    public string ShortcutContext
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// The ListType flag selects ListCommand. During an update batch the command is queued, so the
    /// unknown-group and duplicate checks are deferred to EndUpdate.
    /// </summary>
    public ICommand AddCommand(string commandName, string commandGroup, string category, string displayText,
      string toolTipText, int imageId, CommandBehaviour behavior)
    {
      Command cmd;
      if ((behavior & CommandBehaviour.ListType) > 0)
      {
        cmd = new ListCommand(commandName, commandGroup, category, displayText,
          toolTipText, imageId, behavior);
      }
      else
      {
        cmd = new Command(commandName, commandGroup, category, displayText,
          toolTipText, imageId, behavior);
      }

      if (IsUpdating)
        tempCommands.Add(cmd);
      else
        AddCommandToGroup(cmd);
      return cmd;
    }

    /// <summary>
    /// Outside a batch, the command is removed only if the group holds this exact instance under
    /// its name. Inside a batch, true is returned as soon as the command is queued.
    /// </summary>
    public bool RemoveCommand(ICommand command)
    {
      if (command == null)
        return false;

      if (updateCount > 0)
      {
        tempCommandsToRemove.Add((Command)command);
        return true;
      }

      CommandGroup cmdGroup = commandGroups[command.Group] as CommandGroup;
      if (cmdGroup == null)
        return false;

      if (cmdGroup.Commands[command.Name] != command)
        return false;

      cmdGroup.Commands.Remove(command.Name);

      return true;
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Returns StatusDelegated for an unknown group and StatusNotHandled for an unknown command.
    /// Only registered commands are searched, not queued ones.
    /// </summary>
    public CommandStatus InvokeCommand(
      string commandName, string commandGroup, Object instance)
    {
      CommandGroup cmdGroup = commandGroups[commandGroup] as CommandGroup;
      if (cmdGroup == null)
        return CommandStatus.StatusDelegated;

      ICommand command = cmdGroup.FindCommand(commandName);
      if (command != null)
        return InvokeCommand(command, instance);
      else
        return CommandStatus.StatusNotHandled;
    }

    /// <summary>
    /// Every caller-supplied target is tagged Filter, so none of them causes Document entries to be
    /// skipped.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, Object instance, IEnumerable<ICommandTarget> commandTargetChain)
    {
      if (command == null)
        return CommandStatus.StatusDelegated;

      if (commandTargetChain == null)
        throw new ArgumentNullException("commandTargetChain");

      IList<ICommandTargetItem> list = new List<ICommandTargetItem>();
      foreach (ICommandTarget target in commandTargetChain)
        list.Add(new CommandTargetListEntry(target, CommandTargetType.Filter));

      return InvokeCommand(command, instance, list);
    }

    /// <summary>
    /// Builds the chain with loadModule set to true, so invoking a command may load the group's
    /// module.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, Object instance)
    {
      if (command == null)
        return CommandStatus.StatusDelegated;

      IList<ICommandTargetItem> commandTargetChain = GetCommandTargetChain(command.Group, true);
      return InvokeCommand(command, instance, commandTargetChain);
    }
    #endregion

    #region ICommandTarget Members

    /// <summary>
    /// Non-list commands first run the update pass in pruning mode, which removes every target
    /// before the one that handles the update. For example, with a chain of F, C and G, F returns
    /// NotHandled and is removed. C returns Handled, so the invoke loop asks C and then G. List
    /// commands skip the update pass and are forced enabled. A disabled command is not invoked, and
    /// the update result is returned.
    /// </summary>
    internal CommandStatus InvokeCommand(ICommand command, Object instance, IList<ICommandTargetItem> commandTargetChain)
    {
      CommandStatus result = CommandStatus.StatusDelegated;

      if ((command.Behaviour & CommandBehaviour.ListType) == 0)
        result = UpdateCommand(command, instance, commandTargetChain, true);
      else
        command.Enabled = true;

      if (command.Enabled)
      {
        for (int i = 0; i < commandTargetChain.Count; i++)
        {
          result = commandTargetChain[i].Instance.InvokeCommand(command, instance);
          if (result == CommandStatus.StatusHandled)
            break;
        }
      }

      return result;
    }

    #endregion
    #region ICommandServiceEx Members

    /// <summary>
    /// Builds the chain without loading modules, so a group whose module is not loaded contributes
    /// no target. A null command yields StatusNotHandled.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, Object instance)
    {
      CommandStatus result = CommandStatus.StatusNotHandled;
      if (command != null)
        result = UpdateCommand(command, instance, GetCommandTargetChain(command.Group, false), false);
      
      return result;
    }

    /// <summary>
    /// Sets the three flags directly and always reports StatusHandled.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, bool visible, bool enabled, bool @checked)
    {
      command.Visible = visible;
      command.Enabled = enabled;
      command.Checked = @checked;

      return CommandStatus.StatusHandled;
    }

    #endregion
    #region ILazyCommandService Members
    #region ICommandServiceEx Members
    IList<ICommandTargetItem> ICommandServiceEx.GetCommandTargetChain(string commandGroup)
    {
      return GetCommandTargetChain(commandGroup, false); 
    }

    CommandStatus ICommandServiceEx.UpdateCommand(ICommand command, IList<ICommandTargetItem> commandTargetChain)
    {
      // Runs the update pass without pruning and with a null instance.
      return UpdateCommand(command, null, commandTargetChain, false); 
    }
    #endregion ICommandServiceEx Members

    /// <summary>
    /// An unknown name makes FindCommand return null, and the overload it calls answers
    /// StatusNotHandled.
    /// </summary>
    public CommandStatus UpdateCommand(string commandName, string commandGroup, Object instance)
    {
      return UpdateCommand(FindCommand(commandName, commandGroup), instance);
    }

    public CommandStatus UpdateCommand(ICommand command, Object instance, IEnumerable<ICommandTarget> commandTargetChain)
    {
      if (command == null)
        return CommandStatus.StatusDelegated;

      if (commandTargetChain == null)
        throw new ArgumentNullException("commandTargetChain");

      IList<ICommandTargetItem> list = new List<ICommandTargetItem>();
      foreach (ICommandTarget target in commandTargetChain)
        list.Add(new CommandTargetListEntry(target, CommandTargetType.Filter));

      return UpdateCommand(command, instance, list, false);
    }



    /// <summary>
    /// Resets Enabled and Visible from the Always flags, and optionally resets text and tooltip,
    /// before any target sees the command. The chain list is changed in place.
    /// </summary>
    internal CommandStatus UpdateCommand(ICommand command, Object instance, IList<ICommandTargetItem> commandTargetChain, bool removeUnhandledCommandTargets)
    {
      command.Enabled = (command.Behaviour & CommandBehaviour.AlwaysDisabled) == 0;
      command.Visible = (command.Behaviour & CommandBehaviour.AlwaysInvisible) == 0;

      // List commands keep their text; only their tooltip returns to the default.
      if ((command.Behaviour & CommandBehaviour.ResetTextOnUpdate) != 0 && command is Command)
      {
        Command cmd = (Command)command;
        if ((cmd.Behaviour & CommandBehaviour.ListType) == 0)
          cmd.Text = cmd.DefaultText;
        cmd.ToolTip = cmd.DefaultToolTip;
      }

      bool skipFilters = false;
      CommandStatus result = CommandStatus.StatusNotHandled;
      for (int i = 0; i < commandTargetChain.Count; i++)
      {
        // Once a Current target has answered without handling, Document entries are skipped. For
        // example, with a chain of C, D and G, C returns NotHandled, D is skipped and G is asked.
        if (!skipFilters || commandTargetChain[i].Type != CommandTargetType.Document)
        {
          result = commandTargetChain[i].Instance.UpdateCommand(command, instance);
          if (result == CommandStatus.StatusHandled)
            break;

          // Entries that return NotSupported are always dropped. In pruning mode every unhandled
          // entry is dropped, and i-- keeps the index on the next entry.
          if (removeUnhandledCommandTargets || result == CommandStatus.StatusNotSupported)
          {
            commandTargetChain.RemoveAt(i);
            i--;
          }
          else
          {
            skipFilters = skipFilters || commandTargetChain[i].Type == CommandTargetType.Current;
          }
        }
      }
      // Holds the last answer, or StatusNotHandled if no target was asked.
      return result;
    }

    /// <summary>
    /// Null arguments give null. Registered commands are searched first, and queued commands are
    /// searched only while a batch is open.
    /// </summary>
    public ICommand FindCommand(string commandName, string commandGroup)
    {
      if (commandGroup == null || commandName == null)
        return null;

      CommandGroup cmdGroup = commandGroups[commandGroup] as CommandGroup;
      if (cmdGroup != null)
      {
        ICommand result = cmdGroup.FindCommand(commandName);
        if (result != null)
          return result;
      }

      if (updateCount > 0)
      {
        foreach (Command cmd in tempCommands)
          if (cmd.Group == commandGroup && cmd.Name == commandName)
            return cmd;
      }

      return null;
    }

    /// <summary>
    /// A duplicate group name throws; the module id is stored for later lookup by GetTargetByGroup.
    /// </summary>
    public void RegisterCommandGroup(string commandGroup, Guid moduleId)
    {
      if (commandGroups.ContainsKey(commandGroup))
        throw new MessageException(string.Format(CultureInfo.CurrentCulture, "Command group {0} already registered.", commandGroup));

      commandGroups.Add(commandGroup, new CommandGroup(commandGroup, moduleId));
    }

    #endregion
    #region ICacheable Members

    public void Unload()
    {
      DiscardLoadedData();
    }


    /// <summary>
    /// Disposes every group, then empties the map, so lookups fail until groups are registered
    /// again.
    /// </summary>
    public void DiscardLoadedData()
    {
      if (commandGroups != null)
      {
        foreach (CommandGroup cmdGroup in commandGroups.Values)
        {
          cmdGroup.Dispose();
        }

        commandGroups.Clear();
      }
    }


    /// <summary>
    /// Clears all groups first. The stream holds a short group count, and each group stores its
    /// name, module Guid and a short command count. Each command stores its name, text, tooltip,
    /// category, image id as an int, and behaviour as an int.
    /// </summary>
    public void LoadFromCache(Stream stream)
    {
      DiscardLoadedData();

      int groupsCount = StreamHelper.ReadShort(stream);
      for (int i = 0; i < groupsCount; i++)
      {
        string groupName = StreamHelper.ReadString(stream);
        Guid moduleId = StreamHelper.ReadGuid(stream);
        RegisterCommandGroup(groupName, moduleId);

        int commandsCount = StreamHelper.ReadShort(stream);
        for (int k = 0; k < commandsCount; k++)
        {
          string commandName = StreamHelper.ReadString(stream);
          string text = StreamHelper.ReadString(stream);
          string toolTip = StreamHelper.ReadString(stream);
          string category = StreamHelper.ReadString(stream);
          int imageId = StreamHelper.ReadInt(stream);
          CommandBehaviour behavior = (CommandBehaviour)StreamHelper.ReadInt(stream);
          // Goes through AddCommand, so commands are queued if a batch is open and a duplicate
          // command name throws.
          Command cmd = (Command)AddCommand(commandName, groupName, category, text, toolTip, imageId, behavior);
        }
      }
    }


    /// <summary>
    /// Writes the layout LoadFromCache reads. Only registered commands are saved, using their
    /// current Text and ToolTip.
    /// </summary>
    public void SaveToCache(Stream stream)
    {
      ICollection groups = commandGroups.Values;
      StreamHelper.WriteShort(stream, groups.Count);

      foreach (CommandGroup cmdGroup in groups)
      {
        StreamHelper.WriteString(stream, cmdGroup.Name);
        StreamHelper.WriteGuid(stream, cmdGroup.ModuleId);

        ICollection commands = cmdGroup.Commands.Values;
        StreamHelper.WriteShort(stream, commands.Count);

        foreach (Command cmd in commands)
        {
          StreamHelper.WriteString(stream, cmd.Name);
          StreamHelper.WriteString(stream, cmd.Text);
          StreamHelper.WriteString(stream, cmd.ToolTip);
          StreamHelper.WriteString(stream, cmd.Category);
          StreamHelper.WriteInt(stream, cmd.ImageId);
          StreamHelper.WriteInt(stream, (int)cmd.Behaviour);
        }
      }
    }
    #endregion ICacheable Members

    #region IFilterCommands Members

    void IFilterCommands.AddCommandsFilter(ICommandTarget target)
    {
      commandFilters.Insert(0, target);
    }

    void IFilterCommands.RemoveCommandsFilter(ICommandTarget target)
    {
      commandFilters.Remove(target);
    }

    #endregion

    public void BeginUpdate()
    {
      updateCount++;
    }

    /// <summary>
    /// An unmatched EndUpdate leaves the count at zero. At zero, queued additions are applied
    /// before queued removals, so a command added and removed in one batch ends up removed.
    /// </summary>
    public void EndUpdate()
    {
      updateCount--;
      if (updateCount < 0)
        updateCount = 0;

      if (updateCount == 0)
      {
        try
        {
          for (int i = 0; i < tempCommands.Count; i++)
            AddCommandToGroup(tempCommands[i]);

          foreach (Command cmd in tempCommandsToRemove)
            RemoveCommand(cmd);
        }
        finally
        {
          // Runs even if an addition throws, so commands left in the queue after a failure are
          // dropped.
          tempCommands.Clear();
          tempCommandsToRemove.Clear();
        }
      }
    }

    /// <summary>
    /// Pairs a target with its role in the chain; UpdateCommand uses the role to decide which
    /// entries to skip.
    /// </summary>
    internal class CommandTargetListEntry: ICommandTargetItem
    {
      public CommandTargetListEntry(ICommandTarget instance, CommandTargetType type)
      {
        Instance = instance;
        Type = type;
      }

      public ICommandTarget Instance { get; private set; }
      public CommandTargetType Type { get; private set; }
    }
  }
}
