/*
 * Base behaviour for a command bar that keeps an ordered collection of controls bound to commands
 * and mirrors them into DevExpress bar item links. AddControl puts a control in the collection at
 * once, but its bar item is linked only once the bar counts as created; CreateControls later links
 * every control not yet linked. A link goes into the live BarItemLinks, or into LinksPersistInfo
 * while the main form has no handle, and removal undoes whichever was used. Clicks, status refresh
 * and shortcut lookup go through the shell's command service, and group separators follow from
 * control positions in blocks of ItemsPerGroup.
 */
using DevExpress.XtraBars;
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Studio;

namespace Devart.Shell
{
    internal abstract class CommandBarBase : IInternalCommandBar
    {
        /// <summary>
        /// Size of a position group: positions 150 and 199 share group 1, while 210 starts group 2.
        /// </summary>
        protected const int ItemsPerGroup = 100;

        protected Guid uniqueId = Guid.Empty;

        protected string name;
        protected string displayName;
        protected CommandBarType type;
        protected Visibility visibility;

        protected CommandBarControlCollection controls = new CommandBarControlCollection();
        protected BarManager barManager;

        /// <summary>
        /// Backing object for NativeItem; while it is null the base Created is false and no links
        /// are made.
        /// </summary>
        protected object nativeItem;

        public CommandBarBase(BarManager barManager, CommandBarType type, string name, string displayName,
            Guid id)
        {
            this.barManager = barManager;
            this.type = type;
            this.name = name;
            this.displayName = displayName;
            this.uniqueId = id;
        }

        protected abstract IInternalBarControl CreateBarControl(ICommand command, CommandBarControlType type, int position);

        #region ICommandBar
        virtual public string Name => name;
        virtual public string DisplayName => displayName;
        virtual public Guid Id => uniqueId;
        virtual public string ParentName => null;
        virtual public CommandBarType Type => type;
        virtual public Visibility Visibility
        {
            get
            {
                return visibility;
            }
            set
            {
                visibility = value;
            }
        }
        public abstract bool Visible { get; set; }
        virtual public ICommandBarControlCollection Controls => controls;

        #region Management
        /// <summary>
        /// Links the item only if the bar is already created, and adds the control to its command's
        /// own list through ICommandEx; a null result from CreateBarControl is returned without
        /// being added.
        /// </summary>
        public virtual ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position)
        {
            IInternalBarControl control = CreateBarControl(command, type, position);

            if (control != null)
            {
                controls.Add(control);
                CreateControlItem(control);

                if (command != null)
                {
                    ((ICommandEx)command).AddControl(control);
                }
            }
            
            return control;
        }


        /// <summary>
        /// Throws ArgumentException for null or for a control of another bar. The link goes before
        /// the control leaves the collection, and the index taken before removal is then used to
        /// refresh the group flags around the slot the control left.
        /// </summary>
        public virtual void RemoveControl(ICommandBarControl control)
        {
            if (control == null)
            {
                throw new ArgumentException("Control cannot be null.");
            }

            if (control.ParentBar != this)
            {
                throw new ArgumentException("Specified control does not belong to the current command bar.");
            }

            IInternalBarControl ctrl = (IInternalBarControl)control;
            
            RemoveControlLink(ctrl);
            int i = controls.IndexOf(control);
            controls.Remove(control);

            if (control.Command != null)
            {
                ((ICommandEx)control.Command).RemoveControl(control);
            }

            UpdateControlGroup((IInternalBarControl)controls[i], (IInternalBarControl)controls[i - 1], (IInternalBarControl)controls[i + 1]);
        }


