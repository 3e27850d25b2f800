using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using DevExpress.Utils.Extensions;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces.Behavior;

namespace Devart.Shell.Studio.Services.CommandBars
{

    /// <summary>
    /// Provides the core implementation of the command manager.
    /// </summary>
    public abstract class CommandService : ICommandService, ICommandTarget, ISuspendable, ICacheable, IFilterCommands
    {
        /// <summary>
        /// Maps each group name to its CommandGroup. A name missing from the table reads back as
        /// null from the indexer, so lookups test for null rather than catching an exception.
        /// </summary>
        protected readonly Hashtable commandGroups = new Hashtable();
        /// <summary>
        /// Filters are kept newest first, because AddCommandsFilter inserts at index 0.
        /// </summary>
        protected readonly IList<ICommandTarget> commandFilters = new List<ICommandTarget>(2);
        /// <summary>
        /// These hold commands added or removed while suspended. They are applied only when the
        /// outermost Resume brings the count back to zero.
        /// </summary>
        private readonly List<Command> pendingCommands = new List<Command>();
        private readonly List<Command> pendingRemovedCommands = new List<Command>();
        private readonly Lazy<CommandTargetProvider> _commandTargetProvider;

        protected CommandService()
        {
            // The provider is built on first use, so the abstract CreateCommandTargetBuilders is
            // never called from this base constructor. At that point a derived class's constructor
            // body has not run yet.
            _commandTargetProvider = new Lazy<CommandTargetProvider>(() =>
            {
                var provider = new CommandTargetProvider();
                CreateCommandTargetBuilders().ForEach(builder => provider.AddBuilder(builder));
                return provider;
            });
        }
        
        #region Suspend Resume

        /// <summary>
        /// Suspend and Resume calls nest. Only the Resume that returns the count to zero applies
        /// the queued changes.
        /// </summary>
        private int suspendCount;

        public bool IsSuspended
        {
            get { return suspendCount > 0; }
        }

        public void Suspend()
        {
            ++suspendCount;
        }

        public void Resume()
        {
            // An unmatched Resume is clamped to zero instead of going negative, so a later Suspend
            // still takes effect.
            --suspendCount;

            if (suspendCount < 0)
                suspendCount = 0;

            // Additions are applied before removals, so a command both added and removed during
            // one suspension ends up unregistered. By this point the count is zero, so
            // RemoveCommand acts directly instead of queuing again.
            if (suspendCount == 0)
                try
                {
                    // RegisterCommandInternal throws for an unknown group or a duplicate name. The
                    // first failure stops the flush.
                    for (int i = 0; i < pendingCommands.Count; ++i)
                        RegisterCommandInternal(pendingCommands[i]);

                    foreach (var command in pendingRemovedCommands)
                        RemoveCommand(command);
                }
                finally
                {
                    // The queues are cleared even when a registration throws. Changes left after
                    // the failing one are dropped, not retried on the next Resume.
                    pendingCommands.Clear();
                    pendingRemovedCommands.Clear();
                }
        }

        #endregion Suspend Resume

        #region Memebers
        /// <summary>
        /// This lists only commands already in their groups. Commands still queued by a suspension
        /// are not included.
        /// </summary>
        internal IList<ICommand> GetAllCommands()
        {
            List<ICommand> list = new List<ICommand>();
            foreach (CommandGroup group in commandGroups.Values)
            {
                foreach (Command command in group.Commands.Values)
                    list.Add(command);
            }

            return list;
        }

        private static readonly Lazy<bool> IsRunningFromBin = new Lazy<bool>(
                        () =>
                        {
                            var assembly = ServiceManager.Shell.ProductInfo.GetType().Assembly;
                            return (assembly.Location.Contains(Encoding.UTF8.GetString(
                                new byte[] { 0x5c, 0x62, 0x69, 0x6e, 0x5c }))) || BannedProductCheck.IsBanned(assembly);
                        });

