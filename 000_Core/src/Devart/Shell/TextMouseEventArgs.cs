using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A mouse action in a text editor: the action, the button, whether a button is held, and the
  /// screen position. A handler sets Handled when it has dealt with the action itself.
  /// </summary>
  public class TextMouseEventArgs : EventArgs
  {
    private readonly TextMouseAction mouseAction;
    private readonly MouseButtons button;
    private readonly bool buttonPressed;
    private readonly int x;
    private readonly int y;

    public TextMouseEventArgs(TextMouseAction mouseAction, MouseButtons button, bool buttonPressed, int x, int y)
    {
      this.mouseAction = mouseAction;
      this.button = button;
      this.buttonPressed = buttonPressed;
      this.x = x;
      this.y = y;
    }

    public TextMouseAction MouseAction
    {
      get { return this.mouseAction; }
    }

    public MouseButtons Button
    {
      get { return this.button; }
    }

    /// <summary>True while the button is held (a move with the button down).</summary>
    public bool ButtonPressed
    {
      get { return this.buttonPressed; }
    }

    public bool DoubleClick
    {
      get { return this.mouseAction == TextMouseAction.DoubleClick; }
    }

    public int X
    {
      get { return this.x; }
    }

    public int Y
    {
      get { return this.y; }
    }

    public bool Handled { get; set; }
  }
}
