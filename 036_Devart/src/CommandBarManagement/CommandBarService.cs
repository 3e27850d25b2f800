/*
 * Gathers the command bars and controls the add-in declares, arranges them into a tree, and saves
 * or loads that tree through a stream; loading turns the cached bars into adapters that join them
 * to the host IDE command bars through a DevExpress BarManager. Command state and invocation go
 * first to an explicit target, then to popup providers registered per object type, then to the
 * global command service. Context menus are built from provider commands after dropping any that
 * the state check hides. The Add methods must run before SaveToCache, which builds the tree;
 * LoadFromCache fills the adapters that the indexers, Count, enumeration and Unload read.
 */
namespace CommandBarManagement {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;

    using DevExpress.XtraBars;

    using Devart;
    using Devart.Shell;
    using Devart.Shell.Utils;
    using Devart.SytaTor.SqlServer.Addin.Shell;

    using EnvDTE;
    using EnvDTE80;
    using Microsoft.VisualStudio.CommandBars;

    internal partial class CommandBarService : ICommandBarService {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandBarService() {
            // Reads the bar manager from the global service table under the key "BarManager"; a
            // null entry stays null, and an entry of another type makes the cast throw.
            this.barManager = (BarManager) ServiceManager.Globals["BarManager"];
            this.InitializeCommandBars();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeCommandBars() {
            // The shell must have been started with AddInInitParameters, because the as-cast
            // yields null otherwise and reading DTE on the next line then throws.
            AddInInitParameters parameters = ((ShellBase) ServiceManager.GetService<IShell>()).InitParameters as AddInInitParameters;
            DTE2 dte = parameters.DTE;
            this.commandBars = (Microsoft.VisualStudio.CommandBars.CommandBars) dte.CommandBars;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateAdapters(List<CommandBarCache.CachedCommandBarItem> allBars) {
            CommandBar hostBar;
            CommandBarIntegration.CommandBarAdapter adapter;
            foreach (CommandBarCache.CachedCommandBarItem bar in allBars) {
                // Only main-menu bars are hosted on the IDE's "Menubar" bar; every other bar type
                // gets a null host.
                hostBar = bar.GetBarType() == CommandBarType.MainMenu ? CommandBarHelpers.CommandBarUtils.FindCommandBarByName(this.commandBars, "Menubar") : null;
                adapter = this.CreateAdapter(bar, hostBar);
                if (!bar.GetIsVisible()) {
                    // Adapters are keyed by bar name, and Dictionary.Add throws on a repeated
                    // name, so loading the same bars twice without Unload fails here.
                    this.adapters.Add(bar.Name, adapter);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CommandBarIntegration.CommandBarAdapter CreateAdapter(CommandBarCache.CachedCommandBarItem bar, CommandBar hostBar) {
            CommandBarIntegration.CommandBarAdapter adapter = new CommandBarIntegration.CommandBarAdapter(this.barManager, bar, hostBar);
            if (!bar.GetIsVisible()) {
                foreach (global::Addin.Menus.CommandBarControlBase child in bar.GetChildren()) {
                    CommandBarCache.CachedCommandBarItem childBar = child as CommandBarCache.CachedCommandBarItem;
                    if (childBar == null) {
                        adapter.AddControlSpec((global::AddInCommandBarControl.CommandBarItem) child);
                    } else {
                        foreach (CommandBarIntegration.CommandBarAdapter.CommandBarEntry entry in adapter.GetBarEntries()) {
                            adapter.AddChildAdapter(this.CreateAdapter(childBar, entry.GetCommandBar()));
                        }
                    }
                }
            }
            adapter.Visible = bar.GetIsTemporary();
            return adapter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unload() {
            // Each adapter is disposed before the map is cleared; afterwards the name indexer
            // returns null and Count is zero.
            foreach (CommandBarIntegration.CommandBarAdapter adapter in this.adapters.Values) {
                adapter.Dispose();
            }
            this.adapters.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Type> GetDistinctTypes(ICollection objects) {
            List<Type> types = new List<Type>(objects.Count);
            Type type;
            foreach (object item in objects) {
                type = item.GetType();
                if (!types.Contains(type)) {
                    types.Add(type);
                }
            }
            return types;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<ICommand, CommandInfo> CollectPopupCommands(ICommand command, ICollection objects, ICommandTarget target) {
            Dictionary<ICommand, CommandInfo> commands = new Dictionary<ICommand, CommandInfo>();
            IPopupProvider targetProvider = target as IPopupProvider;
            if (targetProvider != null) {
                this.AddPopupCommands(command, objects, targetProvider, commands);
            }
            IPopupProvider provider;
            foreach (object item in objects) {
                provider = null;
                this.popupProviders.TryGetValue(item.GetType(), out provider);
                this.AddPopupCommands(command, item, provider, commands);
            }
            this.RemoveHiddenCommands(commands, objects, target);
            return commands;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddPopupCommands(ICommand command, object objects, IPopupProvider provider, Dictionary<ICommand, CommandInfo> list) {
            if (provider != null) {
                IList<CommandInfo> popupCommands = provider.GetPopupCommands(objects, command);
                if (popupCommands != null) {
                    foreach (CommandInfo info in popupCommands) {
                        // Skips duplicates instead of letting Dictionary.Add throw, so the first
                        // provider that offers a command keeps it.
                        if (! list.ContainsKey(info.Command)) {
                            list.Add(info.Command, info);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveHiddenCommands(Dictionary<ICommand, CommandInfo> commands, ICollection objects, ICommandTarget target) {
            // Hidden commands are gathered in a separate list because removing dictionary entries
            // while enumerating it throws InvalidOperationException.
            List<ICommand> hidden = new List<ICommand>();
            CommandStatus status;
            foreach (KeyValuePair<ICommand, CommandInfo> pair in commands) {
                // Resets the status for each command, so one command's result never leaks into the
                // next check.
                status = CommandStatus.Unknown;
                if (!this.UpdateCommandState(pair.Key, objects, target, ref status)) {
                    hidden.Add(pair.Key);
                }
            }
            foreach (ICommand command in hidden) {
                commands.Remove(command);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateCommandState(ICommand command, ICollection objects, ICommandTarget target, ref CommandStatus status) {
            command.Enabled = (command.Behaviour & CommandBehaviour.Disabled) == CommandBehaviour.None;
            command.Visible = (command.Behaviour & CommandBehaviour.Hidden) == CommandBehaviour.None;
            if (target != null) {
                status = target.UpdateCommand(command, objects);
                if (status == CommandStatus.Supported && !command.Visible) {
                    return false;
                }
            }
            if (status != CommandStatus.Supported) {
                if (objects == null) {
                    ServiceManager.Commands.UpdateCommand(command, null);
                }
                else if (objects.Count > 1) {
                    // With three objects of two types, two providers are asked, each with the full
                    // collection.
                    IList<Type> list = this.GetDistinctTypes(objects);
                    foreach (Type type in list) {
                        IPopupProvider pp = this.GetPopupProvider(type);
                        if (pp != null) {
                            status = pp.UpdateCommand(command, objects);
                            if (status == CommandStatus.Supported && !command.Visible) {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPopupProvider GetPopupProvider(Type type) {
            IPopupProvider provider;
            // Lookup is by exact type, so a provider registered for a base type is not found for a
            // derived type.
            this.popupProviders.TryGetValue(type, out provider);
            return provider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandStatus InvokeCommand(ICommand command, ICollection objects, ICommandTarget target) {
            // The target updates the command first and is invoked only if it reports Supported and
            // the command is enabled. Otherwise the call falls back to the global service when
            // there are no objects, or to the per-type providers when there are several, stopping
            // at the first that invokes. The global-service branch leaves the returned status as
            // it was.
            CommandStatus status = CommandStatus.Unknown;
            if (target != null) {
                status = target.UpdateCommand(command, objects);
                if (status == CommandStatus.Supported && command.Enabled) {
                    status = target.InvokeCommand(command, objects);
                }
            }
            if (status != CommandStatus.Supported) {
                if (objects == null) {
                    ServiceManager.Commands.InvokeCommand(command, null);
                }
                else if (objects.Count > 1) {
                    IList<Type> list = this.GetDistinctTypes(objects);
                    foreach (Type type in list) {
                        IPopupProvider pp = this.GetPopupProvider(type);
                        if (pp != null) {
                            status = pp.UpdateCommand(command, objects);
                        }
                        if (status == CommandStatus.Supported && command.Enabled) {
                            status = pp.InvokeCommand(command, objects);
                            break;
                        }
                    }
                }
            }
            return status;
        }

        public bool PopupMenuVisible {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Always reports no popup menu as visible.
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterPopupProvider(Type type, IPopupProvider provider) {
            // Each type can map to only one provider; registering a second one throws
            // MessageException instead of replacing the first.
            if (this.popupProviders.ContainsKey(type)) {
                throw new MessageException(
                    string.Format(ServiceManager.CultureInfo, "Popup provider for \"{0}\" already registered.", new object[] { type }));
            }
            this.popupProviders[type] = provider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowPopup(Point point, ICollection objects, ICommandTarget target) {
            PopupMenus.CommandPopupMenu menu = new PopupMenus.CommandPopupMenu(this.barManager, objects, target);
            // Passes null as the command, so providers are asked for their commands without one
            // given.
            Dictionary<ICommand, CommandInfo> commands = this.CollectPopupCommands(null, objects, target);
            menu.Show(point, commands);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowPopup(string commandBarName, Point point, ICommandTarget target) {
            // An unknown bar name shows nothing.
            ICommandBar bar = this[commandBarName];
            if (bar != null) {
                bar.ShowPopup(point, target);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandStatus UpdateCommand(ICommand command, ICollection objects, ICommandTarget target) {
            // A missing target reports Disabled at once, with no provider or global fallback,
            // unlike InvokeCommand.
            if (target == null) {
                return CommandStatus.Disabled;
            }
            return target.UpdateCommand(command, objects);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildHierarchy() {
            CommandBarCache.CachedCommandBarItem bar;
            foreach (global::AddInCommandBarControl.CommandBarItem control in this.controls) {
                bar = this.FindBar(control.GetTooltip());
                if (bar == null) {
                    throw new ArgumentException(
                        string.Format("Parameter commandBarName invalid. Command bar {0} doesn't exist.", control.GetTooltip()));
                }
                bar.InsertChildSorted(control);
            }
            int i;
            CommandBarCache.CachedCommandBarItem current, parent;
            for (i = 0; i < this.bars.Count; i++) {
                current = this.bars[i];
                if (current.GetBarType() != CommandBarType.Docked && current.GetBarType() != CommandBarType.Float) {
                    parent = null;
                    if (!string.IsNullOrEmpty(current.GetToolTip())) {
                        if ((parent = this.FindBar(current.GetToolTip())) != null) {
                            parent.InsertChildSorted(current);
                            // The post-decrement makes the loop recheck the slot that the next bar
                            // shifted into. For bars [A, B under A, C], B is moved at i=1, i
                            // returns to 0, and the loop continues with C at 1.
                            this.bars.RemoveAt(i--);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CommandBarCache.CachedCommandBarItem FindBar(string commandBarName) {
            // Returns the first bar that answers to the name, counting names added later through
            // AddNameIfMissing, or null.
            return this.bars.Find(delegate(CommandBarCache.CachedCommandBarItem currentBar) { return currentBar.HasName(commandBarName); });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCommandBar(CommandBarType type, string name, string text, string parentName, int position, bool visible, string reserved1, string reserved2, Guid barId) {
            // A bar of the same type is reused when it already has the name, when both it and the
            // new bar sit under "Menubar", or whenever parentName is empty. For example, a second
            // docked bar with no parent becomes an extra name on the first.
            CommandBarCache.CachedCommandBarItem bar =
                this.bars.Find(delegate(CommandBarCache.CachedCommandBarItem currentBar) {
                    return (currentBar.GetBarType() == type) &&
                           (currentBar.HasName(name) || ((currentBar.GetToolTip() == parentName) && (parentName == "Menubar")) ||
                            (string.IsNullOrEmpty(parentName)));
                });
            if (bar == null) {
                if (parentName == "Menubar") {
                    // For bars under the main menu, the given position is replaced by one found
                    // relative to the "Tools" control on the host menu bar.
                    position = CommandBarHelpers.CommandBarUtils.FindControlPosition(
                        CommandBarHelpers.CommandBarUtils.FindCommandBarByName(this.commandBars, parentName), this.dteCommands, "Tools", true);
                }
                bar = new CommandBarCache.CachedCommandBarItem(type, name, text, parentName, position, visible);
                this.bars.Add(bar);
            }
            else {
                bar.AddNameIfMissing(name);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBarComboBox(CommandBarControlType type, string name, string text, string commandBarName, int position, int width, bool beginGroup) {
            // Controls are only buffered here; they are attached to their bars when BuildHierarchy
            // runs during SaveToCache.
            this.controls.Add(new global::AddInCommandBarControl.CommandBarItem(type, name, text, commandBarName, position, width, beginGroup));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBarControl(CommandBarControlType type, string name, string text, string commandBarName, int position, CommandBarItemFlags flags) {
            // Begin-group is set only when flags equals BeginGroup exactly, so a combination that
            // includes it does not count.
            this.controls.Add(new global::AddInCommandBarControl.CommandBarItem(type, name, text, commandBarName, position, 0, (flags == CommandBarItemFlags.BeginGroup)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBarControl(CommandBarControlType type, string name, string text, string commandBarName, int position, string reserved) {
            // The reserved argument is ignored, and the control gets width 0 and no group break.
            this.controls.Add(new global::AddInCommandBarControl.CommandBarItem(type, name, text, commandBarName, position, 0, false));
        }

        public ICommandBar this[string name] {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                CommandBarIntegration.CommandBarAdapter adapter;
                if (!this.adapters.TryGetValue(name, out adapter)) return null;
                return adapter;
            }
        }

        public ICommandBar this[int index] {
            // Copies the adapters into a new list on every call, so positional access costs O(n)
            // and follows the dictionary's enumeration order.
            get { return new List<CommandBarIntegration.CommandBarAdapter>(this.adapters.Values)[index]; }
        }

        public int Count {
            get { return this.adapters.Count; }
        }

        public bool IsSynchronized {
            get { return false; }
        }

        public object SyncRoot {
            // Locking on the adapter map is left to callers, since IsSynchronized is false.
            get { return this.adapters; }
        }

        public void CopyTo(Array array, int index) {
            ((System.Collections.ICollection)this.adapters.Values).CopyTo(array, index);
        }

        public System.Collections.IEnumerator GetEnumerator() {
            return this.adapters.Values.GetEnumerator();
        }

        // The host IDE asks each command's state itself when it shows a bar.
        public void UpdateControls() {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DiscardLoadedData() {
            foreach (CommandBarCache.CachedCommandBarItem bar in this.bars) {
                bar.DiscardLoadedData();
            }
            this.controls.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadFromCache(Stream stream) {
            // Reads the same layout that SaveToCache writes: a count followed by that many bars.
            // The loaded bars feed only the adapters and are not added to the bar list.
            int count = StreamHelper.ReadInt(stream);
            List<CommandBarCache.CachedCommandBarItem> loadedBars = new List<CommandBarCache.CachedCommandBarItem>(count);
            for (int index = 0; index < count; index++) {
                CommandBarCache.CachedCommandBarItem bar = new CommandBarCache.CachedCommandBarItem();
                bar.LoadFromCache(stream);
                loadedBars.Add(bar);
            }
            this.CreateAdapters(loadedBars);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToCache(Stream stream) {
            // The tree must be built before counting, so that the stored count covers only
            // top-level bars and each child is saved inside its parent.
            this.BuildHierarchy();
            StreamHelper.WriteInt(stream, this.bars.Count);
            foreach (CommandBarCache.CachedCommandBarItem bar in this.bars) {
                bar.SaveToCache(stream);
            }
        }
       
        /// <summary>
        /// Read when positioning main-menu bars.
        /// </summary>
        private EnvDTE80.Commands2 dteCommands;
        private Microsoft.VisualStudio.CommandBars.CommandBars commandBars;
        private BarManager barManager;
        /// <summary>
        /// Adapters from the last load, keyed by bar name; they back the indexers, Count and
        /// enumeration.
        /// </summary>
        private Dictionary<string, CommandBarIntegration.CommandBarAdapter> adapters =
            new Dictionary<string, CommandBarIntegration.CommandBarAdapter>();
        private Dictionary<Type, IPopupProvider> popupProviders = new Dictionary<Type, IPopupProvider>();
        /// <summary>
        /// Bar definitions gathered by AddCommandBar; after BuildHierarchy only top-level bars
        /// remain here.
        /// </summary>
        private List<CommandBarCache.CachedCommandBarItem> bars = new List<CommandBarCache.CachedCommandBarItem>();
        /// <summary>
        /// Controls waiting for BuildHierarchy to place them into their bars.
        /// </summary>
        private List<global::AddInCommandBarControl.CommandBarItem> controls = new List<global::AddInCommandBarControl.CommandBarItem>();
    }
}