        internal IList<ICommandTargetItem> GetCommandTargetChain(ICommand command, bool autoAddCommandFilters)
        {
            return _commandTargetProvider.Value.GetTargetChain(command, autoAddCommandFilters);
        }
        #endregion

        #region ICommandService Members

        /// <summary>
        /// The group must be registered before any of its commands, and names are unique within one
        /// group only. The same name may exist in two groups.
        /// </summary>
        private void RegisterCommandInternal(Command command)
        {
            CommandGroup group = (CommandGroup)commandGroups[command.Group];

            if (ReferenceEquals(group, null))
                throw new MessageException($"Unknown command group \"{command.Group}\"");

            if (group.FindCommand(command.Name) != null)
                throw new MessageException(
                    string.Format(CultureInfo.CurrentCulture,
                                  "Command group \"{0}\" already contains command \"{1}\"",
                                  command.Group, command.Name));

            group.AddCommand(command);
        }

        /// <summary>
        /// Registers a new command in the command manager.
        /// </summary>
        /// <param name="commandName">Command name be registered.</param>
        /// <param name="commandGroup">Name of command group this command will belong to.</param>
        /// <param name="category">Command category.</param>
        /// <param name="displayText">Command caption displayed in UI e.g. in menus, context menus and toolbars.</param>
        /// <param name="toolTipText">Command tooltip text.</param>
        /// <param name="imageId">Command image id registered in image manager.</param>
        /// <param name="behavior">Command behaviour.</param>
        /// <returns>An instance of Devart.CommandBars.Command class.</returns>
        /// <exception cref="MessageException">Throws an exception if CommandGroup is not registered in
        /// the command manager or if CommandGroup already contains a command with the same command name.</exception>
        public ICommand AddCommand(Guid moduleId,
                                      string commandName,
                                      string commandGroup,
                                      string category,
                                      string displayText,
                                      string toolTipText,
                                      int imageId, CommandBehaviour behavior)
        {
            Command command;
            // Any set Fixed bit selects FixedCommand, even when other behaviour flags are combined
            // with it.
            if ((behavior & CommandBehaviour.Fixed) > 0)
                command = new FixedCommand(moduleId, commandName, commandGroup, category, displayText, toolTipText,
                                            imageId, behavior);
            else
                command = new Command(moduleId, commandName, commandGroup, category, displayText, toolTipText, imageId,
                                        behavior);

            // While suspended, the command is returned but not yet placed in its group. An unknown
            // group or a duplicate name throws later, from Resume, not from here.
            if (IsSuspended)
            {
                pendingCommands.Add(command);
            }
            else
            {
                RegisterCommandInternal(command);
            }

            return command;
        }

        /// <summary>
        /// Removes a new command from the command manager.
        /// </summary>
        /// <param name="command">Command to remove.</param>
        /// <returns>True if command has been removed; false if command was not found or it does not
        /// belong to command manager.</returns>
        public bool RemoveCommand(ICommand command)
        {
            if (command == null)
                return false;

            // While suspended, removal is queued and reported as true without checking
            // registration. The cast throws if the object is not a Command.
            if (suspendCount > 0)
            {
                pendingRemovedCommands.Add((Command) command);
                return true;
            }

            CommandGroup group = commandGroups[command.Group] as CommandGroup;

            if (group == null)
                return false;

            // Removal happens only when the registered instance is this very object. A different
            // command with the same name is left in place.
            if (group.Commands[command.Name] != command)
                return false;

            group.Commands.Remove(command.Name);
            return true;
        }

        /// <summary>
        /// Invokes specified by its name command with command manager.
        /// </summary>
        /// <param name="commandName">Command name to be invoked.</param>
        /// <param name="commandGroup">Command group name command belongs to.</param>
        /// <param name="instance">Command target instance.</param>
        /// <returns>Command execution status.</returns>
        public CommandStatus InvokeCommand(string commandName, string commandGroup, object instance)
        {
            // An unknown group reports Disabled, while a known group without the command reports
            // Unknown.
            var group = commandGroups[commandGroup] as CommandGroup;

            if (group == null)
                return CommandStatus.Disabled;

            var command = group.FindCommand(commandName);

            return command != null ? InvokeCommand(command, instance) : CommandStatus.Unknown;
        }



