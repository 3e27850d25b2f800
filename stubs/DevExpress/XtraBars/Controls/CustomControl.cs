// Stand-in for the DevExpress XtraBars.Controls bar controls: the base of the controls bars and sub-menus are shown in,
// and the control of an open popup menu that takes the keys handed to it (PopupMenuBarControl).
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Controls
{
  [ToolboxItem(false)]
  public class CustomControl : Control
  {
    /// <summary>Lays the control out again and repaints it.</summary>
    public virtual void LayoutChanged()
    {
      PerformLayout();
      Invalidate();
    }

    /// <summary>Handles a key handed to the bar control from outside (a keyboard hook) as if it had gone down in it.</summary>
    public virtual void ProcessKeyDown(KeyEventArgs e)
    {
      OnKeyDown(e);
    }

    /// <summary>Handles a key release handed to the bar control from outside.</summary>
    public virtual void ProcessKeyUp(KeyEventArgs e)
    {
      OnKeyUp(e);
    }
  }

  /// <summary>
  /// The bar control of an open popup menu (the drop-down it is shown in): arrow keys move the
  /// selection through the enabled items, Right and Left open and close a sub-menu, Enter clicks
  /// the selected item, and a letter clicks the item whose mnemonic it is.
  /// </summary>
  [ToolboxItem(false)]
  public class PopupMenuBarControl : CustomControl
  {
    public PopupMenuBarControl(ToolStripDropDown dropDown)
    {
      DropDown = dropDown;
    }

    public ToolStripDropDown DropDown { get; private set; }

    public override void ProcessKeyDown(KeyEventArgs e)
    {
      base.ProcessKeyDown(e);
      if (e.Handled || DropDown == null || !DropDown.Visible)
        return;
      ToolStripDropDown menu = ActiveDropDown(DropDown);
      ToolStripItem selected = Selected(menu);
      switch (e.KeyCode)
      {
        case Keys.Down:
        case Keys.Up:
          Select(menu, selected, e.KeyCode == Keys.Down);
          break;
        case Keys.Right:
          ToolStripMenuItem parent = selected as ToolStripMenuItem;
          if (parent != null && parent.HasDropDownItems)
          {
            parent.ShowDropDown();
            Select(parent.DropDown, null, true);
          }
          break;
        case Keys.Left:
          if (menu != DropDown)
            menu.Close(ToolStripDropDownCloseReason.Keyboard);
          break;
        case Keys.Return:
          if (selected != null)
            Activate(selected);
          break;
        default:
          foreach (ToolStripItem item in menu.Items)
          {
            if (item.Available && item.Enabled && Control.IsMnemonic((char)e.KeyValue, item.Text))
            {
              Activate(item);
              break;
            }
          }
          break;
      }
      e.Handled = true;
    }

    private static ToolStripDropDown ActiveDropDown(ToolStripDropDown menu)
    {
      foreach (ToolStripItem item in menu.Items)
      {
        ToolStripDropDownItem parent = item as ToolStripDropDownItem;
        if (parent != null && parent.DropDown.Visible)
          return ActiveDropDown(parent.DropDown);
      }
      return menu;
    }

    private static ToolStripItem Selected(ToolStripDropDown menu)
    {
      foreach (ToolStripItem item in menu.Items)
      {
        if (item.Selected)
          return item;
      }
      return null;
    }

    private static void Select(ToolStripDropDown menu, ToolStripItem from, bool forward)
    {
      int count = menu.Items.Count;
      int index = from == null ? (forward ? -1 : count) : menu.Items.IndexOf(from);
      for (int i = 0; i < count; i++)
      {
        index = ((forward ? index + 1 : index - 1) + count) % count;
        ToolStripItem item = menu.Items[index];
        if (item.Available && item.Enabled && item.CanSelect && !(item is ToolStripSeparator))
        {
          item.Select();
          return;
        }
      }
    }

    private static void Activate(ToolStripItem item)
    {
      ToolStripMenuItem parent = item as ToolStripMenuItem;
      if (parent != null && parent.HasDropDownItems)
      {
        parent.ShowDropDown();
        Select(parent.DropDown, null, true);
      }
      else
        item.PerformClick();
    }
  }

  /// <summary>The control a bar (tool bar, menu bar, status bar) is shown in.</summary>
  [ToolboxItem(false)]
  public class CustomBarControl : CustomControl
  {
  }
}
