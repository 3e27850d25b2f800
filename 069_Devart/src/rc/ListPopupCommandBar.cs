/*
 * Submenu bar whose only content is one ListPopupListControl inside a PopupControlContainer, fed
 * by an IPopupListCommand. ONZl builds the container and the control, stores the control as
 * Controls[0] and keeps the container in dgL. Pzb and XNZ2 throw NotSupportedException, so no
 * other controls can be added. Before the popup opens, LNuh refreshes command status and loads
 * items synchronously; InvokeCommand closes the container before running the command.
 */
namespace rc
{
    using Devart.Shell;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using System;
    using System.Windows.Forms;

    internal class ListPopupCommandBar : PopupCommandBarBase
    {
        private PopupControlContainer popupContainer;
        private IPopupListCommand listCommand;

        public ListPopupCommandBar(BarManager manager, string name, Guid id, IListCommand listCommand) : base(manager, CommandBarType.SubMenu, name, name, id)
        {
            // The cast requires an IPopupListCommand when a command is given; null stays null.
            this.listCommand = (IPopupListCommand) listCommand;
        }

        public override a8 Pzb(ICommand command, CommandBarControlType type, int position)
        {
            throw new NotSupportedException();
        }

        protected override void ONZl()
        {
            this.popupContainer = new PopupControlContainer {
                BorderStyle = BorderStyles.NoBorder
            };
            // Controls gets exactly this one control, and LNuh relies on finding it at index 0.
            ListPopupListControl item = new ListPopupListControl(this, ControlTypes.ListType, this.listCommand);
            this.popupContainer.Controls.Add(item.Lq5());
            base.Controls.Add(item);
            if (this.listCommand != null)
            {
                this.listCommand.GWg(item);
            }
            this.dgL = this.popupContainer;
        }

        protected override YU XNZ2(ICommand command, CommandBarControlType type, int position)
        {
            throw new NotSupportedException();
        }

        public override CommandStatus InvokeCommand(a8 control, object argument)
        {
            // The container is hidden before the command runs, so the list closes even if invoking
            // throws.
            this.popupContainer.HidePopup();
            return base.InvokeCommand(control, argument);
        }

        /// <summary>
        /// cancel is changed only when there is a command and rNuu() is not null; otherwise the
        /// caller's value stands. The popup is cancelled when status is not Supported or the
        /// command is hidden. Items load only when LoadAction is set, and IqC then runs on the list
        /// control.
        /// </summary>
        public override void LNuh(ref bool cancel)
        {
            IPopupListCommand command = this.listCommand;
            if ((this.listCommand != null) && (base.rNuu() != null))
            {
                CommandStatus status = ((ICommandTarget) ServiceManager.Commands).UpdateCommand(this.listCommand, null);
                cancel = (status != CommandStatus.Supported) || !this.listCommand.Visible;
                if (!cancel && (command.LoadAction != null))
                {
                    command.LoadItems(System.Threading.CancellationToken.None);
                    ((ListPopupListControl) base.Controls[0]).IqC();
                }
            }
        }

        /// <summary>
        /// Reports the container's visibility; setting the property is ignored.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return ((this.popupContainer != null) && this.popupContainer.Visible);
            }
            set
            {
            }
        }
    }
}