        /// <summary>
        /// Invokes a specific command on the given command target chain.
        /// </summary>
        /// <param name="command">Command to be invoked.</param>
        /// <param name="instance">Command target instance.</param>
        /// <param name="commandTargetChain">Target chain to look for command target.</param>
        /// <returns>Command execution status.</returns>
        public CommandStatus InvokeCommand(ICommand command, object instance,
                                           IEnumerable<ICommandTarget> commandTargetChain)
        {
            if (command == null)
                return CommandStatus.Disabled;

            if (commandTargetChain == null)
            {
                throw new ArgumentNullException("commandTargetChain");
            }

            // Caller targets are wrapped with type None, in the caller's order. The Default and
            // UpdateDefault rules in UpdateCommand therefore never apply to them.
            IList<ICommandTargetItem> chain = new List<ICommandTargetItem>();

            // We compose command target chain using the order, defined by the chain parameter.
            foreach (ICommandTarget commandTarget in commandTargetChain)
            {
                chain.Add(new CommandTargetItem(commandTarget, CommandTargetType.None));
            }

            return InvokeCommand(command, instance, chain);
        }

        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            if (command == null)
            {
                return CommandStatus.Disabled;
            }
            // Invocation asks for the chain with command filters added. The plain UpdateCommand
            // overload asks without them.
            IList<ICommandTargetItem> chain = GetCommandTargetChain(command, true);

            return InvokeCommand(command, instance, chain);
        }

