/*
 * Wraps a DevExpress BarButtonItem for one command, created lazily when GetItem first calls
 * CreateItem, which also hooks the click and before-popup handlers. UpdateState copies the
 * command's checked, visible and tooltip state onto the item. A drop-down bar given through
 * SetDropDownBar supplies the popup content. For drop-down menu buttons, that bar's
 * command-changed notifications call SwitchCommand, which renames the item, lets the parent bar
 * update the command and refreshes the state. When the parent's rNuu() is a DevExpress Bar,
 * visibility is expressed through Enabled.
 */
namespace rc
{
    using Devart.Shell;
    using DevExpress.XtraBars;
    using System;
    using System.Windows.Forms;

    internal sealed class CommandBarButton : CommandBarControl
    {
        /// <summary>
        /// Command passed at construction. A drop-down menu button falls back to it when the
        /// command it switched to becomes disabled or hidden.
        /// </summary>
        private ICommand defaultCommand;
        /// <summary>
        /// Stays null until SetDropDownBar is called; until then the item's drop-down stays
        /// disabled.
        /// </summary>
        private nH dropDownBar;

        public CommandBarButton(nH parent, CommandBarControlType type, ICommand command, int position) : base(parent, type, command, position)
        {
            this.defaultCommand = command;
        }

        public override void UpdateState(bool full)
        {
            base.UpdateState(full);
            // A full update also copies the tooltip into Description. GetItem creates the item
            // first if it does not exist yet.
            if (full && (this.GetItem() != null))
            {
                this.GetItem().Description = base.ToolTip;
            }
            if (base.Command != null)
            {
                BarButtonItem item = (BarButtonItem) this.GetItem();
                // The button gets Check style on the first change from not-down to checked. The
                // style is never set back, so the button keeps it after it is unchecked.
                if (!item.Down && base.Command.Checked)
                {
                    item.ButtonStyle = BarButtonStyle.Check;
                }
                item.Down = base.Command.Checked;
                if (this.GetItem() != null)
                {
                    this.GetItem().Visibility = base.Command.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;
                }
                // SwitchCommand ends with UpdateState(true). If the default command is also
                // disabled, the inner test fails on that nested call, so the fallback recurses
                // only one level.
                if (!base.Command.Enabled || !base.Command.Visible)
                {
                    if ((base.Type == CommandBarControlType.BarButtonDropDownMenu) && (base.Command != this.defaultCommand))
                    {
                        this.SwitchCommand(this.defaultCommand);
                    }
                }
            }
        }

        private void OnItemClick(object sender, ItemClickEventArgs e)
        {
            // A CommandBarMenu button first opens its link's popup, then invokes like any other
            // button.
            if (base.Type == CommandBarControlType.CommandBarMenu)
            {
                ((BarButtonItemLink) base.GetLinkInfo().Link).ShowPopup();
            }
            // The invoking flag drops a click that arrives while the parent is still handling this
            // control's invocation. The finally block resets it even if kNu9 throws.
            if (!this.invoking)
            {
                this.invoking = true;
                try
                {
                    this.GetParent().kNu9(this);
                }
                finally
                {
                    this.invoking = false;
                }
            }
        }

        /// <summary>
        /// The steps run in order: set the command, rename the item to "Group.Name", let the parent
        /// update command status, then run a full UpdateState so caption, image and check state
        /// follow the new command.
        /// </summary>
        private void SwitchCommand(ICommand command)
        {
            base.Command = command;
            ((BarButtonItem) this.GetItem()).Name = base.Command.Group + "." + base.Command.Name;
            this.GetParent().UpdateCommand(this);
            this.UpdateState(true);
        }

        /// <summary>
        /// Once the item exists, its PaintStyle decides the answer: CaptionGlyph means text is
        /// shown.
        /// </summary>
        public override bool GetShowText()
        {
            if (this.barItem == null)
            {
                return base.GetShowText();
            }
            return (this.barItem.PaintStyle == BarItemPaintStyle.CaptionGlyph);
        }

