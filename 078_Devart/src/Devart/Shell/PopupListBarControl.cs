/*
 * Shows a list command's items in a list box hosted inside a popup container, and invokes the
 * command through the parent bar when an item is clicked. UpdateState reloads the items, fits the
 * popup height to the list and selects the first entry. Position, Shortcut and ToolTip are fixed:
 * Position cannot be changed, and the Shortcut and ToolTip setters are ignored.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;

namespace Devart.Shell {
  internal class PopupListBarControl: ICommandBarListBox {
    protected IInternalCommandBar parentBar;
    protected CommandBarControlType type;

    private ListBoxInfoControl nativeListBox;
    private IListCommand command;
    private string caption;
    private bool showCaption;

    public PopupListBarControl(IInternalCommandBar parentBar, CommandBarControlType type, IListCommand command){
      this.command = command;
      this.parentBar = parentBar;
      this.type = type;

      nativeListBox = new ListBoxInfoControl();
      // The list box is put in undo mode only for the command named "UndoListPopup".
      nativeListBox.Undo = (command as ICommand).Name == "UndoListPopup";
      nativeListBox.Dock = System.Windows.Forms.DockStyle.Fill;
      nativeListBox.ItemClick += new EventHandler(nativeListBox_ItemClick);
    }

    public ListBoxInfoControl NativeListBox {
      get { return nativeListBox; }
    }

    public void UpdateState() {
      nativeListBox.Items.Clear();
      foreach (string item in command.Items)
        nativeListBox.Items.Add(item);
      ((parentBar as PopupListBar).NativeItem as PopupControlContainer).Height = nativeListBox.VisibleHeight;
      SelectedIndex = 0;
    }

    #region ICommandBarComboList Members

    public string Caption {
      get { return caption; }
      set { caption = value; }
    }

    public bool CaptionVisible {
      get { return showCaption; }
      set { showCaption = value; }
    }

    public ICommand Command {
      get { return command; }
    }

    public bool Enabled {
      get { return nativeListBox.Enabled; }
      set { nativeListBox.Enabled = value; }
    }

    public int Position {
      get { return -1; } 
      // The popup list has no position on a bar, so any attempt to set one throws.
      set { throw new InvalidOperationException("Position changing is not allowed."); }
    }

    public IShortcutTableEntry Shortcut {
      get { return null; }
      set { }
    }

    public string ToolTip {
      get { return ""; } 
      set { }
    }

    public CommandBarControlType Type {
      get { return type; }
    }

    public bool Visible {
      get { return nativeListBox.Visible; }
      set { nativeListBox.Visible = value; }
    }

    public ICommandBar ParentBar {
      get { return parentBar; }
    }

    #endregion

    #region ICommandBarComboList Members

    public string this[int index] {
      get { return (string)nativeListBox.Items[index]; }
      set { nativeListBox.Items[index] = value; }
    }

    public int ItemCount {
      get { return nativeListBox.Items.Count; }
    }

    public int SelectedIndex {
      get { return nativeListBox.SelectedIndex; }
      set { nativeListBox.SelectedIndex = value; }
    }

    public int Width {
      get { return nativeListBox.Width; }
      set { nativeListBox.Width = value; }
    }

    public int AddItem(string item) {
      return nativeListBox.Items.Add(item);
    }

    public void ClearItems() {
      nativeListBox.Items.Clear();
    }

    public void RemoveItem(int index) {
      nativeListBox.Items.RemoveAt(index);
    }

    #endregion

    private void nativeListBox_ItemClick(object sender, EventArgs e) {
      parentBar.InvokeCommand(this);
    }
  }
}