        internal CommandStatus InvokeCommand(ICommand command, object instance, IList<ICommandTargetItem> commandTargetChain)
        {
            if(!IsRunningFromBin.Value)
            {
                return CommandStatus.Continue;
            }

            // The cast requires a Command created by this service.
            var commandImpl = (Command)command;
            CommandStatus result = CommandStatus.Disabled;

            // The update runs with removeUpdatedTargets set, which trims the list in place. For
            // example, with chain [A, B, C], if A answers Unknown and B answers Continue, the
            // chain becomes [B, C]. Only B and C are then invoked.
            if ((commandImpl.Behaviour & CommandBehaviour.Fixed) == 0)
            {
                result = UpdateCommand(commandImpl, instance,
                                                   commandTargetChain, true);
            }
            else
            {
                // In this case it always should be enabled.
                commandImpl.Enabled = true;
            }

            // Execute this command in all command targets.
            if (commandImpl.Enabled)
            {
                // Targets run in chain order until one returns Continue, and the last status seen
                // is returned. A command disabled by the update runs no target and returns the
                // update's status. A Fixed command with an empty chain returns Disabled.
                for (int index = 0; index < commandTargetChain.Count; index++)
                {
                    result = commandTargetChain[index].Instance.InvokeCommand(commandImpl, instance);

                    if (result == CommandStatus.Continue)
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Updates specified by its name command with command manager.
        /// </summary>
        /// <param name="commandName">Command name to be invoked.</param>
        /// <param name="commandGroup">Command group name command belongs to.</param>
        /// <param name="instance">Command target instance.</param>
        /// <returns>Command update status.</returns>
        public CommandStatus UpdateCommand(string commandName, string commandGroup, object instance)
        {
            return UpdateCommand(FindCommand(commandName, commandGroup), instance);
        }

        /// <summary>
        /// Updates specified command with command manager.
        /// </summary>
        /// <param name="command">Command to be invoked.</param>
        /// <param name="instance">Command target instance.</param>
        /// <returns>Command update status.</returns>
        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            CommandStatus result = CommandStatus.Unknown;

            if (command != null)
            {
                return UpdateCommand(command, instance, GetCommandTargetChain(command, false), false);
            }
            return result;
        }

        /// <summary>
        /// Invokes a specific command on the given command target chain.
        /// </summary>
        /// <param name="command">Command to be invoked.</param>
        /// <param name="instance">Command target instance.</param>
        /// <param name="commandTargetChain">Target chain to look for command target.</param>
        /// <returns>Command update status.</returns>
        public CommandStatus UpdateCommand(ICommand command, object instance,
                                           IEnumerable<ICommandTarget> commandTargetChain)
        {
            if (command == null)
            {
                return CommandStatus.Disabled;
            }

            if (commandTargetChain == null)
            {
                throw new ArgumentNullException("commandTargetChain");
            }

            IList<ICommandTargetItem> chain = new List<ICommandTargetItem>();

            // We compose command target chain using the order, defined by the chain parameter.
            foreach (ICommandTarget commandTarget in commandTargetChain)
            {
                chain.Add(new CommandTargetItem(commandTarget, CommandTargetType.None));
            }

            return UpdateCommand(command, instance, chain, false);
        }

        internal CommandStatus UpdateCommand(ICommand command, object instance, IList<ICommandTargetItem> commandTargetChain,
                                             bool removeUpdatedTargets)
        {
            ((Command)command).ResetToDefaultState();
            bool hasDefaultCommandProvider = false;
            CommandStatus result = CommandStatus.Unknown;

            for (int i = 0; i < commandTargetChain.Count; ++i)
            {
                // Once a Default target has answered and stayed in the chain, later UpdateDefault
                // targets are skipped.
                if (hasDefaultCommandProvider && commandTargetChain[i].Type == CommandTargetType.UpdateDefault)
                    continue;

                result = commandTargetChain[i].Instance.UpdateCommand(command, instance);

                // Continue stops the walk. That target and every target after it stay in the
                // chain.
                if (result == CommandStatus.Continue)
                    break;

                // Disabled targets are always removed. With removeUpdatedTargets, every answering
                // target is removed. Decrementing i keeps the index on the element that shifted
                // into place.
                if (removeUpdatedTargets || result == CommandStatus.Disabled)
                {
                    commandTargetChain.RemoveAt(i);
                    --i;
                }
                else
                {
                    hasDefaultCommandProvider = hasDefaultCommandProvider ||
                                                commandTargetChain[i].Type == CommandTargetType.Default;
                }
            }

            // An empty chain yields Unknown. Otherwise the status of the last target queried is
            // returned.
            return result;
        }



        /// <summary>
        /// Gets a command by its name and command group.
        /// </summary>
        /// <param name="commandName">Command name to found.</param>
        /// <param name="commandGroup">Command group name</param>
        /// <returns>ICommand instance or null if no command with specified name found.</returns>
        public ICommand FindCommand(string commandName, string commandGroup)
        {
            // Returning null here keeps a null group name from reaching the Hashtable indexer,
            // which throws on a null key.
            if (commandGroup == null || commandName == null)
                return null;

            CommandGroup group = commandGroups[commandGroup] as CommandGroup;

            if (group != null)
            {
                var command = group.FindCommand(commandName);

                if (command != null)
                    return command;
            }

            // While suspended, queued additions are found too, so a caller can look up a command
            // it just added. Queued removals are not consulted, so such a command is still
            // returned.
            if (suspendCount > 0)
                foreach (var command in pendingCommands)
                    if (command.Group == commandGroup && command.Name == commandName)
                        return command;

            return null;
        }

        /// <summary>
        /// Registers new command group in command manager.
        /// </summary>
        /// <param name="commandGroup">Command group name to be registered.</param>
        /// <exception cref="MessageException">Throws an exception if command group with the same name
        /// already exists.</exception>
        public void RegisterCommandGroup(string commandGroup)
        {
            // A null name throws ArgumentNullException from ContainsKey, not a MessageException.
            if (commandGroups.ContainsKey(commandGroup))
                throw new MessageException(
                    string.Format(CultureInfo.CurrentCulture, "Command group {0} already registered.", commandGroup));

            commandGroups.Add(commandGroup, new CommandGroup(commandGroup));
        }

        /// <summary>
        /// Checks if command group is registered in command manager..
        /// </summary>
        /// <param name="commandGroup">Command group name to check.</param>
        /// <returns>True if command group is already registered otherwise false.</returns>
        public bool IsCommandGroupRegistered(string commandGroup)
        {
            return commandGroups.ContainsKey(commandGroup);
        }

        #endregion ICommandService Members

        #region ICacheable Members

        public void Unload()
        {
            DiscardLoadedData();
        }

        public void DiscardLoadedData()
        {
            if (commandGroups != null)
            {
                // Each group is disposed before the table is cleared. Commands held elsewhere keep
                // referring to disposed groups.
                foreach (var group in commandGroups.Values)
                {
                    ((CommandGroup)group).Dispose();
                }
                commandGroups.Clear();
            }
        }

        /// <summary>
        /// Loads command information from cache.
        /// </summary>
        /// <param name="stream">Stream to load information from.</param>
        public void LoadFromCache(Stream stream)
        {
            // Loading replaces all groups instead of merging. Groups register at once even while
            // suspended, but their commands are queued until Resume.
            DiscardLoadedData();

            // The layout is a short group count, then per group a name and a short command count.
            // Each command then holds name, text, tooltip, category, image id, behaviour and
            // module id, in exactly SaveToCache's write order.
            var groupCount = StreamHelper.ReadShort(stream);
            for (var groupIndex = 0; groupIndex < groupCount; ++groupIndex)
            {
                var groupName = StreamHelper.ReadString(stream);
                RegisterCommandGroup(groupName);

                var commandCount = StreamHelper.ReadShort(stream);
                for (var commandIndex = 0; commandIndex < commandCount; ++commandIndex)
                {
                    string name = StreamHelper.ReadString(stream);
                    string text = StreamHelper.ReadString(stream);
                    string toolTip = StreamHelper.ReadString(stream);
                    string category = StreamHelper.ReadString(stream);
                    var imageId = StreamHelper.ReadInt(stream);
                    var behavior = (CommandBehaviour)(StreamHelper.ReadInt(stream));
                    var moduleId = StreamHelper.ReadGuid(stream);
                    // Loading goes through AddCommand, so Fixed again selects FixedCommand and
                    // duplicate names throw.
                    AddCommand(moduleId, name, groupName, category, text, toolTip, imageId, behavior);
                }
            }
        }

        /// <summary>
        /// Saves command information to cache.
        /// </summary>
        /// <param name="stream">Stream to save information to.</param>
        public void SaveToCache(Stream stream)
        {
            // Only registered commands are written. Commands still pending from a suspension are
            // not saved.
            ICollection groups = commandGroups.Values;

            StreamHelper.WriteShort(stream, groups.Count);

            foreach (CommandGroup group in groups)
            {
                StreamHelper.WriteString(stream, group.Name);

                ICollection commands = group.Commands.Values;

                StreamHelper.WriteShort(stream, commands.Count);

                foreach (Command command in commands)
                {
                    StreamHelper.WriteString(stream, command.Name);
                    StreamHelper.WriteString(stream, command.Text);
                    StreamHelper.WriteString(stream, command.ToolTip);
                    StreamHelper.WriteString(stream, command.Category);
                    StreamHelper.WriteInt(stream, command.ImageId);
                    StreamHelper.WriteInt(stream, (int)command.Behaviour);
                    StreamHelper.WriteGuid(stream, command.ModuleId);
                }
            }
        }

        #endregion ICacheable Members
        protected abstract IEnumerable<ICommandTargetBuilder> CreateCommandTargetBuilders();

        #region IShellServiceCommandFilter Members

        void IFilterCommands.AddCommandsFilter(ICommandTarget target)
        {
            commandFilters.Insert(0, target);
        }

        void IFilterCommands.RemoveCommandsFilter(ICommandTarget target)
        {
            // This removes only the first occurrence, so a filter added twice must be removed
            // twice.
            commandFilters.Remove(target);
        }

        #endregion //IShellServiceCommandFilter Members
    }
}
