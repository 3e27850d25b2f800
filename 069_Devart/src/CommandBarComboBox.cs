/*
 * Wraps a command as a DevExpress BarEditItem backed by a combo-box repository item, covering
 * plain combo boxes, MRU combo boxes and editable text fields by control type. Entries live in the
 * repository item and are refilled from the command on each drop-down: OnQueryPopUp turns on the
 * list command's FillItems, asks the host to update the control and calls RefreshItems. User
 * changes travel back through NotifyChange, which copies the selected index, highlight value and
 * text into the list command, tells the host and then raises the Change event. The isUpdating flag
 * is shared by these paths so that a refill does not feed back into the command. Customization
 * mode temporarily widens and enables the item, then restores width, caption and enabled state
 * afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.Shell;

internal sealed partial class CommandBarComboBox : CommandBarItemBase, ICommandBarComboBox
{
    private RepositoryItemComboBox repositoryItem;
    /// <summary>
    /// Width requested before the bar item exists; CreateBarItem applies it.
    /// </summary>
    private int listWidth;
    /// <summary>
    /// Index last assigned through ICommandBarListBox.SelectedIndex; kept even when it is -1 or
    /// outside the list.
    /// </summary>
    private int listSelectedIndex;
    /// <summary>
    /// Width and caption state saved when customization starts and restored when it ends.
    /// </summary>
    private int savedWidth;
    private bool savedPaintVisible;
    /// <summary>
    /// The one value OnDrawItem leaves to default drawing, so it appears in the bold drop-down font
    /// while other items use itemFont.
    /// </summary>
    private object selectedValue;
    /// <summary>
    /// Set while state is pushed to the command or the list is refilled; SyncToCommand,
    /// NotifyChange and OnQueryPopUp skip their work while it is set.
    /// </summary>
    private bool isUpdating;
    /// <summary>
    /// Editor's normal font, used by OnDrawItem for items other than the selected value.
    /// </summary>
    private Font itemFont;
    private EventHandler changeHandler;

    public CommandBarComboBox(CommandBarHost host, CommandBarControlType type, ICommand command, int position)
        : base(host, type, command, position)
    {
    }

    protected override void CreateBarItem()
    {
        if (controlType == CommandBarControlType.MRUComboBox)
        {
            // MRU combos use the MRU repository item; AddItem then inserts new entries at the top.
            repositoryItem = new RepositoryItemMRUEdit();
        }
        else
        {
            repositoryItem = new RepositoryItemComboBox();
        }
        repositoryItem.AutoComplete = AllowsAutoComplete;
        // Editable kinds report changes on validation. List-only kinds hide the text box, take no
        // focus and report on selection changes, with buffered edit-value firing.
        if (controlType == CommandBarControlType.MRUComboBox || controlType == CommandBarControlType.Edit)
        {
            repositoryItem.Validating += OnValidating;
        }
        else
        {
            repositoryItem.AllowFocused = false;
            repositoryItem.TextEditStyle = TextEditStyles.HideTextEditor;
            repositoryItem.SelectedValueChanged += OnSelectedValueChanged;
            repositoryItem.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
        }
        repositoryItem.SelectedIndexChanged += OnSelectedIndexChanged;
        repositoryItem.QueryPopUp += OnQueryPopUp;
        repositoryItem.DrawItem += OnDrawItem;
        // The repository item is registered with the bar manager, and the manager's customization
        // events are subscribed so the item can be adjusted while customizing.
        hostBar.GetBarManager().RepositoryItems.Add(repositoryItem);
        hostBar.GetBarManager().StartCustomization += OnStartCustomization;
        hostBar.GetBarManager().EndCustomization += OnEndCustomization;
        BarEditItem editItem = new BarEditItem(hostBar.GetBarManager(), repositoryItem);
        editItem.Id = hostBar.GetBarManager().GetNewItemId();
        editItem.Tag = this;
        editItem.Name = itemCommand.Group + "." + itemCommand.Name;
        SetBarItem(editItem);
        ((ICommandBarListBox)this).Width = listWidth;
        CaptionVisible = showCaption;
        itemFont = repositoryItem.Appearance.Font;
        CommandBarFontCache.Initialize();
        // The drop-down list gets a bold copy of the editor font; since OnDrawItem redraws all
        // items except selectedValue with itemFont, only that value shows bold.
        repositoryItem.AppearanceDropDown.Font = new Font(repositoryItem.Appearance.Font.FontFamily, repositoryItem.Appearance.Font.Size, FontStyle.Bold);
    }

    private BarEditItem EditItem
    {
        get
        {
            return (BarEditItem)GetBarItem();
        }
    }

    private bool AllowsAutoComplete
    {
        get
        {
            // Auto-complete is on only for the MRU, ComboBox and Edit kinds.
            return controlType == CommandBarControlType.MRUComboBox || controlType == CommandBarControlType.ComboBox || controlType == CommandBarControlType.Edit;
        }
    }

    public object GetSelectedValue()
    {
        return selectedValue;
    }

    public void SetSelectedValue(object value)
    {
        selectedValue = value;
    }

    public override void SyncToCommand()
    {
        // Pushes the control's state into a list command without notifying the host; Edit controls
        // get FillItems false, and the command's Items are cleared before index, highlight and
        // text are copied.
        if (isUpdating)
        {
            return;
        }
        IListCommand listCommand = itemCommand as IListCommand;
        if (listCommand != null)
        {
            listCommand.FillItems = controlType != CommandBarControlType.Edit;
            listCommand.Items.Clear();
            listCommand.SelectedIndex = ((ICommandBarListBox)this).SelectedIndex;
            listCommand.HighlightItem = GetSelectedValue() as string;
            listCommand.Text = ((ICommandBarComboBox)this).Text;
        }
    }

    public override bool CaptionVisible
    {
        get
        {
            if (barItem == null)
            {
                return showCaption;
            }
            // Any paint style other than Standard counts as caption visible.
            return EditItem.PaintStyle != BarItemPaintStyle.Standard;
        }
        set
        {
            // Unlike the base setter, this stores showCaption directly and never strips '&' from
            // the caption.
            showCaption = value;
            if (barItem != null)
            {
                if (value)
                {
                    EditItem.PaintStyle = BarItemPaintStyle.Caption;
                    return;
                }
                EditItem.PaintStyle = BarItemPaintStyle.Standard;
            }
        }
    }

    public override bool Visible
    {
        get
        {
            // As with the button, on a Bar hiding is expressed as disabling, and showing again has
            // no effect by itself.
            if (hostBar.GetBarControl() is Bar)
            {
                return Enabled;
            }
            return base.Visible;
        }
        set
        {
            if (hostBar.GetBarControl() is Bar)
            {
                if (!value)
                {
                    Enabled = false;
                }
            }
            else
            {
                base.Visible = value;
            }
        }
    }

    string ICommandBarListBox.this[int index]
    {
        get
        {
            return (string)repositoryItem.Items[index];
        }
        set
        {
            repositoryItem.Items[index] = value;
        }
    }

    int ICommandBarListBox.ItemCount
    {
        get
        {
            return repositoryItem.Items.Count;
        }
    }

    int ICommandBarListBox.SelectedIndex
    {
        get
        {
            return listSelectedIndex;
        }
        set
        {
            // A valid index shows that entry; an out-of-range index clears the text only for
            // ComboBox, while MRU and Edit keep their text. listSelectedIndex takes the value
            // either way, e.g. -1.
            if (value >= 0 && value < repositoryItem.Items.Count)
            {
                EditItem.EditValue = repositoryItem.Items[value];
            }
            else if (controlType == CommandBarControlType.ComboBox)
            {
                EditItem.EditValue = "";
            }
            listSelectedIndex = value;
        }
    }

    string ICommandBarComboBox.Text
    {
        get
        {
            // When the manager's active editor belongs to this item (matched by bar item name),
            // the text comes from that editor; otherwise it comes from the item's EditValue.
            ComboBoxEdit editor = EditItem.Manager.ActiveEditor as ComboBoxEdit;
            if (editor != null && EditItem.Manager.ActiveEditItemLink.Item.Name == GetBarItem().Name)
            {
                return (string)editor.EditValue;
            }
            return (string)EditItem.EditValue;
        }
        set
        {
            if (EditItem.EditValue != (object)value)
            {
                EditItem.EditValue = value;
            }
        }
    }

    int ICommandBarListBox.Width
    {
        get
        {
            // Before creation the stored width is reported; after it, the bar item's actual width.
            if (barItem == null)
            {
                return listWidth;
            }
            return EditItem.Width;
        }
        set
        {
            listWidth = value;
            if (barItem != null)
            {
                EditItem.Width = value;
            }
        }
    }

    public int AddItem(string item)
    {
        // A non-empty MRU list inserts at the top and returns 0; an empty MRU list and every other
        // kind append and return the index the collection reports.
        if (controlType == CommandBarControlType.MRUComboBox && repositoryItem.Items.Count > 0)
        {
            repositoryItem.Items.Insert(0, item);
            return 0;
        }
        return repositoryItem.Items.Add(item);
    }

    public void ClearItems()
    {
        repositoryItem.Items.Clear();
    }

    public void RemoveItem(int index)
    {
        repositoryItem.Items.RemoveAt(index);
    }

    event EventHandler ICommandBarComboBox.Change
    {
        add
        {
            changeHandler += value;
        }
        remove
        {
            changeHandler -= value;
        }
    }

    private void NotifyChange()
    {
        // Calls made while updating are dropped entirely, including the Change event, so refills
        // do not look like user changes.
        if (!isUpdating)
        {
            isUpdating = true;
            try
            {
                if (itemCommand != null)
                {
                    IListCommand listCommand = itemCommand as IListCommand;
                    if (listCommand != null)
                    {
                        listCommand.SelectedIndex = ((ICommandBarListBox)this).SelectedIndex;
                        listCommand.HighlightItem = GetSelectedValue() as string;
                        // The host is told only when the list is empty or the text differs from
                        // the command's previous text. For example, previous 'abc', current 'abc'
                        // with 3 items returns early, which also skips the Change event below.
                        bool textChanged = ((ICommandBarListBox)this).ItemCount == 0 || listCommand.Text != ((ICommandBarComboBox)this).Text;
                        listCommand.Text = ((ICommandBarComboBox)this).Text;
                        if (!textChanged)
                        {
                            return;
                        }
                    }
                    // Commands that are not list commands always notify the host.
                    hostBar.OnControlChanged(this);
                }
            }
            finally
            {
                // Cleared before Change is raised, so handlers can trigger a new notification.
                isUpdating = false;
            }
            if (changeHandler != null)
            {
                changeHandler(this, EventArgs.Empty);
            }
        }
    }

    private void OnValidating(object sender, CancelEventArgs e)
    {
        NotifyChange();
    }

    private void OnSelectedValueChanged(object sender, EventArgs e)
    {
        // Selection changes are reported only while an editor is active.
        if (EditItem.Manager.ActiveEditor != null)
        {
            NotifyChange();
        }
    }

    private void OnStartCustomization(object sender, EventArgs e)
    {
        // Saves width and caption state, then shows the caption, enables the item and sets width
        // 90 for the duration of customization.
        savedWidth = EditItem.Width;
        savedPaintVisible = CaptionVisible;
        CaptionVisible = true;
        EditItem.Enabled = true;
        EditItem.Width = 90;
    }

    private void OnEndCustomization(object sender, EventArgs e)
    {
        EditItem.Width = savedWidth;
        CaptionVisible = savedPaintVisible;
        // Enabled is restored from the command rather than from a saved value.
        EditItem.Enabled = itemCommand.Enabled;
    }

    private void OnSelectedIndexChanged(object sender, EventArgs e)
    {
        if (EditItem.Manager.ActiveEditor != null)
        {
            ((ICommandBarListBox)this).SelectedIndex = ((ComboBoxEdit)EditItem.Manager.ActiveEditor).SelectedIndex;
            if (controlType == CommandBarControlType.Edit && ((ICommandBarListBox)this).SelectedIndex > -1)
            {
                NotifyChange();
            }
        }
    }

    private void OnQueryPopUp(object sender, CancelEventArgs e)
    {
        // Skipped while a refill is already running.
        if (isUpdating)
        {
            return;
        }
        ComboBoxEdit editor = EditItem.Manager.ActiveEditor as ComboBoxEdit;
        if (editor != null)
        {
            // Selects the editor text before the list opens.
            editor.SelectAll();
        }
        IListCommand listCommand = Command as IListCommand;
        if (listCommand != null)
        {
            // The command's items are cleared and it is asked to fill them. The host then updates
            // the control and RefreshItems reloads the entries, and the finally block resets
            // FillItems and isUpdating even if this fails.
            listCommand.Items.Clear();
            listCommand.FillItems = true;
            isUpdating = true;
            try
            {
                hostBar.UpdateControl(this);
                RefreshItems(true);
            }
            finally
            {
                listCommand.FillItems = false;
                isUpdating = false;
            }
        }
    }

    private void OnDrawItem(object sender, ListBoxDrawItemEventArgs e)
    {
        // An item equal to selectedValue (same reference or Equals) is left to default drawing.
        // All other items, or every item when selectedValue is null, are drawn here with itemFont
        // and system colours, and Handled suppresses default drawing.
        if (selectedValue == null || e.Item != selectedValue && !e.Item.Equals(selectedValue))
        {
            Brush background, foreground;
            if ((e.State & System.Windows.Forms.DrawItemState.Selected) != 0)
            {
                background = SystemBrushes.Highlight;
                foreground = SystemBrushes.HighlightText;
            }
            else
            {
                background = SystemBrushes.Window;
                foreground = SystemBrushes.WindowText;
            }
            e.Graphics.FillRectangle(background, e.Bounds);
            // Text is drawn 2 pixels below the item's top edge.
            e.Graphics.DrawString(e.Item.ToString(), itemFont, foreground, e.Bounds.Left, e.Bounds.Top + 2);
            e.Handled = true;
        }
    }
}