        /// <summary>
        /// Hides the bar, detaches each control from its command, drops the links, empties the
        /// collection and takes the bar out of the shell's list if it is there.
        /// </summary>
        public virtual void Delete()
        {
            this.Visible = false;
            
            foreach (ICommandBarControl control in this.controls)
            {
                if (control.Command != null)
                {
                    ((ICommandEx)control.Command).RemoveControl(control);
                }
            }
            
            ClearLinks();
            controls.Clear();

            IList barList = (IList)ServiceManager.CommandBars;
            if (barList.Contains(this))
            {
                barList.Remove(this);
            }
        }


        public virtual void ShowPopup(Point position, ICommandTarget priorCommandTarget)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion

        #region ICommandBarClient implementation


        public virtual BarManager BarManager => barManager;

        public virtual LinksInfo LinksPersistInfo => null;

        public virtual BarItemLinkCollection BarItemLinks => null;

        /// <summary>
        /// Built on first read by CreateNativeItem, which the base leaves unimplemented, so a
        /// subclass must override it or set nativeItem itself.
        /// </summary>
        public virtual object NativeItem
        {
            get
            {
                if (nativeItem == null)
                {
                    CreateNativeItem();
                }
                return nativeItem;
            }
        }
        #endregion

        #region ICommandBarControlsHolder implementation
        
        protected virtual bool Created => nativeItem != null;

        virtual protected void CreateNativeItem()
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Controls already created are skipped by CreateControlItem, so repeating this only links
        /// newly added ones.
        /// </summary>
        public virtual void CreateControls()
        {
            for (int i = 0; i < this.controls.Count; i++)
            {
                CreateControlItem((IInternalBarControl)this.controls[i]);
            }
        }

        /// <summary>
        /// Does nothing until the bar is created or once the control has its item. Otherwise it
        /// finds the neighbours by collection index, inserts the link, refreshes the begin-group
        /// flags of the control and the next one, and pushes the initial state.
        /// </summary>
        protected virtual void CreateControlItem(IInternalBarControl control)
        {
            if (!Created || control.IsCreated) return;

            int position = controls.IndexOf(control);
            IInternalBarControl prevControl = (IInternalBarControl)controls[position - 1];
            IInternalBarControl nextControl = (IInternalBarControl)controls[position + 1];
            int insertIndex = GetInsertIndex(control, prevControl);
            InsertItemLink(control, insertIndex);
            UpdateControlGroup(control, prevControl, nextControl);
            control.UpdateState(true);
        }

        /// <summary>
        /// The base link properties return null, so both collections come from subclass overrides.
        /// The stored link or LinkPersistInfo is what RemoveControlLink later removes.
        /// </summary>
        protected virtual void InsertItemLink(IInternalBarControl control, int insertIndex)
        {
            Control form = ServiceManager.GetService<IMainForm>() as Control;
            if (form != null && form.IsHandleCreated)
            {
                control.BarItemLink = BarItemLinks.Insert(insertIndex, control.BarItem);
            } else
            {
                control.LinkPersistInfo = new LinkPersistInfo(control.BarItem);
                LinksPersistInfo.Insert(insertIndex, control.LinkPersistInfo);
            }
        }

        protected virtual void ClearLinks()
        {
            for (int i = controls.Count - 1; i >= 0; i--)
            {
                RemoveControlLink((IInternalBarControl)controls[i]);
            }
        }

        /// <summary>
        /// The live link takes precedence, and the field is cleared so a second call does nothing.
        /// </summary>
        protected virtual void RemoveControlLink(IInternalBarControl control)
        {
            if (control.BarItemLink != null)
            {
                BarItemLinks.Remove(control.BarItemLink);
                control.BarItemLink = null;
            }
            else if (control.LinkPersistInfo != null)
            {
                LinksPersistInfo.Remove(control.LinkPersistInfo);
                control.LinkPersistInfo = null;
            }
        }

        public virtual void UpdateControls()
        {
            for (int i = controls.Count - 1; i >= 0; i--)
            {
                InternalUpdateControl(controls[i] as IInternalBarControl);
            }
        }