        public override void SetShowText(bool value)
        {
            // The base call stores the flag and strips ampersands only when the value changes. The
            // PaintStyle update below runs every time.
            base.SetShowText(value);
            if (this.barItem != null)
            {
                if (value)
                {
                    this.barItem.PaintStyle = BarItemPaintStyle.CaptionGlyph;
                }
                else
                {
                    this.barItem.PaintStyle = BarItemPaintStyle.Standard;
                }
            }
        }

        private void OnDropDownCommandChanged(object sender, EventArgs e)
        {
            this.SwitchCommand(((CommandBarControl) sender).Command);
        }

        /// <summary>
        /// The drop-down bar's LNuh decides whether to cancel. On cancel the drop-down control is
        /// detached so nothing opens. Otherwise the bar's popup control is attached once and reused
        /// on later openings.
        /// </summary>
        private void OnBeforePopup(object sender, EventArgs e)
        {
            BarButtonItem item = (BarButtonItem) this.GetItem();
            PopupCommandBarBase ich = (PopupCommandBarBase) this.dropDownBar;
            bool cancel = false;
            ich.LNuh(ref cancel);
            if (cancel)
            {
                item.DropDownControl = null;
            }
            else if (item.DropDownControl == null)
            {
                item.DropDownControl = (PopupControl) ich.rNuu();
            }
        }

        protected override void CreateItem()
        {
            BarButtonItem item = new BarButtonItem(base.GetParent().BarManager, string.Empty);
            item.Name = base.Command.Group + "." + base.Command.Name;
            item.Id = base.GetParent().BarManager.GetNewItemId();
            item.Tag = this;
            item.AllowRightClickInMenu = false;
            // Popup, BarButtonDropDownMenu and CommandBarMenu buttons get drop-down style. The
            // drop-down stays disabled until a drop-down bar is known.
            if (((base.Type == CommandBarControlType.Popup) || (base.Type == CommandBarControlType.BarButtonDropDownMenu)) || (base.Type == CommandBarControlType.CommandBarMenu))
            {
                item.ButtonStyle = BarButtonStyle.DropDown;
                item.DropDownEnabled = false;
            }
            item.ItemClick += new ItemClickEventHandler(this.OnItemClick);
            item.BeforePopup += new EventHandler(this.OnBeforePopup);
            // The item is stored first so the drop-down and show-text settings apply to it; the
            // drop-down is enabled again in SetDropDownBar.
            this.SetItem(item);
            this.EnableDropDown();
            // showText already holds this value, so the base call changes nothing; this call only
            // sets the new item's PaintStyle to match.
            this.SetShowText(base.showText);
        }

        /// <summary>
        /// This may run before or after the item exists. Both this method and CreateItem call
        /// EnableDropDown, so the drop-down turns on whichever happens last.
        /// </summary>
        internal void SetDropDownBar(nH dropDownBar)
        {
            this.dropDownBar = dropDownBar;
            // Only drop-down menu buttons subscribe to command changes through kg9, letting a pick
            // in the drop-down become the button's command.
            if (base.Type == CommandBarControlType.BarButtonDropDownMenu)
            {
                ((PopupCommandBarBase) this.dropDownBar).kg9(new EventHandler(this.OnDropDownCommandChanged));
            }
            this.EnableDropDown();
        }

        private void EnableDropDown()
        {
            if ((this.dropDownBar != null) && (this.GetItem() != null))
            {
                ((BarButtonItem) this.GetItem()).DropDownEnabled = true;
            }
        }

        /// <summary>
        /// In a DevExpress Bar, reading Visible returns Enabled, and setting false disables the
        /// item; setting true there does nothing. Other parents use the base link-based visibility.
        /// </summary>
        public override bool Visible
        {
            get
            {
                if (this.GetParent().rNuu() is Bar)
                {
                    return this.Enabled;
                }
                return base.Visible;
            }
            set
            {
                if (this.GetParent().rNuu() is Bar)
                {
                    if (!value)
                    {
                        this.Enabled = false;
                    }
                }
                else
                {
                    base.Visible = value;
                }
            }
        }
    }
}
