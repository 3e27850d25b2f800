/*
 * Puts a list-style command on a DevExpress toolbar as a BarEditItem backed by a combo box
 * repository item, and keeps that editor and the command's IListCommand state in step.
 * CreateBarItem builds and wires the repository item and the bar item once. After that, data moves
 * both ways. PrepareForUpdate clears the command's items and copies the editor's index, highlight
 * and text into the command; UpdateState then copies items and text back into the editor; user
 * edits go through raiseChange, which stores the editor state in the command and calls
 * parentBar.InvokeCommand. The shared updating flag keeps these paths from re-entering one another
 * while one of them writes, and opening the drop-down refills the items before it shows.
 */
using Devart.Shell;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Devart.Shell.Vs
{
    internal class CommandBarComboBox : CommandBarItemBase, ICommandBarComboBox
    {
        private int width;
        /// <summary>
        /// Last index assigned through SelectedIndex; it can hold a value outside the item range,
        /// as the setter below shows.
        /// </summary>
        protected int selectedIndexValue = 0;
        /// <summary>
        /// Item drawn in bold in the drop-down; GetItemFont matches it by text or by Equals.
        /// </summary>
        private object highlightItem;
        /// <summary>
        /// True while this control is writing to the editor or the command, so raiseChange,
        /// PrepareForUpdate and QueryPopUp return early instead of feeding that write back into the
        /// command.
        /// </summary>
        private bool updating = false;
        private Font boldFont;
        private RepositoryItemComboBox repositoryItemComboBox;

        /// <summary>
        /// Cached width for drop-down rows; zero means it must be measured again on the next
        /// MeasureItem.
        /// </summary>
        private int itemMaximunWidth;

        public CommandBarComboBox(CommandBarContainer barHolder, CommandBarControlType controlType,
            ICommand representativeCommand, int id) :
            base(barHolder, controlType, representativeCommand, id)
        {
        }

        public object GetHighlightValue()
        {
            return highlightItem;
        }

        public void SetHighlightValue(object value)
        {
            highlightItem = value;
        }

        protected RepositoryItemComboBox GetRepositoryItem()
        {
            return repositoryItemComboBox;
        }

        private void SetRepositoryItem(RepositoryItemComboBox value)
        {
            repositoryItemComboBox = value;
        }

        protected int GetItemWidth()
        {
            return itemMaximunWidth;
        }

        protected void SetItemWidth(int value)
        {
            itemMaximunWidth = value;
        }

        /// <summary>
        /// SubscribeRepositoryItem copies this into the repository item; it is false for every type
        /// other than MRU, ComboListBox and ListBox.
        /// </summary>
        protected virtual bool AutoComplete
        {
            get { return controlType == CommandBarControlType.MostRecentlyUsedListBox || controlType == CommandBarControlType.ComboListBox || controlType == CommandBarControlType.ListBox; }
        }

        protected BarEditItem GetBarEditItem()
        {
            return (DevExpress.XtraBars.BarEditItem)BarItem;
        }

        /// <summary>
        /// The repository item is created first because SubscribeRepositoryItem reads it through
        /// GetRepositoryItem and builds the bar item around it.
        /// </summary>
        protected override void CreateBarItem()
        {
            SetRepositoryItem(CreateRepositoryItem(controlType));
            SubscribeRepositoryItem(controlType);
        }

        protected virtual RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType controlType)
        {
            if (controlType == CommandBarControlType.MostRecentlyUsedListBox)
                return new RepositoryItemMRUEdit();
            else
                return new RepositoryItemComboBox();
        }

        protected virtual void SubscribeRepositoryItem(CommandBarControlType controlType)
        {           
            GetRepositoryItem().AutoComplete = AutoComplete;

            // MRU and ListBox editors accept typed text and report it when the editor validates.
            // The other types are pick-only lists: they cannot take focus or typing, and they
            // report through SelectedValueChanged instead.
            if (controlType == CommandBarControlType.MostRecentlyUsedListBox ||
                controlType == CommandBarControlType.ListBox)
                GetRepositoryItem().Validating += new CancelEventHandler(repositoryItem_TextChanged);
            else
            {
                GetRepositoryItem().AllowFocused = false;
                GetRepositoryItem().TextEditStyle = TextEditStyles.DisableTextEditor;
                GetRepositoryItem().SelectedValueChanged += new EventHandler(repositoryItem_SelectedValueChanged);
                GetRepositoryItem().EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered; 
            }

            // Every type except ListBox keeps SelectedIndex in step with the active editor's
            // selection.
            if (controlType != CommandBarControlType.ListBox)
                GetRepositoryItem().SelectedIndexChanged += new EventHandler(repositoryItem_SelectedIndexChanged);

            GetRepositoryItem().QueryPopUp += new CancelEventHandler(repositoryItem_QueryPopUp);
            GetRepositoryItem().DrawItem += new ListBoxDrawItemEventHandler(repositoryItem_DrawItem);
            GetRepositoryItem().MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
            // Any change to the items clears the cached width, so the next measure pass
            // recalculates it.
            GetRepositoryItem().Items.CollectionChanged += new CollectionChangeEventHandler(Items_CollectionChanged);

            GetRepositoryItem().DropDownRows = 25;

            parentBar.BarManager.RepositoryItems.Add(GetRepositoryItem());
            // Hooks bar-manager customization so the item can be widened and shown with its
            // caption while the toolbar is being customized.
            parentBar.BarManager.StartCustomization += new EventHandler(barManager_StartCustomization);
            parentBar.BarManager.EndCustomization += new EventHandler(barManager_EndCustomization);
            
            // SetBarItem runs before Width and CaptionVisible, so these setters apply the values
            // to the new item.
            DevExpress.XtraBars.BarEditItem item = new DevExpress.XtraBars.BarEditItem(parentBar.BarManager, GetRepositoryItem());
            item.Id = parentBar.BarManager.GetNewItemId();
            item.Tag = this;
            item.Name = command.Group + "." + command.Name;
            SetBarItem(item);
            Width = width;
            CaptionVisible = captionVisible;

            Devart.Shell.Utils.WinUtils.FixFPU();
        
            // Bold variant of the editor font, returned by GetItemFont for the highlighted item.
            boldFont = new Font(GetRepositoryItem().Appearance.Font.FontFamily, GetRepositoryItem().Appearance.Font.Size, FontStyle.Bold);
        }

        protected virtual object CreateComboBoxItem(IListCommandItem commandItem)
        {
            return commandItem.Text;
        }

        protected virtual bool AreItemsEqual(object comboBoxItem, IListCommandItem commandItem)
        {
            return comboBoxItem.ToString() == commandItem.Text;
        }

        /// <summary>
        /// Gives every drop-down row the same width. The width is measured once over all items and
        /// reused until Items_CollectionChanged resets it. A sender that is not a ComboBoxEdit
        /// leaves the event unchanged.
        /// </summary>
        protected virtual void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            ComboBoxEdit comboBoxEdit = sender as ComboBoxEdit;

            if (comboBoxEdit == null)
                return;

            if (GetItemWidth() == 0)
                CalcItemMaxWidth(comboBoxEdit);

            e.ItemWidth = GetItemWidth();
        }

        /// <summary>
        /// Folds one item into a running maximum: the item's text width in its own font, or the
        /// width so far if that is larger. The result is therefore never narrower than the starting
        /// value.
        /// </summary>
        protected virtual int CalcItemWidth(object item, Graphics graphics, int recomendedWidth)
        {
            return Math.Max(Convert.ToInt32(graphics.MeasureString(item.ToString(), GetItemFont(item)).Width), recomendedWidth);
        }

        /// <summary>
        /// The highlighted item gets the bold font. Matching by ToString covers items stored as
        /// plain strings, since the command holds the highlight as text.
        /// </summary>
        protected Font GetItemFont(object item)
        {               
            if (highlightItem != null)
            {
                if (item.ToString() == highlightItem.ToString() || item.Equals(highlightItem))
                {
                    return boldFont;
                }
            }

            return GetRepositoryItem().AppearanceDropDown.Font;
        }

        /// <summary>
        /// Starts from the editor's own width so the drop-down is at least as wide as the box. For
        /// example, a 120-pixel box with items measuring 80 and 150 gives 150, while items
        /// measuring 60 and 90 give 120.
        /// </summary>
        private void CalcItemMaxWidth(ComboBoxEdit comboBoxEdit)
        {
            Graphics graphics = comboBoxEdit.CreateGraphics();
            int recomendedWidth = comboBoxEdit.Width;
            
            for (int index = 0; index < GetRepositoryItem().Items.Count; index++)
            {
                recomendedWidth = CalcItemWidth(GetRepositoryItem().Items[index], graphics, recomendedWidth);
            }
            graphics.Dispose();

            SetItemWidth(recomendedWidth);
        }

        /// <summary>
        /// Copies the command's state into the editor. If this item is the one being edited, the
        /// live editor's own Properties are changed and the text is left alone, so the user's
        /// typing is not overwritten.
        /// </summary>
        private void UpdateCommand(bool addItems)
        {
            IListCommand command = this.command as IListCommand;

            if (command == null)
                return;

            #region Update control
            RepositoryItemComboBox comboBoxEdit = GetRepositoryItem();
            bool updateText = true;
            
            ComboBoxEdit barEdit = GetBarEditItem().Manager.ActiveEditor as ComboBoxEdit;
            if (barEdit != null && GetBarEditItem().Manager.ActiveEditItemLink.Item.Name == BarItem.Name)
            {
                comboBoxEdit = barEdit.Properties;
                updateText = false;
            }
            
            // Set before the items change so that the selection and value events those changes
            // raise do not reach raiseChange.
            updating = true;
            try
            {
                if (addItems)
                {
                    // MRU lists are never cleared here: each command item is inserted at the top,
                    // so items A then B end up as B, A, followed by the entries already there.
                    if (controlType == CommandBarControlType.MostRecentlyUsedListBox)
                    {
                        foreach (IListCommandItem commandItem in command.Items)
                        {
                            comboBoxEdit.Items.Insert(0, commandItem.Text);
                        }
                    }
                    else
                    {
                        // Other lists are rebuilt only when the count or any item differs, so an
                        // unchanged list keeps its current entries.
                        bool items_Differ = comboBoxEdit.Items.Count != command.Items.Length;
                        if (!items_Differ)
                        {
                            for (int i = 0; i < command.Items.Length; i++)
                            {
                                if (!AreItemsEqual(comboBoxEdit.Items[i], command.Items[i]))
                                {
                                    items_Differ = true;
                                    break;
                                }
                            }
                        }
                        if (items_Differ)
                        {
                            comboBoxEdit.Items.Clear();

                            foreach (IListCommandItem commandItem in command.Items)
                            {
                                comboBoxEdit.Items.Add(CreateComboBoxItem(commandItem));
                            }
                        }
                    }

                    // Set after the items are in place; GetItemFont compares each drawn item
                    // against it.
                    SetHighlightValue(command.HighlightItem);
                }
                
                if (updateText)
                {
                    // ComboListBox chooses by index, while the other types show the command's
                    // text.
                    if (controlType == CommandBarControlType.ComboListBox)
                    {
                        SelectedIndex = command.SelectedIndex;
                    }
                    else
                    {
                        Text = command.Text;
                    }
                }
            }
            finally
            {
                updating = false;
            }
            #endregion
        }

        /// <summary>
        /// Runs before the bar refreshes the command. It clears the command's item list and copies
        /// the editor's current index, highlight and text into it. FillItems is false only for
        /// ListBox, whose items are loaded when its drop-down opens. A highlight that is not a
        /// string becomes null.
        /// </summary>
        public override void PrepareForUpdate()
        {
            if (updating)
                return;

            IListCommand command = this.command as IListCommand;

            if (command != null)
            {
                command.FillItems = controlType != CommandBarControlType.ListBox;

                command.Clear();

                command.SelectedIndex = SelectedIndex;
                command.HighlightItem = GetHighlightValue() as string;
                command.Text = Text;
            }
        }

        /// <summary>
        /// The default state blanks the text. Otherwise the command is read back into the editor,
        /// with items loaded for every type except ListBox.
        /// </summary>
        public override void UpdateState(bool byDefault)
        {
            base.UpdateState(byDefault);

            if (byDefault)
            {
                Text = String.Empty;
            }
            else
            {
                UpdateCommand(controlType != CommandBarControlType.ListBox);
            }
        }

        /// <summary>
        /// Before the bar item exists, the stored flag is used; after that, the paint style is the
        /// source, with Caption meaning shown and Standard meaning hidden.
        /// </summary>
        public override bool CaptionVisible
        {
            get
            {
                if (barItem == null)
                    return captionVisible;
                return GetBarEditItem().PaintStyle != DevExpress.XtraBars.BarItemPaintStyle.Standard;
            }
            set
            {
                captionVisible = value;
                if (barItem != null)
                {
                    if (value)
                        GetBarEditItem().PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
                    else
                        GetBarEditItem().PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
                }
            }
        }

        /// <summary>
        /// On a Bar the item stays in place and visibility maps to Enabled: setting false disables
        /// it, and setting true changes nothing.
        /// </summary>
        public override bool Visible
        {
            get
            {
                if (parentBar.NativeItem is Bar)
                    return Enabled;
                else
                    return base.Visible;
            }
            set
            {
                if (parentBar.NativeItem is Bar)
                {
                    if (!value)
                        Enabled = false;
                }
                else
                    base.Visible = value;
            }
        } 

        #region ICommandBarComboBox Members

        /// <summary>
        /// Items are read as strings; the cast throws for any item of another type.
        /// </summary>
        public virtual string this[int index]
        {
            get
            {
                return (string)GetRepositoryItem().Items[index];
            }
            set
            {
                GetRepositoryItem().Items[index] = value;
            }
        }

        public int ItemCount
        {
            get
            {
                return GetRepositoryItem().Items.Count;
            }
        }

        public virtual int SelectedIndex
        {
            get
            {
                return selectedIndexValue;
            }

            // An in-range index selects that item's value. Out of range, only ComboListBox blanks
            // the text and other types keep it. The stored index is kept either way: with three
            // items, setting 5 on a ComboListBox blanks the text, and SelectedIndex then returns
            // 5.
            set
            {               
                if (value >= 0 && value < GetRepositoryItem().Items.Count)
                    GetBarEditItem().EditValue = GetRepositoryItem().Items[value];
                else if (controlType == CommandBarControlType.ComboListBox)
                    GetBarEditItem().EditValue = String.Empty;

                selectedIndexValue = value;
            }
        }

        public virtual string Text
        {
            // While this item is being edited, the text comes from the live editor, which may hold
            // typed text not yet committed to the bar item.
            get
            {
                ComboBoxEdit barEdit = GetBarEditItem().Manager.ActiveEditor as ComboBoxEdit;
                if (barEdit != null && GetBarEditItem().Manager.ActiveEditItemLink.Item.Name == BarItem.Name)
                    return (string)barEdit.EditValue;
                else
                    return (string)GetBarEditItem().EditValue;
            }

            set
            {
                if (GetBarEditItem().EditValue != (object)value)
                {
                    GetBarEditItem().EditValue = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as CaptionVisible: the value is stored until the bar item exists, then read
        /// from and written to that item.
        /// </summary>
        public int Width
        {
            get
            {
                if (barItem == null)
                    return width;
                return GetBarEditItem().Width;
            }

            set
            {
                width = value;
                if (barItem != null)
                    GetBarEditItem().Width = value;
            }
        }

        /// <summary>
        /// An MRU list that already has entries puts the new one on top and returns 0; otherwise
        /// the item is appended and its index returned.
        /// </summary>
        public virtual int AddItem(string item)
        {
            if (controlType == CommandBarControlType.MostRecentlyUsedListBox && GetRepositoryItem().Items.Count > 0)
            {
                GetRepositoryItem().Items.Insert(0, item);
                return 0;
            }
            else
                return GetRepositoryItem().Items.Add(item);
        }

        public void ClearItems()
        {
            GetRepositoryItem().Items.Clear();
        }

        public void RemoveItem(int index)
        {
            GetRepositoryItem().Items.RemoveAt(index);
        }

        #endregion

        #region Events
        public event EventHandler Change;

        /// <summary>
        /// Pushes the editor state into the command, runs the command through the parent bar, then
        /// raises Change. For list commands it returns early, with no invoke and no Change, when
        /// the list has items and the text equals what the command already held. The finally block
        /// resets updating even on that early return.
        /// </summary>
        private void raiseChange()
        {
            if (updating)
                return;

            updating = true;
            try
            {
                if (this.command != null)
                {
                    IListCommand command = this.command as IListCommand;

                    if (command != null)
                    {
                        command.SelectedIndex = SelectedIndex;
                        command.HighlightItem = GetHighlightValue() as string;
                        // An empty list always counts as changed, so an empty MRU box runs the
                        // command even when the text matches.
                        bool wasTextChanged = ItemCount == 0 || command.Text != Text;
                        command.Text = Text;
                        if (!wasTextChanged)
                            return;
                    }

                    parentBar.InvokeCommand(this);
                }
            }
            finally
            {
                updating = false;
            }

            // Raised outside the guarded block, so updating is already false when handlers run.
            if (Change != null)
                Change(this, System.EventArgs.Empty);
        }

        #endregion 

        #region Handlers
        private void repositoryItem_TextChanged(object sender, CancelEventArgs e)
        {
            raiseChange();
        }

        private void repositoryItem_SelectedValueChanged(object sender, EventArgs e)
        {
            // Reacts only while an editor is open, so values written by code with no active editor
            // do not run the command.
            if (GetBarEditItem().Manager.ActiveEditor != null)
                raiseChange();
        }

        private int CaptionWidth; 
        private bool CaptionVisibleState;
        /// <summary>
        /// During customization the item is forced enabled, captioned and 90 pixels wide. The
        /// previous width and caption state are saved in the two fields above, and
        /// barManager_EndCustomization restores them, so it must follow this call.
        /// </summary>
        private void barManager_StartCustomization(object sender, EventArgs e)
        {
            CaptionWidth = GetBarEditItem().Width;
            CaptionVisibleState = CaptionVisible;
            CaptionVisible = true;
            GetBarEditItem().Enabled = true;
            GetBarEditItem().Width = 90;
        }

        private void barManager_EndCustomization(object sender, EventArgs e)
        {
            GetBarEditItem().Width = CaptionWidth;
            CaptionVisible = CaptionVisibleState;
            // Enabled is restored from the command rather than from a saved value.
            GetBarEditItem().Enabled = command.Enabled;
        }

        /// <summary>
        /// Assumes the active editor is a ComboBoxEdit, since the direct cast throws for any other
        /// editor type. The editor's selection is copied through the SelectedIndex setter, which
        /// also sets the bar item's value.
        /// </summary>
        private void repositoryItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxEdit barEdit = (ComboBoxEdit)GetBarEditItem().Manager.ActiveEditor;

            if (barEdit != null)
            {
                SelectedIndex = barEdit.SelectedIndex;
                if (controlType == CommandBarControlType.ListBox && SelectedIndex > -1)
                    raiseChange();
            }
        }

        private void Items_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            SetItemWidth(0);
        }

        /// <summary>
        /// Before the drop-down opens, the command is cleared and then refilled by
        /// parentBar.UpdateCommand with FillItems on. UpdateCommand(true) then copies the fresh
        /// items into the editor. The finally block turns FillItems off again afterwards.
        /// </summary>
        private void repositoryItem_QueryPopUp(object sender, CancelEventArgs e)
        {
            if (updating) return;

            ComboBoxEdit barEdit = GetBarEditItem().Manager.ActiveEditor as ComboBoxEdit;

            if (barEdit != null)
            {
                barEdit.SelectAll();
            }

            IListCommand command = Command as IListCommand;

            if (command != null)
            {
                command.Clear();
                command.FillItems = true;

                updating = true;
                try
                {
                    parentBar.UpdateCommand(this);
                    UpdateCommand(true);
                }
                finally
                {
                    command.FillItems = false;

                    updating = false;
                }
            } 
        }

        /// <summary>
        /// The highlighted item gets the bold font and every other item gets the regular drop-down
        /// font.
        /// </summary>
        private void repositoryItem_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            e.Appearance.Font = GetItemFont(e.Item);
        }
        #endregion
    }
}
