/*
 * Keeps shell commands in named groups, each group tied to a module id, and sends each update or
 * invoke request along a chain of command targets. BuildCommandTargetChain puts the registered
 * filters first, then the focused dialog control or the active tool or document window targets,
 * then the group's module. UpdateWithChain sets each command's state from that chain, and
 * InvokeWithChain runs the update first and then executes along the chain that is left. Calls
 * between BeginUpdate and EndUpdate queue their adds and removals, which are applied once the
 * nesting count returns to zero. The group and command definitions can be written to a stream and
 * read back by SaveToCache and LoadFromCache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using System.Windows.Forms;
using Devart.Shell.Utils;

namespace CommandServices
{
    using Commands;
    using ListCommands;
    using AddInRegistry;

    internal class CommandService : ILazyCommandService, ICommandServiceEx, ICommandService, ICommandTarget, ICacheable, IFilterCommands
    {
        /// <summary>
        /// Pairs a target with its role in the chain, and UpdateWithChain uses that role to decide
        /// whether the target is asked at all.
        /// </summary>
        internal class CommandTargetEntry : ICommandTargetItem
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public CommandTargetEntry(ICommandTarget instance, CommandTargetType type)
            {
                Instance = instance;
                Type = type;
            }

            public ICommandTarget Instance
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return instance;
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                private set
                {
                    instance = value;
                }
            }
            private ICommandTarget instance;

            public CommandTargetType Type
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return type;
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                private set
                {
                    type = value;
                }
            }
            private CommandTargetType type;

        }

        /// <summary>
        /// Nesting depth of BeginUpdate calls. While it is above zero, AddCommand and RemoveCommand
        /// only queue their work.
        /// </summary>
        private int updateCount;

        /// <summary>
        /// Maps a group name to its CommandRegistry. The Hashtable compares string keys by exact,
        /// case-sensitive equality.
        /// </summary>
        private Hashtable groups = new Hashtable();
        /// <summary>
        /// Commands queued during an update batch. EndUpdate applies the queued adds before the
        /// queued removals and then empties both lists.
        /// </summary>
        private List<ShellCommand> pendingAdded = new List<ShellCommand>();
        private List<ShellCommand> pendingRemoved = new List<ShellCommand>();
        /// <summary>
        /// Filtering targets. AddCommandsFilter inserts at index 0, so the most recently added
        /// filter is asked first.
        /// </summary>
        private IList<ICommandTarget> filters = new List<ICommandTarget>(2);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsUpdating()
        {
            return updateCount > 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal IList<ICommand> GetAllCommands()
        {
            // Gathers the commands of all registered groups. The order follows the Hashtable's
            // enumeration and is unspecified, and queued commands are not included.
            List<ICommand> result = new List<ICommand>();
            CommandRegistry group;
            foreach (Object obj in groups.Values)
            {
                group = (CommandRegistry)obj;
                foreach (ShellCommand command in group.EnsureCommands().Values)
                    result.Add(command);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected ICommandTarget GetModuleTarget(string cmdGroup, bool exceptionIfModuleNotLoaded)
        {
            // Returns null for an unknown group. The module is fetched only if it is already
            // loaded or if the flag is true, which forces it to load. A failure is traced with the
            // group and module id and then rethrown.
            ICommandTarget result = null;
            CommandRegistry group = groups[cmdGroup] as CommandRegistry;
            if (group != null)
            {
                try
                {
                    IModule module = null;
                    if (ServiceManager.Modules.IsModuleLoaded(group.ModuleId) || exceptionIfModuleNotLoaded)
                        module = ServiceManager.Modules.LoadModule(group.ModuleId);
                    result = module as ICommandTarget;
                }
                catch (Exception ex)
                {
                    Tracer.WriteLine(string.Format("cmdGroup: {0}, moduleId:{1}", cmdGroup, group.ModuleId));
                    Tracer.WriteException(ex);
                    throw;
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<ICommandTargetItem> BuildCommandTargetChain(string cmdGroup, bool loadModule)
        {
            ICommandTarget instance;
            // The chain is built in a fixed order: filters, then window targets, then the module
            // target of type Application.
            List<ICommandTargetItem> items = new List<ICommandTargetItem>(5);
            int j;
            for (j = 0; j < filters.Count; j++)
                items.Add(new CommandTargetEntry(filters[j], CommandTargetType.FilteringTarget));

            // If the dialog owner is not the main window, the owner itself is tried as a target.
            // Failing that, the code walks up from the focused control through its parents and
            // takes the first ICommandTarget it finds.
            IWin32Window activeWind = ServiceManager.Windows.DialogOwner;
            if (activeWind.Handle != ServiceManager.MainWindow.Handle)
            {
                instance = activeWind as ICommandTarget;
                if (instance == null)
                {
                    // If the focused handle is not a managed control, ctr is null, so the loop
                    // runs once with a null instance and no window target is added.
                    IntPtr hwnd = Devart.Common.UnsafeNativeMethods.GetFocus();
                    Control ctr = Control.FromHandle(hwnd);
                    do
                    {
                        instance = ctr as ICommandTarget;
                        if (ctr != null)
                            ctr = ctr.Parent;
                    }
                    while (instance == null && ctr != null);
                }
                if (instance != null)
                    items.Add(new CommandTargetEntry(instance, CommandTargetType.Standard));
            }
            else
            {
                // When the main window owns input, the active window is either a tool window or a
                // document window, and each case adds different entries.
                IWindow wnd = ServiceManager.Windows.ActiveWindow;
                IToolWindow tw = wnd as IToolWindow;
                IDocumentWindow dw;
                bool useWind = true;
                if (useWind)
                {
                    if (tw != null)
                    {
                        if (tw.IsControlCreated)
                        {
                            // The tool window's hosted control is added only once that control has
                            // been created. For any group other than "Standard", the active
                            // document and its view are added too, as ActiveDocument entries.
                            instance = tw.HostedControl as ICommandTarget;
                            if (instance != null)
                                items.Add(new CommandTargetEntry(instance, CommandTargetType.Standard));
                            if (cmdGroup != "Standard")
                            {
                                dw = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
                                if (dw != null)
                                {
                                    instance = dw.Document as ICommandTarget;
                                    if (instance != null)
                                        items.Add(new CommandTargetEntry(instance, CommandTargetType.ActiveDocument));
                                    IDocumentView view = dw.ActiveView;
                                    if (view != null)
                                    {
                                        instance = view.Control as ICommandTarget;
                                        if (instance != null)
                                            items.Add(new CommandTargetEntry(instance, CommandTargetType.ActiveDocument));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // When a document window is active, both the document and its view are
                        // added as Standard, so UpdateWithChain never skips them.
                        dw = wnd as IDocumentWindow;
                        if (dw != null)
                        {
                            instance = dw.Document as ICommandTarget;
                            if (instance != null)
                                items.Add(new CommandTargetEntry(instance, CommandTargetType.Standard));
                            IDocumentView view = dw.ActiveView;
                            if (view != null)
                            {
                                instance = view.Control as ICommandTarget;
                                if (instance != null)
                                    items.Add(new CommandTargetEntry(instance, CommandTargetType.Standard));
                            }
                        }
                    }
                }
            }
            // The group's module is added last as the Application fallback. It is null for an
            // unknown group, or when the module is not loaded and loadModule is false.
            instance = GetModuleTarget(cmdGroup, loadModule);
            if (instance != null)
                items.Add(new CommandTargetEntry(instance, CommandTargetType.Application));
            return items;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddToGroup(ShellCommand cmd)
        {
            // The group must be registered first, and a name may appear only once in a group.
            // Either violation throws a MessageException.
            CommandRegistry group = groups[cmd.Group] as CommandRegistry;
            if (group == null)
                throw new MessageException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Unknown command group \"{0}\"", cmd.Group));

            if (group.Find(cmd.Name) != null)
                throw new MessageException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Command group \"{0}\" already contains command \"{1}\"", cmd.Group, cmd.Name));

            group.Register(cmd);
        }


        public string ShortcutContext
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return string.Empty;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICommand AddCommand(string name, string group, string text, string category, string toolTip, int imageId, CommandBehaviour behaviour)
        {
            ShellCommand cmd;
            // A command with the ManualUpdate flag is created as a ListCommand. InvokeWithChain
            // skips the update pass for such commands.
            if ((behaviour & CommandBehaviour.ManualUpdate) > 0)
                cmd = new ListCommand(name, group, text, category, toolTip, imageId, behaviour);
            else
                cmd = new ShellCommand(name, group, text, category, toolTip, imageId, behaviour);
            // Inside a batch the command is returned at once but not yet registered. FindCommand
            // can still find it through pendingAdded.
            if (IsUpdating())
                pendingAdded.Add(cmd);
            else
                AddToGroup(cmd);

            return cmd;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RemoveCommand(ICommand command)
        {
            // Returns false for null. During a batch the request is queued and true is returned
            // before anyone checks that the command exists. The queue stores ShellCommand, so the
            // cast requires that type.
            if (command == null)
                return false;

            if (updateCount > 0)
            {
                pendingRemoved.Add((ShellCommand)command);
                return true;
            }
            CommandRegistry group = groups[command.Group] as CommandRegistry;
            if (group == null)
                return false;

            // Removal needs the exact instance registered under that name. A different object with
            // the same name returns false.
            if (group.EnsureCommands()[command.Name] != command)
                return false;

            group.EnsureCommands().Remove(command.Name);
            return true;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RegisterCommandHandlers(string name, string group, CommandHandler exec, CommandHandler update)
        {
            // Handlers cannot be registered here, and this call always throws. Commands are
            // handled by the targets in the chain instead.
            throw new InvalidOperationException();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CommandStatus InvokeCommand(string name, string group, object param)
        {
            // An unknown group gives NotSupported and an unknown name gives Unmatched. Only
            // registered commands are searched here, not pendingAdded.
            CommandRegistry group2 = groups[group] as CommandRegistry;
            if (group2 == null)
                return CommandStatus.NotSupported;

            ICommand command = group2.Find(name);
            if (command != null)
                return InvokeCommand(command, param);

            return CommandStatus.Unmatched;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CommandStatus InvokeCommand(ICommand command, object param, System.Collections.Generic.IEnumerable<ICommandTarget> commandTargetChain)
        {
            if (command == null)
                return CommandStatus.NotSupported;
            if (commandTargetChain == null)
                throw new ArgumentNullException("commandTargetChain");

            // Every target the caller supplies is wrapped as a FilteringTarget. No entry is
            // Standard, so UpdateWithChain never skips ActiveDocument entries in this chain.
            IList<ICommandTargetItem> items = new List<ICommandTargetItem>();
            foreach (ICommandTarget target in commandTargetChain)
                items.Add(new CommandTargetEntry(target, CommandTargetType.FilteringTarget));

            return InvokeWithChain(command, param, items);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CommandStatus InvokeCommand(ICommand command, object param)
        {
            if (command == null)
                return CommandStatus.NotSupported;

            // Invoking passes loadModule true, so the group's module is loaded to execute the
            // command. The update paths pass false and never force a load.
            IList<ICommandTargetItem> items = BuildCommandTargetChain(command.Group, true);

            return InvokeWithChain(command, param, items);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal CommandStatus InvokeWithChain(ICommand command, object param, IList<ICommandTargetItem> commandTargetChain)
        {
            // For a command without ManualUpdate, the update pass runs with invokeCmd true, which
            // removes every target in front of the first one that returns Updated. Execution then
            // starts at that target and stops at the first Executed. If no target returned
            // Updated, the chain is empty and the update status is returned.
            CommandStatus status = CommandStatus.NotSupported;
            if ((command.Behaviour & CommandBehaviour.ManualUpdate) == 0)
            {
                status = UpdateWithChain(command, param, commandTargetChain, true);
            }
            else
            {
                // A ManualUpdate command is not updated here and is simply enabled, so every
                // target in the unpruned chain may try to execute it.
                command.Enabled = true;
            }

            if (command.Enabled)
            {
                for (int i = 0; i < commandTargetChain.Count; i++)
                {
                    status = commandTargetChain[i].Instance.InvokeCommand(command, param);
                    if (status == CommandStatus.Executed)
                        break;
                }
            }

            return status;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CommandStatus UpdateCommand(string name, string group, object param)
        {
            return UpdateCommand(FindCommand(name, group), param);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CommandStatus UpdateCommand(ICommand command, object param)
        {
            CommandStatus result = CommandStatus.Unmatched;

            if (command != null)
            {
                return UpdateWithChain(command, param, BuildCommandTargetChain(command.Group, false), false);
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CommandStatus UpdateCommand(ICommand command, object param, System.Collections.Generic.IEnumerable<ICommandTarget> commandTargetChain)
        {
            if (command == null)
                return CommandStatus.NotSupported;
            if (commandTargetChain == null)
                throw new ArgumentNullException("commandTargetChain");

            IList<ICommandTargetItem> items = new List<ICommandTargetItem>();
            foreach (ICommandTarget target in commandTargetChain)
                items.Add(new CommandTargetEntry(target, CommandTargetType.FilteringTarget));

            return UpdateWithChain(command, param, items, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal CommandStatus UpdateWithChain(ICommand command, object param, IList<ICommandTargetItem> commandTargetChain, bool invokeCmd)
        {
            // The default state is rebuilt on each update: Enabled is true unless FixedEnabled is
            // set, and Visible is true unless FixedVisible is set. The targets may then change
            // both.
            command.Enabled = (command.Behaviour & CommandBehaviour.FixedEnabled) == 0;
            command.Visible = (command.Behaviour & CommandBehaviour.FixedVisible) == 0;

            // With FixedInfo, the default tooltip is restored, and so is the default text unless
            // the command is ManualUpdate. A target in the chain may still override them.
            if ((command.Behaviour & CommandBehaviour.FixedInfo) != 0)
            {
                ShellCommand cmd = command as ShellCommand;
                if (cmd != null)
                {
                    if ((cmd.Behaviour & CommandBehaviour.ManualUpdate) == 0)
                        cmd.Text = cmd.DefaultText;
                    cmd.ToolTip = cmd.DefaultToolTip;
                }
            }

            bool activeCommandTargetObtained = false;
            CommandStatus status = CommandStatus.Unmatched;
            // Example chain [filter, tool control (Standard), document (ActiveDocument), module],
            // with invokeCmd false. The filter returns NotSupported and is removed. The tool
            // control returns Unmatched, stays in the list and sets the flag, so the document is
            // skipped. The module returns Updated and the loop ends with Updated. The caller's
            // list is changed in place.
            for (int i = 0; i < commandTargetChain.Count; i++)
            {
                if (!activeCommandTargetObtained || commandTargetChain[i].Type != CommandTargetType.ActiveDocument)
                {
                    status = commandTargetChain[i].Instance.UpdateCommand(command, param);

                    if (status == CommandStatus.Updated)
                        break;

                    if (invokeCmd || status == CommandStatus.NotSupported)
                    {
                        // Removing the entry at i and decrementing i makes the next iteration look
                        // at the entry that moved into slot i.
                        commandTargetChain.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        activeCommandTargetObtained = activeCommandTargetObtained || commandTargetChain[i].Type == CommandTargetType.Standard;
                    }
                }
            }

            // This is the last status a target returned, or Unmatched if no target was asked.
            return status;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICommand FindCommand(string name, string group)
        {
            // check for null
            if (group == null || name == null)
                return null;

            // Registered commands are searched first. During a batch, commands queued for adding
            // are searched too, while commands queued for removal are still returned.
            CommandRegistry cmdGroup = groups[group] as CommandRegistry;
            if (cmdGroup != null)
            {
                ICommand cmd = cmdGroup.Find(name);
                if (cmd != null)
                    return cmd;
            }
            if (updateCount > 0)
            {
                foreach (ShellCommand cmd in pendingAdded)
                {
                    if (cmd.Group == group && cmd.Name == name)
                        return cmd;
                }
            }
            return null;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RegisterCommandGroup(string name, Guid moduleId)
        {
            // A duplicate name throws a MessageException. The module id is what GetModuleTarget
            // later loads for commands in this group.
            if (groups.ContainsKey(name))
                throw new MessageException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Command group {0} already registered.", name));

            groups.Add(name, new CommandRegistry(name, moduleId));
        }

        // ILazyCommandService Members
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reset()
        {
            DiscardLoadedData();
        }


        #region ICacheable Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DiscardLoadedData()
        {
            // Each registry is disposed and the map is emptied, so every group must be registered
            // again before commands can be added.
            if (groups != null)
            {
                foreach (CommandRegistry group in groups.Values)
                {
                    group.Dispose();
                }
                groups.Clear();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadFromCache(System.IO.Stream stream)
        {
            DiscardLoadedData();
            // Stream layout: a short group count, then for each group its name, module Guid and a
            // short command count, then for each command its name, text, tooltip, category, int
            // image id and int behaviour. This must match SaveToCache field for field.
            int groupsCount = StreamHelper.ReadShort(stream);
            for (int i = 0; i < groupsCount; i++)
            {
                string groupName = StreamHelper.ReadString(stream);
                Guid groupModuleId = StreamHelper.ReadGuid(stream);
                RegisterCommandGroup(groupName, groupModuleId);
                int commandsCount = StreamHelper.ReadShort(stream);
                for (int j = 0; j < commandsCount; j++)
                {
                    string commandName = StreamHelper.ReadString(stream);
                    string commandText = StreamHelper.ReadString(stream);
                    string commandTooltip = StreamHelper.ReadString(stream);
                    string commandCategory = StreamHelper.ReadString(stream);
                    int commandImageId = StreamHelper.ReadInt(stream);
                    CommandBehaviour commandBehaviour = (CommandBehaviour)StreamHelper.ReadInt(stream);
                    // The stream holds the tooltip before the category, but AddCommand takes the
                    // category first, so the arguments are mapped by name. Inside a batch these
                    // adds are only queued.
                    this.AddCommand(commandName, groupName, commandText, commandCategory, commandTooltip,
                        commandImageId, commandBehaviour);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveToCache(System.IO.Stream stream)
        {
            ICollection groups = this.groups.Values;

            // Fields are written in the order LoadFromCache reads them. Text and ToolTip are saved
            // with their current values, not their defaults.
            StreamHelper.WriteShort(stream, groups.Count);
            foreach (CommandRegistry group in groups)
            {
                StreamHelper.WriteString(stream, group.Name);
                StreamHelper.WriteGuid(stream, group.ModuleId);

                ICollection commands = group.EnsureCommands().Values;
                StreamHelper.WriteShort(stream, commands.Count);
                foreach (ShellCommand cmd in commands)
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


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void IFilterCommands.AddCommandsFilter(ICommandTarget target)
        {
            filters.Insert(0, target);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void IFilterCommands.RemoveCommandsFilter(ICommandTarget target)
        {
            // Only the first occurrence of the target is removed.
            filters.Remove(target);
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BeginUpdate()
        {
            // Calls can be nested, and queued work is applied only when the matching outermost
            // EndUpdate runs.
            updateCount++;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EndUpdate()
        {
            // An extra EndUpdate is clamped at zero. Because the count is already zero, AddToGroup
            // and RemoveCommand act at once instead of queueing again. Adds run before removals,
            // so a command both added and removed in one batch ends up removed.
            updateCount--;
            if (updateCount < 0) updateCount = 0;
            if (updateCount == 0)
            {
                try
                {
                    for (int i = 0; i < this.pendingAdded.Count; i++)
                    {
                        this.AddToGroup(this.pendingAdded[i]);
                    }
                    foreach (ShellCommand cmd in this.pendingRemoved)
                    {
                        this.RemoveCommand(cmd);
                    }
                }
                finally
                {
                    // Both queues are cleared even if AddToGroup throws for an unknown group or a
                    // duplicate, so the queued items that were not yet applied are dropped.
                    this.pendingAdded.Clear();
                    this.pendingRemoved.Clear();
                }
            }
        }

        #region ICommandServiceEx Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        IList<ICommandTargetItem> ICommandServiceEx.GetCommandTargetChain(string cmdGroup)
        {
            // The module is never forced to load here, so its target appears only if the module is
            // already loaded.
            return this.BuildCommandTargetChain(cmdGroup, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        CommandStatus ICommandServiceEx.UpdateCommand(ICommand command, IList<ICommandTargetItem> commandTargetChain)
        {
            // The caller's list is passed on as it is, so entries that return NotSupported are
            // removed from it.
            return this.UpdateWithChain(command, null, commandTargetChain, false);
        }
        #endregion
    }
}
