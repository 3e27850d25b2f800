/*
 * Presents a list command as a toolbar combo box built on a DevExpress repository item, with MRU,
 * find and plain combo variants that differ in editing, events and list filling. CreateBarItem
 * builds the repository item and the bar edit item and wires their events. UpdateState and the
 * popup query pull items, highlight, selection and text from the command, while PrepareForUpdate
 * pushes the control's current values into it before an update. User edits flow through
 * Validating, SelectedValueChanged or SelectedIndexChanged into OnChange, which writes back to the
 * command and invokes it through the parent bar. The invokingCommand flag is shared by these paths
 * so that a refresh driven by the command is not fed back as a user change.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using Devart.Shell.Common.Utils;
using DevExpress.XtraGrid.Columns;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Devart;

namespace Devart.Shell
{
    internal class CommandBarComboBox: BarControlBase, ICommandBarComboBox
    {
        /// <summary>
        /// Width requested before the bar item exists; the Width setter also stores it, and
        /// SubscribeRepositoryItem applies it once the item is created.
        /// </summary>
        private int width;
        /// <summary>
        /// Last index assigned through SelectedIndex, kept even when it is out of range for the
        /// current items.
        /// </summary>
        protected int selectedIndex;
        
        /// <summary>
        /// Width and caption visibility saved when bar customization starts and restored when it
        /// ends.
        /// </summary>
        private int oldWidth;
        private bool oldCaptionVisible;
        /// <summary>
        /// Item drawn in bold in the drop-down; GetItemFont matches it by text or by Equals.
        /// </summary>
        private object highlightItem;

        /// <summary>
        /// Set while the control itself is pushing to or pulling from the command; OnChange,
        /// PrepareForUpdate and the popup query return early while it is set, which stops
        /// re-entrant updates.
        /// </summary>
        private bool invokingCommand;

        /// <summary>
        /// Bold variant of the combo font, created after the bar item is built and used only for
        /// the highlight item.
        /// </summary>
        private Font boldFont;

        public CommandBarComboBox(IInternalCommandBar parentBar, CommandBarControlType type, ICommand command, int position)
            : base(parentBar, type, command, position)
        {
        }

        /// <summary>
        /// Repository item behind the bar edit item; while this control's editor is active,
        /// InternalUpdateState works on the editor's Properties instead.
        /// </summary>
        protected RepositoryItemComboBox NativeComboBox { get; private set; }
        /// <summary>
        /// Cached drop-down item width; zero means it is recomputed at the next item measure.
        /// </summary>
        protected int PopupWindowWidth { get; set; }

        public object HighlightItem
        {
            get { return this.highlightItem; }
            set { this.highlightItem = value; }
        }

        /// <summary>
        /// Auto-complete is on for MRU, plain combo and find combo types, and off for any other
        /// type unless an override says otherwise.
        /// </summary>
        protected virtual bool AutoComplete
        {
            get { return this.type == CommandBarControlType.MRUList || this.type == CommandBarControlType.ComboBox ||
                this.type == CommandBarControlType.FindComboBox; }
        }

        protected BarEditItem ComboBox
        {
            get { return (BarEditItem)this.BarItem; }
        }

        /// <summary>
        /// Creates the repository item for the control type, then SubscribeRepositoryItem
        /// configures it and builds the bar edit item around it.
        /// </summary>
        protected override void CreateBarItem()
        {
            this.NativeComboBox = CreateRepositoryItem(this.type);
            SubscribeRepositoryItem(this.type);
        }

        /// <summary>
        /// MRU lists get an MRU edit repository item; every other type gets a plain combo box item.
        /// </summary>
        protected virtual RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType controlType)
        {
            return controlType == CommandBarControlType.MRUList ? new RepositoryItemMRUEdit() : new RepositoryItemComboBox();
        }

        /// <summary>
        /// Configures the repository item per type, registers it and the customization hooks with
        /// the bar manager, and creates the BarEditItem that carries this control in its Tag.
        /// </summary>
        protected virtual void SubscribeRepositoryItem(CommandBarControlType controlType)
        {
            this.NativeComboBox.AutoComplete = AutoComplete;
            // MRU and find combo boxes take typed text and commit on validation; the other types
            // hide the text editor, cannot take focus, and commit when the selected value changes,
            // with buffered edit-value events.
            if (controlType == CommandBarControlType.MRUList || controlType == CommandBarControlType.FindComboBox)
                this.NativeComboBox.Validating += Validating;
            else
            {
                this.NativeComboBox.AllowFocused = false;
                this.NativeComboBox.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
                this.NativeComboBox.SelectedValueChanged += SelectedValueChanged;
                this.NativeComboBox.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            }
            // Every type but the find combo box tracks the editor's selected index in
            // selectedIndex.
            if (controlType != CommandBarControlType.FindComboBox)
                this.NativeComboBox.SelectedIndexChanged += SelectedIndexChanged;
            this.NativeComboBox.QueryPopUp += nativeComboBox_QueryPopUp;
            this.NativeComboBox.DrawItem += comboBox_DrawItem;
            this.NativeComboBox.MeasureItem += this.OnMeasureItem;
            // Any change to the item list clears the cached popup width so the next measure
            // recomputes it.
            this.NativeComboBox.Items.CollectionChanged += Items_CollectionChanged;
            this.NativeComboBox.DropDownRows = 25;
            this.parentBar.BarManager.RepositoryItems.Add(this.NativeComboBox);
            parentBar.BarManager.StartCustomization += StartCustomization;
            parentBar.BarManager.EndCustomization += EndCustomization;
            // The item gets a fresh id from the manager and the name Group.Name, which Text and
            // InternalUpdateState compare against the active edit link to tell whether this
            // control's editor is open.
            BarEditItem item = new BarEditItem(this.parentBar.BarManager, this.NativeComboBox);
            item.Id = this.parentBar.BarManager.GetNewItemId();
            item.Tag = this;
            item.Name = this.command.Group + "." + this.command.Name;

            // BarItem is assigned first, so the Width and CaptionVisible setters apply the stored
            // values to the new item.
            this.BarItem = item;
            this.Width = this.width;
            this.CaptionVisible = this.showCaption;
            WinUtils.FixFPU();
            // Same family and size as the combo font, but bold.
            this.boldFont = new Font(this.NativeComboBox.Appearance.Font.FontFamily, this.NativeComboBox.Appearance.Font.Size, FontStyle.Bold);
        }

        /// <summary>
        /// Each command item becomes its text in the list; an override that returns other objects
        /// should be paired with a matching AreItemsEqual.
        /// </summary>
        protected virtual object CreateComboBoxItem(IListCommandItem commandItem)
        {
            return commandItem.Text;
        }

        /// <summary>
        /// Decides whether the list must be refilled; the default compares the combo item's string
        /// form with the command item's text.
        /// </summary>
        protected virtual bool AreItemsEqual(object comboBoxItem, IListCommandItem commandItem)
        {
            return comboBoxItem.ToString() == commandItem.Text;
        }

        /// <summary>
        /// Gives every drop-down item the same width, the widest item or the editor's own width,
        /// computed once and cached until the item list changes; senders that are not a
        /// ComboBoxEdit are ignored.
        /// </summary>
        protected virtual void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            var comboBox = sender as DevExpress.XtraEditors.ComboBoxEdit;
            if (comboBox == null)
                return;
            if (this.PopupWindowWidth == 0)
                CalcPopupWindowWidth(comboBox);
            e.ItemWidth = this.PopupWindowWidth;
        }

        /// <summary>
        /// Returns the larger of the item's measured text width in its own font and the width so
        /// far, so folding it over the items yields the maximum; e.g. an editor 120 wide with items
        /// measuring 80 and 150 ends at 150.
        /// </summary>
        protected virtual int CalcItemWidth(object item, Graphics graphics, int recomendedWidth)
        {
            return Math.Max(Convert.ToInt32(graphics.MeasureString(item.ToString(), this.GetItemFont(item)).Width), recomendedWidth);
        }

        /// <summary>
        /// Returns the bold font when a highlight item is set and the item matches it by text or
        /// Equals; otherwise the drop-down font.
        /// </summary>
        protected Font GetItemFont(object item)
        {
            if (this.highlightItem != null)
            {
                if (item.ToString() == this.highlightItem.ToString() || item.Equals(this.highlightItem))
                    return this.boldFont;
            }
            return this.NativeComboBox.AppearanceDropDown.Font;
        }

        /// <summary>
        /// Starts from the editor's width and widens to fit the widest item, measuring with
        /// graphics created from the editor.
        /// </summary>
        private void CalcPopupWindowWidth(DevExpress.XtraEditors.ComboBoxEdit comboBox)
        {
            Graphics graphics = comboBox.CreateGraphics();
            int popupWindowWidth = comboBox.Width;
            for (int i = 0; i < this.NativeComboBox.Items.Count; i++)
                popupWindowWidth = CalcItemWidth(this.NativeComboBox.Items[i], graphics, popupWindowWidth);
            graphics.Dispose();
            this.PopupWindowWidth = popupWindowWidth;
        }

        /// <summary>
        /// Pulls the list, highlight item and selection or text from the command into the combo;
        /// commands that are not list commands are ignored. If this control's own editor is open,
        /// the editor's Properties are updated and the text is left alone, so typing is not
        /// overwritten. ApplicationException and OperationCanceledException pass through; any other
        /// exception is wrapped with the command name, group and current stack.
        /// </summary>
        private void InternalUpdateState(bool updateList)
        {
            IListCommand listCommand = this.command as IListCommand;
            if (listCommand == null)
                return;
            try
            {
                RepositoryItemComboBox comboBox = this.NativeComboBox;
                bool updateComboText = true;
                #region Guard
                Guard.ArgumentNotNull<DevExpress.XtraBars.BarEditItem>(this.ComboBox, "ComboBox");
                Guard.ArgumentNotNull<DevExpress.XtraBars.BarManager>(this.ComboBox.Manager, "ComboBox.Manager");
                #endregion
                if (this.ComboBox.Manager.ActiveEditor is DevExpress.XtraEditors.ComboBoxEdit)
                {
                    #region Guard
                    Guard.ArgumentNotNull<DevExpress.XtraBars.BarEditItemLink>(this.ComboBox.Manager.ActiveEditItemLink, "ComboBox.Manager.ActiveEditItemLink");
                    Guard.ArgumentNotNull<DevExpress.XtraBars.BarEditItem>(this.ComboBox.Manager.ActiveEditItemLink.Item, "ComboBox.Manager.ActiveEditItemLink.Item");
                    Guard.ArgumentNotNull<DevExpress.XtraBars.BarItem>(this.BarItem, "BarItem");
                    #endregion
                    // The name comparison tells whether the active editor belongs to this control
                    // rather than to another edit item on the same bar manager.
                    if (((BarItem)this.ComboBox.Manager.ActiveEditItemLink.Item).Name == this.BarItem.Name)
                    {
						comboBox = ((DevExpress.XtraEditors.ComboBoxEdit)this.ComboBox.Manager.ActiveEditor).Properties;
                        updateComboText = false;
                    }
                }
                #region Guard
                Guard.ArgumentNotNull<RepositoryItemComboBox>(comboBox, "comboBox");
                #endregion
                // Filling the list and setting text or index raise edit-value events; with the
                // flag set, OnChange ignores them.
                this.invokingCommand = true;
                try
                {
                    if (updateList)
                    {
                        // The MRU list is refilled, each item inserted at the top, so the last
                        // command item ends up first in the list.
                        if (type == CommandBarControlType.MRUList)
                        {
                            comboBox.Items.Clear();
                            foreach (IListCommandItem item in listCommand.Items)
                                comboBox.Items.Insert(0, Guard.ArgumentNotNull<IListCommandItem>(item, "item").Text);
                        }
                        else
                        {
                            // Plain lists are refilled only when the count differs or an item at
                            // the same index fails AreItemsEqual; e.g. combo A, B against command
                            // A, C differs at index 1, so the list is cleared and rebuilt, while
                            // an identical list is left untouched.
                            bool refillComboBox = comboBox.Items.Count != listCommand.Items.Length;
                            if (!refillComboBox)
                                for (int i = 0; i < listCommand.Items.Length; i++)
                                    if (!AreItemsEqual(Guard.ArgumentNotNull<object>(comboBox.Items[i], "comboBox.Items[i]"), Guard.ArgumentNotNull<IListCommandItem>(listCommand.Items[i], "listCommand.Items[i]")))
                                    {
                                        refillComboBox = true;
                                        break;
                                    }
                            if (refillComboBox)
                            {
                                comboBox.Items.Clear();
                                foreach (IListCommandItem item in listCommand.Items)
                                    comboBox.Items.Add(this.CreateComboBoxItem(Guard.ArgumentNotNull<IListCommandItem>(item, "item in listCommand.Items")));
                            }
                        }
                        HighlightItem = listCommand.HighlightItem;
                    }
                    if (updateComboText)
                    {
                        // Plain combo boxes follow the command's index; the other types follow its
                        // text.
                        if (type == CommandBarControlType.ComboBox)
                            this.SelectedIndex = listCommand.SelectedIndex;
                        else
                            this.Text = listCommand.Text;
                    }
                }
                finally
                {
                    invokingCommand = false;
                }
            }
            catch (Exception e)
            {
                if (e is ApplicationException || e is OperationCanceledException)
                    throw;
                throw new Exception("Exception during processing command: " + listCommand.Name + ": " + listCommand.Group
                    + Environment.NewLine + "Current stack" + Environment.NewLine + Environment.StackTrace, e);
            }
        }
        
        /// <summary>
        /// Before an update, resets the command and seeds it with the control's current index,
        /// highlight and text. Find combo boxes set FillItems to false, matching UpdateState, which
        /// does not reload their list. Skipped while the control itself is driving the command.
        /// </summary>
        public override void PrepareForUpdate()
        {
            if (this.invokingCommand)
                return;
            IListCommand listCommand = this.command as IListCommand;
            if (listCommand == null)
                return;
            listCommand.FillItems = type != CommandBarControlType.FindComboBox;
            listCommand.Clear();
            listCommand.SelectedIndex = this.SelectedIndex;
            // A highlight item that is not a string is passed as null.
            listCommand.HighlightItem = this.HighlightItem as string;
            listCommand.Text = this.Text;
        }

        /// <summary>
        /// A default update only clears the text; otherwise the state is pulled from the command,
        /// with the list reloaded for every type except the find combo box.
        /// </summary>
        public override void UpdateState(bool byDefault)
        {
            base.UpdateState(byDefault);
            if (byDefault)
            {
                Text = string.Empty;
                return;
            }
            InternalUpdateState(type != CommandBarControlType.FindComboBox);
        }

        /// <summary>
        /// Before the bar item exists the stored flag is returned; afterwards visibility is the
        /// paint style, Caption to show and Standard to hide.
        /// </summary>
        public override bool CaptionVisible
        {
            get
            {
                if (this.barItem == null)
                    return this.showCaption;
                return ComboBox.PaintStyle != BarItemPaintStyle.Standard;
            }
            set
            {
                this.showCaption = value;
                if (this.barItem != null)
                {
                    if (value)
                        ComboBox.PaintStyle = BarItemPaintStyle.Caption;
                    else
                        ComboBox.PaintStyle = BarItemPaintStyle.Standard;
                }
            }
        }

        /// <summary>
        /// On a Bar the combo is never hidden: visibility maps to Enabled, setting false disables
        /// it and setting true changes nothing. In other containers the base visibility is used.
        /// </summary>
        public override bool Visible
        {
            get 
            {
                if (this.parentBar.NativeItem is Bar)
                    return this.Enabled;
                return base.Visible;
            }
            set 
            {
                if (this.parentBar.NativeItem is Bar)
                {
                    if (!value)
                        Enabled = false;
                }
                else
                    base.Visible = value;
            }
        }

        public virtual string this[int index]
        {
            get { return (string)NativeComboBox.Items[index]; }
            set { NativeComboBox.Items[index] = value; }
        }

        public int ItemCount
        {
            get { return this.NativeComboBox.Items.Count; }
        }

        /// <summary>
        /// An in-range index shows that item. An out-of-range one, such as -1, clears the text for
        /// a plain combo box and leaves other types unchanged; e.g. with 3 items, 5 is stored but
        /// the plain combo shows empty text.
        /// </summary>
        public virtual int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                if (value >= 0 && value < this.NativeComboBox.Items.Count)
                    ComboBox.EditValue = NativeComboBox.Items[value];
                else if (type == CommandBarControlType.ComboBox)
                    ComboBox.EditValue = string.Empty;
                this.selectedIndex = value;
            }
        }

        /// <summary>
        /// While this control's editor is active, returns the editor's live value, which the bar
        /// item may not have received yet; otherwise returns the bar item's value.
        /// </summary>
        public virtual string Text
        {
            get 
            {
                if ((this.ComboBox.Manager.ActiveEditor is DevExpress.XtraEditors.ComboBoxEdit) &&
                    (((BarItem)this.ComboBox.Manager.ActiveEditItemLink.Item).Name == this.BarItem.Name))
                    return (string)((DevExpress.XtraEditors.ComboBoxEdit)this.ComboBox.Manager.ActiveEditor).EditValue;
                return (string)this.ComboBox.EditValue; 
            }
            set 
            {
                if (this.ComboBox.EditValue != value)
                    this.ComboBox.EditValue = value;
            }
        }

        /// <summary>
        /// Like CaptionVisible, uses the stored value until the bar item exists and the item's
        /// width afterwards.
        /// </summary>
        public int Width
        {
            get 
            {
                if (this.barItem == null)
                    return this.width;
                return this.ComboBox.Width;
            }
            set 
            { 
                this.width = value;
                if (this.barItem != null)
                    this.ComboBox.Width = value;
            }
        }

        /// <summary>
        /// A non-empty MRU list puts the entry at the top and returns 0; an empty MRU list and all
        /// other types append and return the new index.
        /// </summary>
        public virtual int AddItem(string item)
        {
            if (type == CommandBarControlType.MRUList && this.NativeComboBox.Items.Count > 0)
            {
                NativeComboBox.Items.Insert(0, item);
                return 0;
            }
            return NativeComboBox.Items.Add(item);
        }

        public void ClearItems()
        {
            this.NativeComboBox.Items.Clear();
        }

        public void RemoveItem(int index)
        {
            this.NativeComboBox.Items.RemoveAt(index);
        }

        public event EventHandler Change;
        /// <summary>
        /// Copies the user's choice into the command, runs it through the parent bar, then raises
        /// Change. For a list command, index, highlight and text are copied first, and it runs only
        /// if the list is empty or the text differs from what the command held; otherwise it
        /// returns without running or raising Change, so choosing the current text again does
        /// nothing. Calls while invokingCommand is set are ignored.
        /// </summary>
        private void OnChange()
        {
            if (!this.invokingCommand)
            {
                this.invokingCommand = true;
                try
                {
                    if (this.command != null)
                    {
                        IListCommand listCommand = this.command as IListCommand;
                        if (listCommand != null)
                        {
                            listCommand.SelectedIndex = SelectedIndex;
                            listCommand.HighlightItem = HighlightItem as string;
                            bool callHandler = ItemCount == 0 || listCommand.Text != this.Text;
                            listCommand.Text = this.Text;
                            if (!callHandler)
                                return;
                        }
                        this.parentBar.InvokeCommand(this);
                    }
                }
                finally
                {
                    this.invokingCommand = false;
                }
                if (Change != null)
                    Change(this, EventArgs.Empty);
            }
        }

        private void Validating(object sender, CancelEventArgs e)
        {
            OnChange();
        }

        /// <summary>
        /// Reacts only while the bar manager has an active editor, so values set by code with no
        /// editor open do not run the command.
        /// </summary>
        private void SelectedValueChanged(object sender, EventArgs e)
        {
            if (this.ComboBox.Manager.ActiveEditor != null)
                OnChange();
        }

        /// <summary>
        /// During customization the combo is shown enabled, captioned and at width 90 whatever its
        /// command says; the prior width and caption flag are saved first.
        /// </summary>
        private void StartCustomization(object sender, EventArgs e)
        {
            oldWidth = this.ComboBox.Width;
            oldCaptionVisible = CaptionVisible;
            CaptionVisible = true;
            ComboBox.Enabled = true;
            ComboBox.Width = 90;
        }

        /// <summary>
        /// Restores the saved width and caption and takes Enabled from the command again.
        /// </summary>
        private void EndCustomization(object sender, EventArgs e)
        {
            ComboBox.Width = oldWidth;
            CaptionVisible = oldCaptionVisible;
            ComboBox.Enabled = this.command.Enabled;
        }

        /// <summary>
        /// Copies the active editor's index into the control through the SelectedIndex setter.
        /// </summary>
        private void SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ComboBox.Manager.ActiveEditor != null)
            {
                SelectedIndex = ((DevExpress.XtraEditors.ComboBoxEdit)this.ComboBox.Manager.ActiveEditor).SelectedIndex;
                if ((type == CommandBarControlType.FindComboBox) && (SelectedIndex > -1))
                    OnChange();
            }
        }

        private void Items_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            this.PopupWindowWidth = 0;
        }
        #region Event Handlers

        /// <summary>
        /// Before the drop-down opens, selects the editor text, has the parent bar update the
        /// command with FillItems on, then reloads the list from it. FillItems is reset and
        /// invokingCommand cleared afterwards even if the update throws.
        /// </summary>
        private void nativeComboBox_QueryPopUp(object sender, CancelEventArgs e)
        {
            if (this.invokingCommand)
                return;
            DevExpress.XtraEditors.ComboBoxEdit comboBox = this.ComboBox.Manager.ActiveEditor as DevExpress.XtraEditors.ComboBoxEdit;
            if (comboBox != null)
                comboBox.SelectAll();
            IListCommand listCommand = this.Command as IListCommand;
            if (listCommand != null)
            {
                listCommand.Clear();
                listCommand.FillItems = true;
                this.invokingCommand = true;
                try
                {
                    this.parentBar.UpdateCommand(this);
                    this.InternalUpdateState(true);
                }
                finally
                {
                    listCommand.FillItems = false;
                    this.invokingCommand = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Draws the highlight item in bold and the others in the drop-down font.
        /// </summary>
        private void comboBox_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
        {
            e.Appearance.Font = GetItemFont(e.Item);
        }
    }
}
