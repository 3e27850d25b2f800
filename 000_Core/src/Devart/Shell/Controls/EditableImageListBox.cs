using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// An image list box whose selected item's text is edited in place: F2 opens a text box over the item (unless a
  /// BeginEditItem handler cancels), Enter ends the edit with the text typed, Escape or leaving the box cancels it.
  /// </summary>
  public class EditableImageListBox : ImageListBoxControl
  {
    private TextBox editor;

    public event CancelEventHandler BeginEditItem;

    public event EventHandler<EndEditItemEventArgs> EndEditItem;

    public bool IsEditing
    {
      get { return editor != null; }
    }

    /// <summary>Opens the in-place editor on the selected item; false when none is selected or a handler cancels.</summary>
    public bool BeginEdit()
    {
      if (IsEditing || SelectedIndex < 0)
        return false;
      CancelEventArgs args = new CancelEventArgs();
      if (BeginEditItem != null)
        BeginEditItem(this, args);
      if (args.Cancel)
        return false;
      Rectangle bounds = GetItemRectangle(SelectedIndex);
      editor = new TextBox();
      editor.Text = GetItemText(SelectedIndex);
      editor.Bounds = new Rectangle(bounds.Left + 18, bounds.Top, Math.Max(20, bounds.Width - 18), bounds.Height);
      editor.KeyDown += Editor_KeyDown;
      editor.LostFocus += delegate { EndEdit(true); };
      Controls.Add(editor);
      editor.Focus();
      editor.SelectAll();
      return true;
    }

    /// <summary>Closes the in-place editor, telling EndEditItem the text typed or that the edit was cancelled.</summary>
    public void EndEdit(bool cancel)
    {
      if (!IsEditing)
        return;
      TextBox closing = editor;
      editor = null;
      string text = closing.Text;
      Controls.Remove(closing);
      closing.Dispose();
      if (EndEditItem != null)
        EndEditItem(this, new EndEditItemEventArgs(cancel ? null : text, cancel));
      Focus();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (e.KeyCode == Keys.F2 && BeginEdit())
      {
        e.Handled = true;
        return;
      }
      base.OnKeyDown(e);
    }

    private void Editor_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape)
        return;
      e.Handled = true;
      e.SuppressKeyPress = true;
      EndEdit(e.KeyCode == Keys.Escape);
    }
  }
}
