using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A label whose text the user can select and copy: a read-only, borderless text box of as many
  /// lines as its text holds, that takes its parent's background and is skipped by the Tab key.
  /// </summary>
  public class TextLabel : TextBox
  {
    public TextLabel()
    {
      ReadOnly = true;
      Multiline = true;
      BorderStyle = BorderStyle.None;
      TabStop = false;
      Cursor = Cursors.Default;
      BackColor = SystemColors.Control;
    }

    protected override void OnParentChanged(EventArgs e)
    {
      base.OnParentChanged(e);
      FollowParentBackColor();
    }

    protected override void OnParentBackColorChanged(EventArgs e)
    {
      base.OnParentBackColorChanged(e);
      FollowParentBackColor();
    }

    private void FollowParentBackColor()
    {
      // A text box cannot be transparent, so it copies the opaque colour of its parent.
      if (Parent != null && Parent.BackColor.A == 255)
        BackColor = Parent.BackColor;
    }
  }
}
