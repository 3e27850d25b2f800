/*
 * Provides a combo box editor whose dropdown mixes group header items (ComboBoxGroupItem) with
 * ordinary items and keeps headers from being chosen. The popup form draws headers in bold in the
 * skin's hyperlink text color and indents ordinary items under them. It also swallows mouse
 * releases on headers and moves keyboard and scroll selection past them. The static class info
 * ties the editor to RepositoryItemComboBoxGroupEdit, which builds the header-plus-items list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Registrator;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Controls
{
  public class ComboBoxGroupEdit : RefreshableComboBoxWithActiveItem
  {
    /// <summary>
    /// Shared with RepositoryItemComboBoxGroupEdit.EditorClassInfo, so the editor and its
    /// repository item report the same registration.
    /// </summary>
    public static EditorClassInfo GroupComboBoxClassInfo = new EditorClassInfo("ComboBoxGroupEdit", typeof(ComboBoxGroupEdit),
      typeof(RepositoryItemComboBoxGroupEdit), typeof(ImageComboBoxEditViewInfoEx), new ImageComboBoxEditPainter(), false,
        EditImageIndexes.ComboBoxEdit, typeof(DevExpress.Accessibility.ComboBoxEditAccessible));

    public ComboBoxGroupEdit()
      : base(string.Empty)
    {
    }

    public ComboBoxGroupEdit(string waitMessage)
      : base(waitMessage)
    {
    }

    protected override EditorClassInfo EditorClassInfo
    {
      get { return GroupComboBoxClassInfo; }
    }

    [DefaultValue(null)]
    public Func<bool, Dictionary<string, ICollection>> GroupedObjectsGetter
    {
      // The cast relies on Properties being a RepositoryItemComboBoxGroupEdit, which is the
      // repository type named in GroupComboBoxClassInfo.
      get { return ((RepositoryItemComboBoxGroupEdit)Properties).GroupedObjectsGetter; }
      set { ((RepositoryItemComboBoxGroupEdit)Properties).GroupedObjectsGetter = value; }
    }

    protected override PopupBaseForm CreatePopupForm()
    {
      return new PopupGroupListBoxForm(this);
    }

    protected override int GetNewScrollIndex(int delta)
    {
      int result = base.GetNewScrollIndex(delta);
      // When the base index lands on a header, index 0 moves to 1 and any other index takes one
      // more step in the delta direction. For example, with delta -1, landing on a header at 4
      // gives 3.
      if (Properties.Items.Count > result && result >= 0 && Properties.Items[result] is ComboBoxGroupItem)
      {
        if (result == 0)
          result = 1;
        else
          result += delta;
      }
      return result;
    }

    class PopupGroupListBoxForm : PopupListBoxForm
    {
      public PopupGroupListBoxForm(ComboBoxEdit ownerEdit) : base(ownerEdit)
      {
        ListBox.DrawItem += ListBox_DrawItem;
        ListBox.MouseUp += ListBox_MouseUp;
      }

      private void ListBox_MouseUp(object sender, MouseEventArgs e)
      {
        var idx = ListBox.IndexFromPoint(e.Location);
        // Marking the mouse args handled keeps a click on a header from acting on that row.
        if (ListBox.GetItem(idx) is ComboBoxGroupItem)
          DXMouseEventArgs.GetMouseArgs(e).Handled = true;
      }

      void ListBox_DrawItem(object sender, ListBoxDrawItemEventArgs e)
      {
        if (e.Item is ComboBoxGroupItem)
        {
          DrawGroupItem(e);
        }
        else
        {
          DrawItem(e);
        }
        // Both branches paint the whole row, so the default drawing is suppressed.
        e.Handled = true;
      }

      private void DrawGroupItem(ListBoxDrawItemEventArgs e)
      {
        Rectangle bounds = e.Bounds;
        var color = EditorsSkins.GetSkin(UserLookAndFeel.Default).Colors[EditorsSkins.SkinHyperlinkTextColor];
        using (var font = new Font(e.Appearance.Font, FontStyle.Bold))
        using (var brush = new SolidBrush(color))
          e.Cache.DrawString(((ComboBoxGroupItem)e.Item).ItemCaption, font, brush, bounds, e.Appearance.GetStringFormat());
        e.Handled = true;
      }

      private void DrawItem(ListBoxDrawItemEventArgs e)
      {
        var r = e.Bounds;
        // Shifting the rectangle right by the font height indents ordinary items beneath their
        // header, so a 13-pixel font moves the text 13 pixels.
        r.Offset(e.Appearance.Font.Height, 0);
        if ((e.State & DrawItemState.Selected) != 0)
          e.Cache.FillRectangle(e.Appearance.BackColor, r);
        using (var brush = new SolidBrush(e.Appearance.ForeColor))
          e.Cache.DrawString(e.Item.ToString(), e.Appearance.Font, brush, r, e.Appearance.GetStringFormat());
        e.Handled = true;
      }

      public override void ProcessKeyDown(KeyEventArgs e)
      {
        // Up and Down move one row, Home and PageUp aim at index 0, and any other key leaves steps
        // at 0 so the target is the current row.
        int steps = 0;
        if (e.KeyCode == Keys.Up)
        {
          steps--;
        }
        else if (e.KeyCode == Keys.Down)
        {
          steps++;
        }
        else if (e.KeyCode == Keys.Home || e.KeyCode == Keys.Prior)
        {
          steps -= SelectedItemIndex;
        }
        int newIndex = SelectedItemIndex + steps;
        if (newIndex >= 0 && newIndex < Properties.Items.Count)
        {
          var item = Properties.Items[newIndex];
          if (item != null && item is ComboBoxGroupItem)
          {
            // A header at 0 sends the selection to 1. Any other header is jumped by taking the
            // step twice, so Up from 3 with a header at 2 selects 1.
            SelectedItemIndex = (newIndex == 0 ? 1 : SelectedItemIndex + steps * 2);
            e.Handled = true;
          }
        }
        base.ProcessKeyDown(e);
      }
    }
  }

  /// <summary>
  /// A group header: the caption serves as both value and description, and ItemCaption returns it
  /// for drawing.
  /// </summary>
  public class ComboBoxGroupItem : ImageComboBoxItem
  {
    private readonly string caption;

    public ComboBoxGroupItem(string itemCaption) : base(itemCaption, itemCaption)
    {
      caption = itemCaption;
    }

    public string ItemCaption
    {
      get { return caption; }
    }

    /// <summary>
    /// Returning an empty string means code that shows items through ToString, such as DrawItem,
    /// renders nothing for a header.
    /// </summary>
    public override string ToString()
    {
      return string.Empty;
    }
  }
}
