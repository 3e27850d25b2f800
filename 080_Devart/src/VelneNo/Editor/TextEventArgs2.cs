/*
 * Event arguments carrying a text, an optional Tag and a handled flag.
 */
using System;

namespace VelneNo.Editor
{
  internal class TextEventArgs2 : EventArgs
  {
    public string Text;
    public string Tag;
    public bool IsHandled;

    public TextEventArgs2(string text) => this.Text = text;
  }
}
