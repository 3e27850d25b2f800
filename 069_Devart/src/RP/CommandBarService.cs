/*
 * Implements the command-bar, service and popup interfaces without holding any command bars or
 * popups. Registration, display and load calls return without effect. Status queries give fixed
 * answers: no bars, nothing visible, and commands reported as Handled. Indexers, enumeration,
 * SyncRoot and popup-provider lookup throw NotSupportedException. No state is kept, so the calls
 * can come in any order.
 */
using Devart.Shell;
using System;
using System.Collections;
using System.Drawing;

namespace RP
{
    internal class CommandBarService : ICommandBarService, IService, IPopupService
    {
        public IStudioCommandBar this[string name]
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public IStudioCommandBar this[int index]
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returning -1 rather than 0 means a loop bounded by i &lt; Count never runs, so neither
        /// indexer, both of which throw, is reached that way.
        /// </summary>
        public int Count
        {
            get
            {
                return -1;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public bool PopupMenuVisible
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public void AddBarControl(CommandBarControlType barControlType, string parentName, string broseName, string title, int position, string autohotkey, CommandBarItemFlags itemFlags = default(CommandBarItemFlags))
        {
        }

        public void AddBarControl(CommandBarControlType barControlType, string parentName, string broseName, string title, int position, int iconIdx = -1, CommandBarItemFlags itemFlags = default(CommandBarItemFlags))
        {
        }

        public void AddCommandBar(CommandBarType commanBarType, string name, string broseName, string title, int position, bool global, string status, string toolTip, Guid clsid)
        {
        }

        /// <summary>
        /// Writes nothing into the array and checks neither the array nor the index, so a null
        /// array does not throw here, unlike GetEnumerator, which always throws.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
        }

        public IEnumerator GetEnumerator()
        {
            throw new NotSupportedException();
        }

        public IPopupProvider GetPopupProvider(Type popupType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns Handled without touching the command, its items or the target; UpdateCommand
        /// below gives the same answer in the same way.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, ICollection items, ICommandTarget commandTarget)
        {
            return CommandStatus.Handled;
        }

        public bool IsCommandBarVisible(string name)
        {
            return false;
        }

        public void Load()
        {
        }

        /// <summary>
        /// The provider is discarded, so a later GetPopupProvider call for the same type still
        /// throws instead of returning it.
        /// </summary>
        public void RegisterPopupProvider(Type popupType, IPopupProvider popupProvider)
        {
        }

        public void ShowPopup(Point location, ICollection popupCommands, ICommandTarget commandTarget)
        {
        }

        public void ShowPopup(string name, Point location, ICommandTarget commandTarget)
        {
        }

        public void Unload()
        {
        }

        public CommandStatus UpdateCommand(ICommand command, ICollection items, ICommandTarget commandTarget)
        {
            return CommandStatus.Handled;
        }

        public void UpdateControls()
        {
        }
    }
}
