/*
 * Provides command-bar and popup services that do nothing. Add, load, show and register calls are
 * accepted and discarded. Command invoke and update report NotQueried, and no popup is ever
 * reported visible. The indexers, enumeration, SyncRoot and popup-provider lookup throw
 * NotImplementedException, so callers of this implementation must not index, enumerate or lock on
 * it.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Devart.Shell
{
    internal class CommandLineBarService : ICommandBarService, IService, ICollection, IEnumerable, IPopupService
    {
        public ICommandBar this[string name]
        {
            get { throw new System.NotImplementedException(); }
        }

        public ICommandBar this[int index]
        {
            get { throw new System.NotImplementedException(); }
        }

        public int Count
        {
            get { return -1; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public bool PopupMenuVisible
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Bars and controls added here are not kept anywhere, so nothing later reflects them.
        /// </summary>
        public void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, int width, bool showCaption)
        {
        }

        public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, CommandBarItemFlags flags)
        {
        }

        public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, string attachedCommandBar)
        {
        }

        public void AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position, bool defaultVisible, string commandName, string commandGroup, Guid id)
        {
        }

        /// <summary>
        /// The target array is left unchanged.
        /// </summary>
        public void CopyTo(System.Array array, int index)
        {
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            throw new NotImplementedException();
        }

        public IPopupProvider GetPopupProvider(Type objectType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Neither call runs or inspects the command; both return the same status for every input.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
        {
            return CommandStatus.NotQueried;
        }

        /// <summary>
        /// There is no state to set up in Load or release in Unload.
        /// </summary>
        public void Load()
        {
        }

        public void RegisterPopupProvider(Type objectType, IPopupProvider provider)
        {
        }

        public void ShowPopup(Point position, ICollection objects, ICommandTarget primaryCommandTarget)
        {
        }

        public void ShowPopup(string popupMenuBarName, Point position, ICommandTarget primaryCommandTarget)
        {
        }

        public void Unload()
        {
        }

        public CommandStatus UpdateCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
        {
            return CommandStatus.NotQueried;
        }

        public void UpdateControls()
        {
        }
    }
}
