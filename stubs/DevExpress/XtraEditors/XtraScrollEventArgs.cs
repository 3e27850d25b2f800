// Stand-in for the DevExpress.XtraEditors XtraScrollEventArgs: what a scroll bar of the DevExpress controls reports when it scrolls.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
  public enum ScrollOrientation
  {
    HorizontalScroll,
    VerticalScroll
  }

  public class XtraScrollEventArgs : EventArgs
  {
    public XtraScrollEventArgs(ScrollEventType type, int oldValue, int newValue, ScrollOrientation scrollOrientation)
    {
      Type = type;
      OldValue = oldValue;
      NewValue = newValue;
      ScrollOrientation = scrollOrientation;
    }

    public ScrollEventType Type { get; }

    public int OldValue { get; }

    public int NewValue { get; set; }

    public ScrollOrientation ScrollOrientation { get; }
  }
}
