/*
 * Mirrors the add-in's cached command bar descriptions into the host IDE's automation command bars
 * and builds its own popup menus from the same items. A static constructor reads the shell's init
 * parameters once and caches the IDE command and command bar collections, plus a shortcut registry
 * that it registers with the shell. Each instance creates or attaches to host bars in its
 * constructor, according to the bar type. AddControlSpec then records every item and, except on
 * menus, finds or creates a named IDE command and places a control for it on each host bar.
 * ShowPopup builds a popup from the recorded items after refreshing command status, and Dispose
 * removes child adapters first, then the created controls, then the bars this adapter owns.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using Devart.Shell;
using Devart.SytaTor.SqlServer.Addin.Shell;
using CommandBarCache;
using System.Drawing;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using AddInCommandBarControl;
using System.Reflection;
using CommandBarHelpers;
using PopupMenus;
using ShortcutRegistration;

namespace CommandBarIntegration {   using Command = EnvDTE.Command;
    internal class CommandBarAdapter : ICommandBar, IDisposable 
    {         
      

        /// <summary>
        /// Name and Type are set here because AddCommandBarControl reads Type later. m_isMenu
        /// decides whether AddControlSpec creates host controls, and m_barManager is used only by
        /// ShowPopup.
        /// </summary>
        public CommandBarAdapter(DevExpress.XtraBars.BarManager barManager, CachedCommandBarItem cbInfo, CommandBar rootVSBar) {
            Name = cbInfo.Name;
            Type = cbInfo.GetBarType();           
            m_isMenu = (cbInfo.GetBarType() == CommandBarType.Menu);
            m_barManager = barManager;
            CreateVsCommandBar(cbInfo, rootVSBar);
        }

        /// <summary>
        /// Static fields are shared by every instance and are filled once by the static
        /// constructor.
        /// </summary>
        private static AddIn m_addInInstance;
        private static Commands2 m_commands;
        private static Microsoft.VisualStudio.CommandBars.CommandBars m_commandBars;
        private bool m_isMenu;
        private DevExpress.XtraBars.BarManager m_barManager;
        private static AddInInitParameters m_initParameters;
        private static ShortcutRegistry m_contextDescriptionUtility;

        /// <summary>
        /// Runs before the first adapter is created. It requires the IShell service to be an
        /// AddInShell whose InitParameters are AddInInitParameters, because both casts are used
        /// without checks.
        /// </summary>
        static CommandBarAdapter() {

            AddInShell shell = ServiceManager.GetService<IShell>() as AddInShell;
            m_initParameters = (AddInInitParameters)shell.InitParameters;

            m_addInInstance = m_initParameters.AddInInstance;
            m_commands = (EnvDTE80.Commands2)m_initParameters.DTE.Commands;
            m_commandBars = (Microsoft.VisualStudio.CommandBars.CommandBars)m_initParameters.DTE.CommandBars;
            m_contextDescriptionUtility = new ShortcutRegistry(m_commands, m_initParameters);

            // The same registry later supplies the initial key bindings for commands created in
            // CreateVsCommandBarControl.
            shell.RegisterShortcuts(m_contextDescriptionUtility);
        }

        /// <summary>
        /// Pairs a host bar with an offset that AddCommandBarControl adds to each item's position.
        /// The offset stays 0 unless AddBar sets it for menu bars.
        /// </summary>
        internal class CommandBarEntry
        {
            public CommandBarEntry(CommandBar commandBar)
            {
                SetCommandBar(commandBar);
            }

            public CommandBar GetCommandBar()
            {
                return m_commandBar;
            }

            public void SetCommandBar(CommandBar commandBar)
            {
                m_commandBar = commandBar;
            }

            public int GetPosition()
            {
                return m_toolbarPositionShift;
            }

            public void SetPosition(int position)
            {
                m_toolbarPositionShift = position;
            }

            private CommandBar m_commandBar;
            private int m_toolbarPositionShift;
        }

        /// <summary>
        /// Host bars that receive this adapter's controls. For menus, AddBar replaces the whole
        /// list with the wrappers returned by the helper.
        /// </summary>
        private List<CommandBarEntry> m_vsCommandBars = new List<CommandBarEntry>();

        /// <summary>
        /// Child adapters are disposed together with this one.
        /// </summary>
        private List<CommandBarAdapter> m_childBars = new List<CommandBarAdapter>();

        /// <summary>
        /// Every control placed or reused on a host bar is kept here so that Dispose can delete it.
        /// </summary>
        private List<Microsoft.VisualStudio.CommandBars.CommandBarControl> m_vsCommandBarControls =
                new List<Microsoft.VisualStudio.CommandBars.CommandBarControl>();

        /// <summary>
        /// Item specs are kept for all bar types, menus included, because ShowPopup builds its menu
        /// from this list.
        /// </summary>
        private List<CommandBarItem> m_commandInfoList = new List<CommandBarItem>();

        public List<CommandBarEntry> GetBarEntries()
        {
            return m_vsCommandBars;
        }
     
        public void AddChildAdapter(CommandBarAdapter childBar)
        {
            m_childBars.Add(childBar);
        }

        /// <summary>
        /// The spec is always recorded. Menu adapters return before creating host controls, so
        /// their items appear only through ShowPopup.
        /// </summary>
        public void AddControlSpec(CommandBarItem cardData) {
            m_commandInfoList.Add(cardData);
            if (m_isMenu)
                return;
            CreateVsCommandBarControl(cardData);            
        }

        /// <summary>
        /// Resolves the shell command (which throws if it is missing or its name is invalid),
        /// fetches its initial shortcuts, and finds or creates the matching IDE command. For each
        /// host bar it then reuses a control already bound to that command or adds a new one. Each
        /// bar adds exactly one entry to m_vsCommandBarControls, so reused controls are deleted on
        /// Dispose as well.
        /// </summary>
        private void CreateVsCommandBarControl(CommandBarItem cardData) {
            string commandName = cardData.Name;
            string commandGroup = cardData.GetCaption();
            ICommand command = FindShellCommand(commandName, commandGroup);
            List<string> initialShortcuts = m_contextDescriptionUtility.GetShortcuts(commandName, commandGroup);
           
            vsCommandControlType type = (cardData.GetControlType() == CommandBarControlType.Menu) ? vsCommandControlType.vsCommandControlTypeButton : vsCommandControlType.vsCommandControlTypeButton;

            // Exclude CommandUIGUID parameter here to prevent specifing non-default command bar for this command.
            Command devenvCommand = CreateDevenvCommand(type, command, initialShortcuts);

            // if command already added to this command bar then skip it
            foreach (CommandBarEntry vsBar in m_vsCommandBars) {
                Microsoft.VisualStudio.CommandBars.CommandBarControl vsControl = null;
                // GetHostCommand scans the whole command collection for each control, so this
                // check costs roughly controls times commands per bar.
                foreach (Microsoft.VisualStudio.CommandBars.CommandBarControl control in vsBar.GetCommandBar().Controls) {
                    Command controlCommand = GetHostCommand(control);
                    // Compares by object identity against the command returned by
                    // CreateDevenvCommand.
                    if (controlCommand != null && Object.ReferenceEquals(devenvCommand, controlCommand)) {
                        vsControl = control;
                        break;
                    }
                }
                if (vsControl == null) {
                    vsControl = AddCommandBarControl(command, devenvCommand, cardData, vsBar);
                }                
                m_vsCommandBarControls.Add(vsControl);
            }
        }

        /// <summary>
        /// Maps a control to its command GUID and ID through CommandInfo, then searches all
        /// commands for that pair. Returns null for a null control or when no command matches.
        /// </summary>
        private Command GetHostCommand(Microsoft.VisualStudio.CommandBars.CommandBarControl control) {
            Command res = null;

            if (control != null) {
                string GUID;
                int id;
                m_commands.CommandInfo(control, out GUID, out id);

                foreach (Command command in m_commands) {
                    if (command.Guid == GUID && command.ID == id) {
                        res = command;
                        break;
                    }
                }
            }

            return res;
        }

        void CreateVsCommandBar(CachedCommandBarItem cbInfo, CommandBar rootVsBar) {
            AddBar(cbInfo, rootVsBar);
        }

        /// <summary>
        /// Built-in bars are left in place. A created bar that has a parent is removed by deleting
        /// the same-named popups from that parent, and a top-level bar is deleted directly. An
        /// exception ends the whole loop silently, so the remaining entries are skipped.
        /// </summary>
        private void RemoveVsBars() {
            try {
                foreach (CommandBarEntry entry in m_vsCommandBars) {
                    CommandBar vsBar = entry.GetCommandBar();
                    if (!vsBar.BuiltIn) {
                        CommandBar parentBar = CommandBarUtils.GetParentCommandBar(vsBar);
                        if (parentBar != null) {
                            CommandBarUtils.DeleteNamedPopups(parentBar, vsBar.Name, m_commandBars);
                        } else {
                            vsBar.Delete();
                        }
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// Each control is deleted inside its own try, so one failure does not stop the others.
        /// </summary>
        private void RemoveVsCommandBarControls() {
            foreach (Microsoft.VisualStudio.CommandBars.CommandBarControl control in m_vsCommandBarControls) {
                try {
                    control.Delete(true);
                } catch {
                }
            }
        }

        /// <summary>
        /// Builds recovery instructions that use the IDE name, the command UI file path from
        /// RegistryFile, and three product folders under Program Files, common application data and
        /// roaming application data. A dialog result of 1 passes the original exception to
        /// HandleException. If showing the dialog itself fails, the original exception is thrown
        /// again.
        /// </summary>
        void ShowRegistrationError(Exception ex) {
            try {
                string message =
                String.Format("The add-in may stop functioning due to an error that has occurred on registering SytaTor ZalbeLia commands. The reason of the error may be an incorrect commands cache of '{0}'. To resolve the issue, please perform the following: " +
                    "\r\n1. Close '{0}'." +
                    "\r\n2. Uninstall sytaTor ZalbeLia with all options being selected on the 'Uninstall options' page of the Uninstall wizard." +
                    "\r\n3. Please NOTE that after the changes described in this step, '{0}' toolbar customizations will be reset to defaults.\r\n  Delete the following file if it exists: {1}" +
                    "\r\n4. Remove the installation folder of sytaTor ZalbeLia that is usually as follows:\r\n  {2}" +
                    "\r\n5. Remove the folders below if they exist:\r\n  {3}\r\n  {4}" +
                    "\r\n6. Install sytaTor ZalbeLia once again.",
                    m_initParameters.DTE.Name, RegistryFile(), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Devart\sytaTor ZalbeLia"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Devart\sytaTor ZalbeLia"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Devart\sytaTor ZalbeLia"));

                int dialogResult = ServiceManager.Messages.ShowCustomMessage(ServiceManager.MainWindow, message, ServiceManager.Messages.DefaultCaption, 
                    new String[] { GlossaryRes.IgnoreButton, Devart.SytaTor.SqlServer.ZalbeLiaAddinSR.SendToDevartButton }, 1, 1, System.Windows.Forms.MessageBoxIcon.Error);
                if (dialogResult == 1) {
                    ServiceManager.HandleException(this, ex);                    
                }
            } catch {
                throw ex;
            }
        }

        /// <summary>
        /// Removes everything up to and including the first directory separator in RegistryRoot,
        /// then appends the rest to the roaming application data folder, followed by the LocaleID
        /// and CmdUI.PRF. For example, "Software\A\9.0" with locale 1033 gives
        /// AppData\A\9.0\1033\CmdUI.PRF. A root with no separator is used whole.
        /// </summary>
        private string RegistryFile() {
            string rootPath = m_initParameters.DTE.RegistryRoot;
            int slashPos = m_initParameters.DTE.RegistryRoot.IndexOf(Path.DirectorySeparatorChar);
            if (slashPos >= 0) {
                rootPath = m_initParameters.DTE.RegistryRoot.Remove(0, slashPos + 1);
            }
            rootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine(rootPath, m_initParameters.DTE.LocaleID.ToString()));
            rootPath = Path.Combine(rootPath, "CmdUI.PRF");
            return rootPath;
        }

        /// <summary>
        /// Added for correct icon image drawing.
        /// </summary>
        bool HasWrongHighContrastIconSet() {
            // True when the IDE major version is 10 or lower with an unknown host, or 9 or lower
            // with VisualStudio as host. For example, major 10 with VisualStudio gives false. When
            // true, new commands are created text-only and button icons are set through
            // IconHelper.
            AddInInitParameters initParameters = (AddInInitParameters)ServiceManager.Shell.InitParameters;
            return (initParameters.IdeVersion.Major <= 10 && initParameters.AddInIde == AddInIde.Unknown) || (initParameters.IdeVersion.Major <= 9 && initParameters.AddInIde == AddInIde.VisualStudio);
        }         

        #region Creating functions

        /// <summary>
        /// Toolbars become a popup under the root bar, and a null result from a failed creation is
        /// not added. Menus add no bar of their own and return null. Context menus get a new bar
        /// named by the caption. Any other type throws ArgumentException.
        /// </summary>
        CommandBar AddBar(CachedCommandBarItem cbInfo, CommandBar rootVsBar) {
            CommandBar newVsBar = null;

            switch (cbInfo.GetBarType()) {
                case CommandBarType.Toolbar:
                    newVsBar = CreateToolbar(cbInfo, rootVsBar);
                    if (newVsBar != null) {
                        m_vsCommandBars.Add(new CommandBarEntry(newVsBar));
                    }
                    break;
                case CommandBarType.Menu:
                    // If no wrapper bars are found, the item is only marked visible. Otherwise
                    // each bar's offset becomes the position of the Edit.Paste control, so item
                    // positions count from that control.
                    m_vsCommandBars = CommandBarUtils.GetCommandBarWrappers(m_initParameters);
                   
                    if (m_vsCommandBars.Count == 0) {
                        cbInfo.SetIsVisible(true);                        
                    } else {                        
                        foreach (CommandBarEntry vsBar in m_vsCommandBars) {                            
                            vsBar.SetPosition(CommandBarUtils.FindControlPosition(vsBar.GetCommandBar(), m_commands, @"Edit.Paste", false));
                        }
                    }
                    break;
                case CommandBarType.ContextMenu:
                    // The last argument marks the bar as temporary, so the IDE does not persist it
                    // between sessions.
                    newVsBar = m_commandBars.Add(cbInfo.GetCaption(), MsoBarPosition.msoBarTop, Missing.Value, true);
                    if (newVsBar != null) {
                        m_vsCommandBars.Add(new CommandBarEntry(newVsBar));
                    }
                    break;
                default:
                    throw new ArgumentException(String.Format("The command bar type '{0}' doesn't supported.", cbInfo.GetBarType()));
            }

            return newVsBar;
        }

        /// <summary>
        /// Same-named popups are first deleted from the root bar so that a repeated registration
        /// does not leave duplicates. AddCommandBar with the menu type creates a popup whose Parent
        /// is the CommandBarPopup, and that popup gets the caption and group separator. On failure
        /// the error dialog is shown and the bar is returned as far as it was built, which may be
        /// null.
        /// </summary>
        CommandBar CreateToolbar(CachedCommandBarItem cbInfo, CommandBar rootVsBar) {
            if (rootVsBar != null) {
                CommandBarUtils.DeleteNamedPopups(rootVsBar, cbInfo.Name, m_commandBars);
            }
            CommandBar vsBar = null;
            try {
                vsBar = (CommandBar)m_commands.AddCommandBar(cbInfo.Name, vsCommandBarType.vsCommandBarTypeMenu, rootVsBar, cbInfo.Position);
                CommandBarPopup vsBarPopup = (CommandBarPopup)vsBar.Parent;
                vsBarPopup.Caption = cbInfo.GetCaption();
                vsBarPopup.BeginGroup = cbInfo.BeginGroup;
            } catch (Exception ex) {
                ShowRegistrationError(ex);
            }

            return vsBar;
        }
       

        /// <summary>
        /// Called both when controls are built and on every ShowPopup, so a missing or badly named
        /// command throws at either point.
        /// </summary>
        ICommand FindShellCommand(string commandName, string commandGroup) {
            ICommand command = ServiceManager.GetService<ICommandService>().FindCommand(commandName, commandGroup);
            if (command == null)
                throw new ArgumentException(String.Format("Command {0} in group {1} doesn't exist", commandName, commandGroup));
            if (!AddInCommandNameHelper.IsCommandNameValid(commandName))
                throw new ArgumentException(String.Format("Command name {0} is invalid. You need to remove next invalid characters from command name : '{1}'", commandName, AddInCommandNameHelper.InvalidComandNameCharacters));
            return command;
        }

        /// <summary>
        /// Lookup order is the native name for the system flag, then, for system commands only, the
        /// non-system name, and only then a new named command. The icon is used only when an image
        /// exists and the high-contrast workaround is off. Any creation failure is wrapped in
        /// InvalidOperationException.
        /// </summary>
        Command CreateDevenvCommand(vsCommandControlType commandControlType, ICommand command, List<string> initialShortcuts) {
            Image image = ServiceManager.Images.GetImage(command.ImageId);
            bool isIconVisible = image != null && !HasWrongHighContrastIconSet();

            object[] contextGUIDs = new object[] { };
            bool isSystem = AddInCommandNameHelper.IsSystemCommand(command);
            Command devenvCommand = FindTextCommand(command, isSystem);
            if (devenvCommand == null) {
                if (isSystem) {
                    devenvCommand = FindTextCommand(command, false);
                }
            }
            if (devenvCommand == null) {
                try {
                    devenvCommand = m_commands.AddNamedCommand2(m_addInInstance, AddInCommandNameHelper.FullName(command), command.Text, command.ToolTip,
                             false, image, ref contextGUIDs, (int)AddInCommandNameHelper.GetCommandStatus(command),
                            isIconVisible ? (int)vsCommandStyle.vsCommandStylePictAndText : (int)vsCommandStyle.vsCommandStyleText, commandControlType);
                    // Initial shortcuts are applied only to a freshly created command that has no
                    // bindings, so bindings already on an existing command are kept.
                    if ((devenvCommand.Bindings as object[]) == null || ((devenvCommand.Bindings as object[]).Length) == 0) {
                        if (initialShortcuts != null && initialShortcuts.Count > 0) {
                            object[] shortcuts = new object[initialShortcuts.Count];
                            for (int i = 0; i < shortcuts.Length; i++) {
                                shortcuts[i] = initialShortcuts[i];
                            }
                            devenvCommand.Bindings = shortcuts;
                        }
                    }
                } catch (Exception ex) {
                    throw new InvalidOperationException("Command can't be created.", ex);
                }
            }
            return devenvCommand;
        }

        /// <summary>
        /// Commands.Item throws ArgumentException for an unknown name. That exception is caught
        /// here so the caller gets null.
        /// </summary>
        Command FindTextCommand(ICommand command, bool isSystem) {
            Command devenvCommand = null;
            try {
                devenvCommand = m_commands.Item(AddInCommandNameHelper.NativeName(command, isSystem), -1);
            } catch (ArgumentException) {
            }
            return devenvCommand;
        }

        /// <summary>
        /// The position is the item position plus the bar offset, so item 2 on a menu where
        /// Edit.Paste sits at 5 lands at 7. The item's priority is written to Width, and any
        /// failure there is ignored.
        /// </summary>
        Microsoft.VisualStudio.CommandBars.CommandBarControl AddCommandBarControl(ICommand command, Command devenvCommand, CommandBarItem cardData, CommandBarEntry vsBar) {
            int controlPosition = cardData.Position + vsBar.GetPosition();
            Microsoft.VisualStudio.CommandBars.CommandBarControl vsControl = (Microsoft.VisualStudio.CommandBars.CommandBarControl)devenvCommand.AddControl(vsBar.GetCommandBar(), controlPosition);
            vsControl.BeginGroup = cardData.BeginGroup;
            try {
                vsControl.Width = cardData.GetPriority();
            } catch {
            }
            if (cardData.GetControlType() == CommandBarControlType.Button) {
                Microsoft.VisualStudio.CommandBars.CommandBarButton vsButton = (Microsoft.VisualStudio.CommandBars.CommandBarButton)vsControl;                
                // Hidden items on context menus keep their control but show as icon-only buttons.
                if (Type == CommandBarType.ContextMenu && !cardData.GetIsVisible()) {
                    vsButton.Style = MsoButtonStyle.msoButtonIcon;
                }
                // Icons are set directly on the button only under the high-contrast workaround,
                // and only for commands that have an image.
                if (command.ImageId != -1 && command.Image != null && HasWrongHighContrastIconSet()) {
                    try {                        
                        IconHelper.SetToButton(command.Image, vsButton);
                    } catch { }
                }
            }
            
          
            return vsControl;
        }

        #endregion


        #region ICommandBar Members

        /// <summary>
        /// Most ICommandBar members throw NotSupportedException. Only Name, Type, the Visibility
        /// getter, Visible and ShowPopup do real work.
        /// </summary>
        public ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position)
        {
            throw new NotSupportedException();
        }
        public ICommandBarControlCollection Controls
        {
            get { throw new NotSupportedException(); }
        }
              
        public void Delete() {
            throw new NotSupportedException();
        }

        public string DisplayName
        {
            get { throw new NotSupportedException(); }
        }

        public Guid Id
        {
            get { throw new NotSupportedException(); }
        }

        public string Name {
            get { return name; }
            private set { name = value; }
        }

        public string ParentName
        {
            get { throw new NotSupportedException(); }
        }

        public event EventHandler Popup;

        public void RemoveControl(ICommandBarControl ctrl)
        {
            throw new NotSupportedException();
        }

        private string name;

        private CommandBarType type;

        /// <summary>
        /// A new popup is built on every call from the recorded specs, with the status of each
        /// command refreshed for the given target.
        /// </summary>
        public void ShowPopup(Point location, ICommandTarget target) {
            CommandPopupMenu popup = new CommandPopupMenu(m_barManager, null, target);
            Dictionary<ICommand, CommandInfo> commandsInfo = GetCommandsInfo(target);
            popup.Show(location, commandsInfo);
        }                

        public CommandBarType Type {
            get { return type; }
            private set { type = value; }
        }

        /// <summary>
        /// Always reports Visible, and setting it is rejected.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return Visibility.Visible;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Reports true if any host bar is visible, and false when there are no bars.
        /// </summary>
        public bool Visible
        {
            get
            {                               
                bool result = false;
                m_vsCommandBars.ForEach(delegate(CommandBarEntry commandBar) { result |= commandBar.GetCommandBar().Visible; });
                return result;
            }
            // Only context menus react. Enabled bars get both Enabled and Visible set to the
            // value. Disabled bars are switched on only when the value is true, so hiding a
            // disabled bar changes nothing.
            set {               
                if (Type == CommandBarType.ContextMenu) {
                    foreach (CommandBarEntry commandBar in m_vsCommandBars) {
                        if (commandBar.GetCommandBar().Enabled) {
                            commandBar.GetCommandBar().Enabled = commandBar.GetCommandBar().Visible = value;
                        }
                        else if (value) {
                            commandBar.GetCommandBar().Visible = commandBar.GetCommandBar().Enabled = value;
                        }
                    }
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Children are disposed first, and controls are deleted before their bars.
        /// </summary>
        public void Dispose() {
            foreach (CommandBarAdapter child in m_childBars) {
                child.Dispose();
            }
            RemoveVsCommandBarControls();
            RemoveVsBars();

            m_childBars.Clear();
            m_vsCommandBarControls.Clear();

        }

        #endregion

        /// <summary>
        /// Only commands that stay visible after the status update are included. A command listed
        /// twice in the specs makes Dictionary.Add throw.
        /// </summary>
        Dictionary<ICommand, CommandInfo> GetCommandsInfo(ICommandTarget target) {
            Dictionary<ICommand, CommandInfo> infoList = new Dictionary<ICommand, CommandInfo>();
            foreach (CommandBarItem info in m_commandInfoList) {
                ICommand command = FindShellCommand(info.Name, info.GetCaption());
                if (UpdateCommandStatus(command, target))
                    infoList.Add(command, new CommandInfo(command, info.Position, info.GetControlType()));
            }
            return infoList;
        }
        /// <summary>
        /// Updates the IDE command status by passing through target and global commands handlers.
        /// </summary>
        /// <param name="command">Command which status will be updated</param>
        /// <param name="target">Target object (active element)</param>
        /// <returns>
        /// True if status has been updated, in this case text for command is valid; otherwise false (command was not update, Text property is null, no require to use it)
        /// </returns>
        private bool UpdateCommandStatus(ICommand command, ICommandTarget target) {
            // Enabled and Visible are first reset from the Disable and Hide behaviour flags. The
            // target's handler runs next, and the global handler runs whenever the target does not
            // return Supported, including when there is no target. The result is the Visible value
            // left by these handlers.
            command.Enabled = (command.Behaviour & CommandBehaviour.Disable) == 0;
            command.Visible = (command.Behaviour & CommandBehaviour.Hide) == 0;

            CommandStatus status = CommandStatus.NotSupported;
            if (target != null) {
                status = target.UpdateCommand(command, null);
            }
            if (status != CommandStatus.Supported) {
                ServiceManager.Commands.UpdateCommand(command, null);
            }

            return command.Visible;
        }
        
    }
}
