/*
 * Adapts a command onto a DevExpress combo box on a command bar, with behaviour chosen by control
 * type: Mru and ComboList commit on validation, while the other types commit on value or index
 * changes. The bar item is built lazily in CreateBarItem, so width and caption are kept in fields
 * until it exists. State flows both ways through the IListCommand: PrepareForUpdate and OnChange
 * copy the control's state into the command, and InternalUpdateState copies the command's items,
 * text and selection back. The invokingCommand flag is shared by these paths so that one does not
 * re-enter another. Before each drop-down opens, the list is refilled from the command.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.Controls;
using Devart.Shell.Utils;


namespace Devart.Shell {

  internal sealed class CommandBarComboBox : BarControlBase, ICommandBarComboBox {

    private RepositoryItemComboBox nativeComboBox;
    private int width;
    private int selectedIndex;
    private int oldWidth;
    private bool oldCaptionVisible;
    private object highlightItem;
    private Font normalFont;

    public CommandBarComboBox(IInternalCommandBar parentBar, CommandBarControlType type, ICommand command, int position)
          : base(parentBar, type, command, position) {
    }

    protected override void CreateBarItem() {
      // Mru uses an MRU repository item; all other types use a plain combo box repository item.
      if (type == CommandBarControlType.Mru)
        nativeComboBox = new RepositoryItemMRUEdit();
      else
        nativeComboBox = new RepositoryItemComboBox();
      nativeComboBox.AutoComplete = AutoComplete;
      if (type == CommandBarControlType.Mru || type == CommandBarControlType.ComboList) {
        nativeComboBox.Validating += new CancelEventHandler(Validating);
      }
      else {
        // These types cannot be focused and have no text editor, so the user can only pick from
        // the list, and each pick fires SelectedValueChanged.
        nativeComboBox.AllowFocused = false;
        nativeComboBox.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        nativeComboBox.SelectedValueChanged += new EventHandler(SelectedValueChanged);
        nativeComboBox.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
      }
      if (type != CommandBarControlType.ComboList)
        nativeComboBox.SelectedIndexChanged += new EventHandler(SelectedIndexChanged);
      // QueryPopUp refills the list before each drop-down, and DrawItem draws every entry except
      // the highlighted one.
      nativeComboBox.QueryPopUp += new CancelEventHandler(nativeComboBox_QueryPopUp);
      nativeComboBox.DrawItem += new ListBoxDrawItemEventHandler(comboBox_DrawItem);

      parentBar.BarManager.RepositoryItems.Add(nativeComboBox);

      // Width and caption are swapped during toolbar customization and restored afterwards.
      parentBar.BarManager.StartCustomization += new EventHandler(StartCustomization);
      parentBar.BarManager.EndCustomization += new EventHandler(EndCustomization);
      BarEditItem item = new BarEditItem(parentBar.BarManager, nativeComboBox);
      item.Id = parentBar.BarManager.GetNewItemId();
      // The Tag points back to this wrapper, and the Name "Group.Name" is what the Text and
      // InternalUpdateState checks use to tell whether the active editor belongs to this item.
      item.Tag = this;
      item.Name = Command.Group + "." + Command.Name;
      BarItem = item;
      // Applies the width and caption stored before the bar item existed, now that barItem is set.
      Width = width;

      CaptionVisible = showCaption;
      // The font is captured before the drop-down font is made bold, so comboBox_DrawItem can draw
      // ordinary entries in the regular weight.
      normalFont = nativeComboBox.Appearance.Font;
      WinUtils.FixFPU();
      nativeComboBox.AppearanceDropDown.Font = new Font(nativeComboBox.Appearance.Font.FontFamily, nativeComboBox.Appearance.Font.Size, FontStyle.Bold);
    }

    private BarEditItem ComboBox {
      get { return (BarEditItem)BarItem; }
    }

    private bool AutoComplete {
      get {
        return (type == CommandBarControlType.Mru) || (type == CommandBarControlType.DropdownCombobox) || (type == CommandBarControlType.ComboList);
      }
    }

    public object HighlightItem {
      get { return highlightItem; }
      set { highlightItem = value; }
    }

    /// <summary>
    /// Set while state is being pushed to or pulled from the command, so that PrepareForUpdate,
    /// OnChange and the popup refill return early instead of re-entering.
    /// </summary>
    private bool invokingCommand;

    /// <summary>
    /// Copies the command's list, highlight and text or selection into the combo box; updateList
    /// false skips the list and highlight.
    /// </summary>
    private void InternalUpdateState(bool updateList) {
      IListCommand listCommand = Command as IListCommand;
      if (listCommand == null)
        return;
      RepositoryItemComboBox repo = nativeComboBox;
      bool selectItem = true;
      ComboBoxEdit cbe = ComboBox.Manager.ActiveEditor as ComboBoxEdit;
      // While the user is editing this item, the live editor's own Properties are updated, and its
      // text is left alone so typing is not overwritten.
      if (cbe != null && ((BarItem)cbe.Manager.ActiveEditItemLink.Item).Name == BarItem.Name) {
        repo = cbe.Properties;
        selectItem = false;
      }
      invokingCommand = true;
      try {
        if (updateList) {
          if (type == CommandBarControlType.Mru) {
            // Mru refills the list, inserting each entry at the top, so the last entry comes first.
            repo.Items.Clear();
            foreach (string index in listCommand.Items)
              repo.Items.Insert(0, index);
          }
          else {
            // Other types rebuild only when the lists differ, for example [a,b] against [a,c],
            // which leaves an unchanged list untouched.
            bool equal = repo.Items.Count == listCommand.Items.Count;
            if (equal)
              for (int i = 0; i < listCommand.Items.Count; i++)
                if ((string)repo.Items[i] != listCommand.Items[i]) {
                  equal = false;
                  break; ;
                }
            if (!equal) {
              repo.Items.Clear();
              foreach (string index in listCommand.Items)
                repo.Items.Add(index);
            }
          }
          HighlightItem = listCommand.HighlightItem;
        }
        // DropdownCombobox is synchronised by index, while every other type is synchronised by
        // text.
        if (selectItem)
          if (type == CommandBarControlType.DropdownCombobox)
            SelectedIndex = listCommand.SelectedIndex;
          else
            Text = listCommand.Text;
      }
      finally {
        invokingCommand = false;
      }
    }

    /// <summary>
    /// Before the command is updated, this pushes the current index, highlight and text into it and
    /// empties its item list so it can be refilled; ComboList asks for no items here because it
    /// fills its list on popup.
    /// </summary>
    public override void PrepareForUpdate() {
      if (invokingCommand)
        return;
      IListCommand listCommand = Command as IListCommand;
      if (listCommand != null) {
        listCommand.FillItems = (type != CommandBarControlType.ComboList);
        listCommand.Items.Clear();
        listCommand.SelectedIndex = SelectedIndex;
        listCommand.HighlightItem = HighlightItem as string;
        listCommand.Text = Text;
      }
    }

    public override void UpdateState(bool byDefault) {
      base.UpdateState(byDefault);
      // A default update only clears the text; otherwise every type except ComboList also reloads
      // its list.
      if (byDefault) {
        Text = "";
        return;
      }
      InternalUpdateState(type != CommandBarControlType.ComboList);
    }

    public override bool CaptionVisible {
      get {
        // Once the bar item exists, its paint style is the source of truth, and Standard means the
        // caption is hidden.
        if (barItem != null)
          return (ComboBox.PaintStyle != BarItemPaintStyle.Standard);
        return showCaption;
      }
      set {
        showCaption = value;
        if (barItem != null) {
          if (value)
            ComboBox.PaintStyle = BarItemPaintStyle.Caption;
          else
            ComboBox.PaintStyle = BarItemPaintStyle.Standard;
        }
      }
    }

    public override bool Visible {
      get {
        // On a Bar, visibility is expressed as Enabled; setting false disables the item and
        // setting true changes nothing.
        if (parentBar.NativeItem is Bar)
          return Enabled;
        return base.Visible;
      }
      set {
        if (parentBar.NativeItem is Bar) {
          if (!value)
            Enabled = false;
        }
        else
          base.Visible = value;
      }
    }

    #region ICommandBarComboList Members

    public string this[int index] {
      get { return (string)nativeComboBox.Items[index]; }
      set { nativeComboBox.Items[index] = value; }
    }

    public int ItemCount {
      get { return nativeComboBox.Items.Count; }
    }

    public int SelectedIndex {
      get { return selectedIndex; }
      set {
        // An out-of-range index leaves the edit value unchanged, except for DropdownCombobox,
        // where it is cleared; the stored index keeps the given value either way.
        if ((value >= 0) && (value < nativeComboBox.Items.Count))
          ComboBox.EditValue = nativeComboBox.Items[value];
        else if (type == CommandBarControlType.DropdownCombobox) {
          ComboBox.EditValue = "";
        }
        selectedIndex = value;
      }
    }

    public string Text {
      get {
        object text = null;
        ComboBoxEdit cbe = ComboBox.Manager.ActiveEditor as ComboBoxEdit;
        // While this item is being edited, the value is read from the active editor, so text typed
        // but not yet committed is returned.
        if (cbe != null && ((BarItem)cbe.Manager.ActiveEditItemLink.Item).Name == BarItem.Name)
          text = cbe.EditValue;
        else
          text = ComboBox.EditValue;
        string str = (string)text;
        return str;
      }
      set {
        if (ComboBox.EditValue != (object)value)
          ComboBox.EditValue = value;
      }
    }

    public int Width {
      get {
        if (barItem != null)
          return ComboBox.Width;
        return width;
      }
      // The value is kept in the field so CreateBarItem can apply it once the bar item exists.
      set {
        width = value;
        if (barItem != null)
          ComboBox.Width = value;
      }
    }

    public int AddItem(string item) {
      // A non-empty Mru list gets new entries at the top, so they return 0; an empty Mru list and
      // every other type append.
      if ((type == CommandBarControlType.Mru) && (nativeComboBox.Items.Count > 0)) {
        nativeComboBox.Items.Insert(0, item);
        return 0;
      }
      return nativeComboBox.Items.Add(item);
    }

    public void ClearItems() {
      nativeComboBox.Items.Clear();
    }

    public void RemoveItem(int index) {
      nativeComboBox.Items.RemoveAt(index);
    }

    #endregion

    #region ICommandBarComboList Members

    private EventHandler cn;

    public event EventHandler Change {
      add { cn += value; }
      remove { cn -= value; }
    }

    /// <summary>
    /// Copies the control's state into the command, invokes it through the parent bar, and then
    /// raises Change.
    /// </summary>
    private void OnChange() {
      if (!invokingCommand) {
        invokingCommand = true;
        try {
          if (Command != null) {
            IListCommand listCommand = Command as IListCommand;
            if (listCommand != null) {
              listCommand.SelectedIndex = SelectedIndex;
              listCommand.HighlightItem = HighlightItem as string;
              // When the list has items and the text equals the command's text, the method returns
              // early: nothing is invoked and Change is not raised.
              bool noUpdateState = ItemCount == 0 || listCommand.Text != Text;
              listCommand.Text = Text;
              if (!noUpdateState)
                return;
            }
            // Commands that are not list commands are always invoked.
            parentBar.InvokeCommand(this);
          }
        }
        finally {
          invokingCommand = false;
        }
        if (cn != null)
          cn(this, EventArgs.Empty);
      }
    }

    private void Validating(object sender, CancelEventArgs e) {
      OnChange();
    }

    private void SelectedValueChanged(object sender, EventArgs e) {
      // Only reacts while an editor is active, so values set from code do not invoke the command.
      if (ComboBox.Manager.ActiveEditor != null)
        OnChange();
    }

    #endregion

    private void StartCustomization(object sender, EventArgs e) {
      // The real width and caption state are saved and then overridden, so the item stays visible,
      // captioned, enabled and 90 pixels wide while the bar is customized.
      oldWidth = ComboBox.Width;
      oldCaptionVisible = CaptionVisible;
      CaptionVisible = true;
      ComboBox.Enabled = true;
      ComboBox.Width = 90;
    }

    private void EndCustomization(object sender, EventArgs e) {
      // This sets the bar item directly, so the stored width field keeps the value it had before
      // customization.
      ComboBox.Width = oldWidth;
      CaptionVisible = oldCaptionVisible;
      ComboBox.Enabled = Command.Enabled;
    }

    private void SelectedIndexChanged(object sender, EventArgs e) {
      if (ComboBox.Manager.ActiveEditor != null) {
        // The index is taken from the active editor, which holds the user's pick.
        SelectedIndex = ((ComboBoxEdit)ComboBox.Manager.ActiveEditor).SelectedIndex;
        if (type == CommandBarControlType.ComboList && SelectedIndex > -1)
          OnChange();
      }
    }

    /// <summary>
    /// Before the list opens, this selects the editor text, asks the parent bar to update the
    /// command with FillItems on, and reloads the list from the command's freshly filled items.
    /// </summary>
    private void nativeComboBox_QueryPopUp(object sender, CancelEventArgs e) {
      if (invokingCommand)
        return;
      ComboBoxEdit ce = ComboBox.Manager.ActiveEditor as ComboBoxEdit;
      if (ce != null)
        ce.SelectAll();
      IListCommand listCommand = this.Command as IListCommand;
      if (listCommand != null) {
        listCommand.Items.Clear();
        listCommand.FillItems = true;
        invokingCommand = true;
        try {
          parentBar.UpdateCommand(this);
          InternalUpdateState(true);
        }
        finally {
          // FillItems is reset even if the update throws, so later ordinary updates do not ask for
          // items.
          listCommand.FillItems = false;
          invokingCommand = false;
        }
      }
    }

    private void comboBox_DrawItem(object sender, ListBoxDrawItemEventArgs e) {
      // Entries that match the highlight item, by reference or by Equals, are left unhandled so
      // the default painter draws them with the bold drop-down font; all other entries are drawn
      // here in the regular font with system colours.
      if (highlightItem == null || (e.Item != highlightItem && !e.Item.Equals(highlightItem))) {
        Brush brush, ftext;
        if ((e.State & DrawItemState.Selected) != 0) {
          brush = SystemBrushes.Highlight;
          ftext = SystemBrushes.HighlightText;
        }
        else {
          brush = SystemBrushes.Window;
          ftext = SystemBrushes.WindowText;
        }
        e.Graphics.FillRectangle(brush, e.Bounds);
        e.Graphics.DrawString(e.Item.ToString(), normalFont, ftext, e.Bounds.Left, e.Bounds.Top + 2);
        e.Handled = true;
      }
    }
  }

}