        /// <summary>
        /// Returns Unsupported without a command; otherwise prepares the control and asks the
        /// command service for the status.
        /// </summary>
        public virtual CommandStatus UpdateCommand(ICommandBarControl control)
        {
            if (control.Command == null)
            {
                return CommandStatus.Unsupported;
            }

            ((IInternalBarControl)control).PrepareForUpdate();
            return ServiceManager.Commands.UpdateCommand(control.Command, null);
        }

        public virtual CommandStatus InvokeCommand(ICommandBarControl control)
        {
            if (control.Command == null)
            {
                return CommandStatus.Unsupported;
            }

            return ServiceManager.Commands.InvokeCommand(control.Command, null);
        }

        /// <summary>
        /// ItemClicked subscribers run before the command; the status is queried again afterwards
        /// so the control shows what the command left.
        /// </summary>
        public virtual void OnItemClicked(IInternalBarControl control)
        {
            if (ItemClicked != null)
                ItemClicked(control, EventArgs.Empty);

            InvokeCommand(control);
            UpdateCommand(control);
            control.UpdateState(false);
        }

        public virtual void OnBeforePopup(ref bool cancelPopup)
        {
        }

        public event EventHandler ItemClicked;
        #endregion

        #region ICommandBar only implementation

        public event EventHandler Popup;

        #endregion

        #region Implementation

        /// <summary>
        /// Counts created controls in collection order until the first one, other than prevControl,
        /// whose position is at or past the new one's. With created positions 10, 20, 30, new
        /// position 25 and prevControl at 20, counting stops at 30 and gives 2. Without a previous
        /// control the link goes first.
        /// </summary>
        private int GetInsertIndex(IInternalBarControl control, IInternalBarControl prevControl)
        {
            int insertIndex = 0;
            if (prevControl != null)
            {
                for (int i = 0; i < controls.Count; i++)
                {
                    IInternalBarControl n = (IInternalBarControl)controls[i];
                    if (!n.IsCreated)
                        continue;
                    if (n.Position >= control.Position && n != prevControl)
                        break;
                    insertIndex++;
                }
            }
            return insertIndex;
        }

        /// <summary>
        /// Integer division by ItemsPerGroup decides the flag: 150 and 210 give 1 and 2, so the
        /// later begins a group; 110 and 120 both give 1, so it does not.
        /// </summary>
        protected void UpdateControlGroup(IInternalBarControl control, IInternalBarControl prevControl, IInternalBarControl nextControl)
        {
            if (control == null)
                return;

            control.SetBeginGroup(prevControl != null && control.Position / ItemsPerGroup != prevControl.Position / ItemsPerGroup);

            if (nextControl != null)
            {
                nextControl.SetBeginGroup(control.Position / ItemsPerGroup != nextControl.Position / ItemsPerGroup);
            }
        }

        protected void InternalUpdateControl(IInternalBarControl control)
        {
            if (control == null || !control.IsCreated)
            {
                return;
            }

            UpdateCommand(control);
            control.UpdateState(false);
        }

        protected void OnPopup()
        {
            if (Popup != null)
            {
                Popup(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each command-bound control gets the entry from the first active table that knows its
        /// command, or null, which clears a stale shortcut.
        /// </summary>
        protected void UpdateShortcuts()
        {
            IList tables = CommandBarService.GetActiveShortcutTables();
            for (int i = 0; i < this.controls.Count; i++)
            {
                IInternalBarControl control = (IInternalBarControl)this.controls[i];
                ICommand command = control.Command;
                if (command != null)
                {
                    IShortcutTableEntry shortCutTableEntry = null;
                    for (int j = 0; j < tables.Count; j++)
                    {
                        IShortcutTableEntry entry = ((IShortcutTable)tables[j]).FindEntry(command);
                        if (entry != null)
                        {
                            shortCutTableEntry = entry;
                            break;
                        }
                    }
                    control.Shortcut = shortCutTableEntry;
                }
            }
        }
        #endregion
    }
}
