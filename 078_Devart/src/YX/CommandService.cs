/*
 * Keeps a registry of named command groups, each tied to a module id, and routes command
 * invocation and status queries through an ordered list of command targets. GetCommandTargets
 * builds that list from registered filters, the focused dialog or active window, and the group's
 * module. QueryCommandStatus asks the targets in order, and ExecuteCommand invokes them until one
 * reports Supported. A group must be registered with RegisterCommandGroup before AddCommand can
 * place commands in it. SaveToCache and LoadFromCache write and read the whole registry in one
 * matching binary layout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Globalization;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Common;

namespace YX
{
  internal class CommandService : ICommandService, ICommandTarget, ICacheable, IFilterCommands
  {
    /// <summary>
    /// Maps a group name to the Mz created in RegisterCommandGroup. The indexer returns null for an
    /// unknown name, and every lookup below checks for that with an as-cast.
    /// </summary>
    Hashtable commandGroups = new Hashtable();
    /// <summary>
    /// Filters are placed first in every target list GetCommandTargets builds. AddCommandsFilter
    /// inserts at index 0, so the most recently added filter is asked first.
    /// </summary>
    private IList<ICommandTarget> commandFilters = new List<ICommandTarget>(2);

    public CommandService()
    {

    }

    /// <summary>
    /// One static list is reused by every call to GetCommandTargets to collect targets; the caller
    /// gets back its own copy, from which QueryCommandStatus removes entries in place.
    /// </summary>
    private static List<CommandTargetEntry> activeTargets = new List<CommandTargetEntry>(5);

    /// <summary>
    /// Flattens the commands of all groups into a new list. The order follows Hashtable
    /// enumeration, which is not defined.
    /// </summary>
    internal IList<ICommand> GetAllCommands()
    {
      List<ICommand> commands = new List<ICommand>();
      foreach (Mz group in this.commandGroups.Values)
      {
        foreach (jW command in group.qJV().Values)
          commands.Add(command);
      }
      return commands;
    }

    /// <summary>
    /// Builds the ordered target list: filters as Chain entries, then targets from the focused
    /// dialog or the active window, then the group's module. A new list is returned because
    /// QueryCommandStatus may remove entries from the list it is given.
    /// </summary>
    internal IList<CommandTargetEntry> GetCommandTargets(string cmdGroup, bool loadModule)
    {
      activeTargets.Clear();
      for (int i = 0; i < this.commandFilters.Count; i++)
        activeTargets.Add(new CommandTargetEntry(this.commandFilters[i], TargetKind.Chain));
      // When a dialog other than the main window owns input, targets come from that dialog instead
      // of the tool or document windows.
      IWin32Window dialogOwner = ServiceManager.Windows.DialogOwner;
      if (dialogOwner.Handle != ServiceManager.MainWindow.Handle)
      {
        ICommandTarget target = dialogOwner as ICommandTarget;
        if (target == null)
        {
          // If the dialog itself is not a target, this walks from the focused control up through
          // its parents to the first one that implements ICommandTarget. A null from FromHandle
          // ends the loop with no target.
          Control control = Control.FromHandle(UnsafeNativeMethods.GetFocus());
          do
          {
            target = control as ICommandTarget;
            if (control != null)
              control = control.Parent;
          }
          while (target == null && control != null);
        }
        if (target != null)
          activeTargets.Add(new CommandTargetEntry(target, TargetKind.Active));
      }
      else
      {
        IWindow windowActive = ServiceManager.Windows.ActiveWindow;
        IToolWindow toolWindow = windowActive as IToolWindow;
        IDocumentWindow dw;
        if (toolWindow != null)
        {
          if (toolWindow.IsControlCreated)
          {
            ICommandTarget target = toolWindow.HostedControl as ICommandTarget;
            if (target != null)
              activeTargets.Add(new CommandTargetEntry(target, TargetKind.Active));
            // Groups other than Standard also reach the active document and its view. These are
            // tagged ActiveDocument so QueryCommandStatus can skip them after the tool window's
            // control has answered.
            if (cmdGroup != "Standard")
            {
              dw = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
              if (dw != null)
              {
                target = dw.Document as ICommandTarget;
                if (target != null)
                  activeTargets.Add(new CommandTargetEntry(target, TargetKind.ActiveDocument));
                IDocumentView view = dw.ActiveView;
                if (view != null)
                {
                  target = view.Control as ICommandTarget;
                  if (target != null)
                    activeTargets.Add(new CommandTargetEntry(target, TargetKind.ActiveDocument));
                }
              }
            }
          }
        }
        else
        {
          // With a document window active, both the document and its view count as Active targets.
          dw = windowActive as IDocumentWindow;
          if (dw != null)
          {
            ICommandTarget target = dw.Document as ICommandTarget;
            if (target != null)
              activeTargets.Add(new CommandTargetEntry(target, TargetKind.Active));
            IDocumentView view = dw.ActiveView;
            if (view != null)
            {
              target = view.Control as ICommandTarget;
              if (target != null)
                activeTargets.Add(new CommandTargetEntry(target, TargetKind.Active));
            }
          }
        }
      }
      // loadModule is true when invoking and false when updating, so a status query does not force
      // a module to load.
      ICommandTarget module = this.GetModuleCommandTarget(cmdGroup, loadModule);
      if (module != null)
        activeTargets.Add(new CommandTargetEntry(module, TargetKind.Module));
      return new List<CommandTargetEntry>(activeTargets);
    }

    public string ShortcutContext
    {
      // Always empty.
      get { return String.Empty; }
    }

    /// <summary>
    /// Throws MessageException for an unknown group, or when cJp already returns a command under
    /// this name. Behaviour bit 16 selects Yc instead of jW; the same bit later makes
    /// ExecuteCommand skip the status query.
    /// </summary>
    public ICommand AddCommand(string name, string group, string text, string category,
      string tooltip, int imageId, CommandBehaviour behaviour)
    {
      Mz commandGroup = this.commandGroups[group] as Mz;
      if (commandGroup == null)
        throw new MessageException(string.Format(CultureInfo.CurrentCulture,
          "Unknown command group \"{0}\"", group));
      if (commandGroup.cJp(name) != null)
        throw new MessageException(string.Format(CultureInfo.CurrentCulture,
          "Command group \"{0}\" already contains command \"{1}\"",
          group, name));
      jW command;
      if (((int) behaviour & 16) > 0)
        command = new Yc(name, group, text, category, tooltip, imageId, behaviour);
      else
        command = new jW(name, group, text, category, tooltip, imageId, behaviour);
      commandGroup.VJP(command);

      return command;
    }
    /// <summary>
    /// Returns true only when the command stored under this name is the same instance. A different
    /// object with an equal name leaves the group unchanged and returns false.
    /// </summary>
    public bool RemoveCommand(ICommand command)
    {
      if (command == null)
        return false;
      Mz commandGroup = this.commandGroups[command.Group] as Mz;
      if (commandGroup == null)
        return false;
      if (commandGroup.qJV()[command.Name] != command)
        return false;
      commandGroup.qJV().Remove(command.Name);
      return true;
    }
    /// <summary>
    /// Always throws InvalidOperationException.
    /// </summary>
    public void RegisterCommandHandlers(string name, string group, CommandHandler execHandler,
      CommandHandler queryHandler)
    {
      throw new InvalidOperationException();
    }
    /// <summary>
    /// Undefined means the group is unknown; Unsupported means the group exists but has no such
    /// command.
    /// </summary>
    public CommandStatus InvokeCommand(string name, string group, object parameter)
    {
      Mz commandGroup = this.commandGroups[group] as Mz;
      if (commandGroup == null)
        return CommandStatus.Undefined;
      ICommand command = commandGroup.cJp(name);
      if (command != null)
        return this.InvokeCommand(command, parameter);
      return CommandStatus.Unsupported;
    }
    public CommandStatus InvokeCommand(ICommand command, object parameter)
    {
      if (command == null)
        return CommandStatus.Undefined;
      IList<CommandService.CommandTargetEntry> commandTargets = this.GetCommandTargets(command.Group, true);
      return this.ExecuteCommand(command, parameter, commandTargets);
    }

    /// <summary>
    /// Uses only the caller's targets, all as Chain entries, with no filters or module target. A
    /// null chain throws ArgumentNullException.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, object parameter, IEnumerable<ICommandTarget> commandTargetChain)
    {
      if (command == null)
        return CommandStatus.Undefined;
      if (commandTargetChain == null)
        throw new ArgumentNullException("commandTargetChain");
      IList<CommandService.CommandTargetEntry> commandTargets = new List<CommandService.CommandTargetEntry>();
      foreach (ICommandTarget target in commandTargetChain)
        commandTargets.Add(new CommandService.CommandTargetEntry(target, TargetKind.Chain));
      return this.ExecuteCommand(command, parameter, commandTargets);
    }
    /// <summary>
    /// Without bit 16, the status query sets Enabled and removes every target before the first
    /// Supported one, so invocation starts at that target. Example: with targets [filter, active,
    /// module], filter reports Unsupported and is removed, then active reports Supported;
    /// invocation tries active first, then module. With bit 16, the query is skipped, Enabled is
    /// forced true and status starts as Undefined, so an empty list returns Undefined.
    /// </summary>
    internal CommandStatus ExecuteCommand(ICommand command, object parameter, IList<CommandService.CommandTargetEntry> commandTargets)
    {
      CommandStatus status = CommandStatus.Undefined;
      if (((int) command.Behaviour & 16) == 0)
        status = this.QueryCommandStatus(command, parameter, commandTargets, true);
      else
        command.Enabled = true;
      // A disabled command is never invoked; the status from the query is returned unchanged.
      if (command.Enabled)
      {
        for (int i = 0; i < commandTargets.Count; i++)
        {
          status = commandTargets[i].Target.InvokeCommand(command, parameter);
          if (status == CommandStatus.Supported)
            break;
        }
      }
      return status;
    }
    public CommandStatus UpdateCommand(string name, string group, object parameter)
    {
      return this.UpdateCommand(this.FindCommand(name, group), parameter);
    }
    /// <summary>
    /// Returns Unsupported for a null command, which is what FindCommand gives for an unknown name
    /// or group.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, object parameter)
    {
      CommandStatus status = CommandStatus.Unsupported;
      if (command != null)
      {
        IList<CommandService.CommandTargetEntry> commandTargets = this.GetCommandTargets(command.Group, false);
        return this.QueryCommandStatus(command, parameter, commandTargets, false);
      }
      return status;
    }

    public CommandStatus UpdateCommand(ICommand command, object parameter, IEnumerable<ICommandTarget> commandTargetChain)
    {
      if (command == null)
        return CommandStatus.Undefined;
      if (commandTargetChain == null)
        throw new ArgumentNullException("commandTargetChain");
      IList<CommandService.CommandTargetEntry> commandTargets = new List<CommandService.CommandTargetEntry>();
      foreach (ICommandTarget target in commandTargetChain)
        commandTargets.Add(new CommandService.CommandTargetEntry(target, TargetKind.Chain));
      return this.QueryCommandStatus(command, parameter, commandTargets, false);
    }

    /// <summary>
    /// Resets Enabled and Visible from behaviour bits 1 and 2 before any target runs, so a target
    /// only has to change them. Targets are asked in order and the loop stops at the first
    /// Supported. Targets reporting Undefined are always removed from the list; with
    /// removeUnsupporred set, every non-Supported target is removed.
    /// </summary>
    internal CommandStatus QueryCommandStatus(ICommand command, object parameter,
      IList<CommandService.CommandTargetEntry> commandTargets, bool removeUnsupporred)
    {
      command.Enabled = ((int) command.Behaviour & 1) == 0;
      command.Visible = ((int) command.Behaviour & 2) == 0;
      // When bit 8 is set on a jW command, ToolTip is refreshed from VJq, and Text from aJ9 unless
      // bit 16 is also set.
      if (((int) command.Behaviour & 8) != 0)
      {
        jW textCommand = command as jW;
        if (textCommand != null)
        {
          if (((int)textCommand.Behaviour & 16) == 0)
            textCommand.Text = textCommand.aJ9();
          textCommand.ToolTip = textCommand.VJq();
        }
      }
      bool documentUpdated = false;
      CommandStatus status = CommandStatus.Unsupported;

      for (int i = 0; i < commandTargets.Count; i++)
      {
        // Once an Active target has answered and stayed in the list, later ActiveDocument entries
        // are not asked.
        if (documentUpdated && commandTargets[i].Kind == TargetKind.ActiveDocument)
          continue;
        status = commandTargets[i].Target.UpdateCommand(command, parameter);
        if (status == CommandStatus.Supported)
          break;
        if (removeUnsupporred || status == CommandStatus.Undefined)
        {
          // Steps back so the entry that shifted into index i is not skipped.
          commandTargets.RemoveAt(i);
          i--;
        }
        else
          documentUpdated = documentUpdated || commandTargets[i].Kind == TargetKind.Active;
      }
      return status;
    }

    /// <summary>
    /// Returns null for an unknown group, or when the module is not loaded and loadModule is false.
    /// Load failures are traced with the group and module id and then rethrown.
    /// </summary>
    protected ICommandTarget GetModuleCommandTarget(string group, bool loadModule)
    {
      ICommandTarget module = null;
      Mz commandGroup = this.commandGroups[group] as Mz;
      if (commandGroup != null)
      {
        try
        {
          IModule moduleObj = null;
          if (ServiceManager.Modules.IsModuleLoaded(commandGroup.ModuleId) | loadModule)
            moduleObj = ServiceManager.Modules.LoadModule(commandGroup.ModuleId);
          module = moduleObj as ICommandTarget;
        }
        catch (Exception ex)
        {
          Tracer.WriteLine(string.Format("cmdGroup: {0}, moduleId:{1}", group, commandGroup.ModuleId));
          Tracer.WriteException(ex);
          throw;
        }
      }
      return module;
    }

    /// <summary>
    /// A null name or group returns null before reaching the Hashtable indexer, which throws on a
    /// null key.
    /// </summary>
    public ICommand FindCommand(string name, string group)
    {
      if (group == null || name == null)
        return null;
      Mz commandGroup = this.commandGroups[group] as Mz;
      if (commandGroup != null)
        return commandGroup.cJp(name);
      return null;
    }
    /// <summary>
    /// A duplicate group name throws MessageException.
    /// </summary>
    public void RegisterCommandGroup(string groupName, Guid module)
    {
      if (commandGroups.ContainsKey(groupName))
        throw new MessageException(string.Format(CultureInfo.CurrentCulture, "Command group {0} already registered.", groupName));
      commandGroups.Add(groupName, new Mz(groupName, module));
    }
    public void Clear()
    {
      DiscardLoadedData();
    }
    /// <summary>
    /// Disposes each group's Mz before emptying the map.
    /// </summary>
    public void DiscardLoadedData()
    {
      if (this.commandGroups != null)
      {
        foreach (Mz group in this.commandGroups.Values)
          group.Dispose();
        this.commandGroups.Clear();
      }
    }
    /// <summary>
    /// Layout: a short group count; for each group its name, module Guid and a short command count;
    /// for each command its name, text, tooltip, category, int image id, int behaviour, and a
    /// stream passed to rJD. Existing data is discarded first, and commands go through AddCommand,
    /// so duplicate names in the stream throw.
    /// </summary>
    public void LoadFromCache(Stream cacheStream)
    {
      DiscardLoadedData();
      int numGroup = StreamHelper.ReadShort(cacheStream);
      for (int i = 0; i < numGroup; i++)
      {
        string grName = StreamHelper.ReadString(cacheStream);
        Guid moduleId = StreamHelper.ReadGuid(cacheStream);
        this.RegisterCommandGroup(grName, moduleId);
        int numCmd = StreamHelper.ReadShort(cacheStream);
        for (int j = 0; j < numCmd; j++)
        {
          string cmdName = StreamHelper.ReadString(cacheStream);
          string text = StreamHelper.ReadString(cacheStream);
          string tooltip = StreamHelper.ReadString(cacheStream);
          string category = StreamHelper.ReadString(cacheStream);
          int imageId = StreamHelper.ReadInt(cacheStream);
          CommandBehaviour cb = (CommandBehaviour)StreamHelper.ReadInt(cacheStream);
          jW command = (jW)this.AddCommand(cmdName, grName, text,
            category, tooltip, imageId, cb);
          command.rJD(StreamHelper.ReadStream(cacheStream));
        }
      }
    }
    /// <summary>
    /// Writes the same layout LoadFromCache reads, so any field change must be made in both methods
    /// in the same order.
    /// </summary>
    public void SaveToCache(Stream cacheStream)
    {
      ICollection groups = this.commandGroups.Values;
      StreamHelper.WriteShort(cacheStream, groups.Count);
      foreach (Mz group in groups)
      {
        StreamHelper.WriteString(cacheStream, group.Name);
        StreamHelper.WriteGuid(cacheStream, group.ModuleId);
        ICollection commands = group.qJV().Values;
        StreamHelper.WriteShort(cacheStream, commands.Count);
        foreach (jW command in commands)
        {
          StreamHelper.WriteString(cacheStream, command.Name);
          StreamHelper.WriteString(cacheStream, command.Text);
          StreamHelper.WriteString(cacheStream, command.ToolTip);
          StreamHelper.WriteString(cacheStream, command.Category);
          StreamHelper.WriteInt(cacheStream, command.ImageId);
          StreamHelper.WriteInt(cacheStream, (int)command.Behaviour);
          StreamHelper.WriteImage(cacheStream, command.Icon);
        }
      }
    }

    void IFilterCommands.AddCommandsFilter(ICommandTarget filter)
    {
      commandFilters.Insert(0, filter);
    }
    void IFilterCommands.RemoveCommandsFilter(ICommandTarget filter)
    {
      commandFilters.Remove(filter);
    }

    /// <summary>
    /// Only ActiveDocument changes behaviour: QueryCommandStatus skips it after an Active target
    /// has answered.
    /// </summary>
    internal enum TargetKind
    {
      Active = 0,
      ActiveDocument = 1,
      Module = 2,
      Chain = 3
    }

    /// <summary>
    /// A value type, so copying a list of entries copies each entry.
    /// </summary>
    internal struct CommandTargetEntry
    {
      public ICommandTarget Target;
      public TargetKind Kind;
      public CommandTargetEntry(ICommandTarget commandTarget, TargetKind kind)
      {
        this.Target = commandTarget;
        this.Kind = kind;
      }
    }
  }
}
