/*
 * Adapts the DevExpress horizontal and vertical scroll bars to the diagram's IScrollBar. Each
 * class returns itself as Control and forwards Scroll, Minimum, Maximum, Value, LargeChange and
 * Enabled to the inherited members. The four numeric members are implemented only as setters. The
 * two classes differ only in their base type.
 */
using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.UI
{
  internal class HDiagramScrollBar : DevExpress.XtraEditors.HScrollBar, IScrollBar
  {
    public Control Control
    {
      get
      {
        return this;
      }
    }

    /// <summary>
    /// The explicit accessors pass handlers straight to the control's own Scroll event, so adding
    /// and removing a handler acts on the control.
    /// </summary>
    event ScrollEventHandler IScrollBar.Scroll
    {
      add
      {
        Scroll += value;
      }
      remove
      {
        Scroll -= value;
      }
    }

    int IScrollBar.Minimum
    {
      set
      {
        Minimum = value;
      }
    }

    int IScrollBar.Maximum
    {
      set
      {
        Maximum = value;
      }
    }

    int IScrollBar.Value
    {
      set
      {
        Value = value;
      }
    }

    int IScrollBar.LargeChange
    {
      set
      {
        LargeChange = value;
      }
    }

    bool IScrollBar.Enabled
    {
      get
      {
        return Enabled;
      }
      set
      {
        Enabled = value;
      }
    }
  }

  /// <summary>
  /// Vertical counterpart of HDiagramScrollBar, with the same forwarding member by member.
  /// </summary>
  internal class VDiagramScrollBar : DevExpress.XtraEditors.VScrollBar, IScrollBar
  {
    public Control Control
    {
      get
      {
        return this;
      }
    }

    event ScrollEventHandler IScrollBar.Scroll
    {
      add
      {
        Scroll += value;
      }
      remove
      {
        Scroll -= value;
      }
    }

    int IScrollBar.Minimum
    {
      set
      {
        Minimum = value;
      }
    }

    int IScrollBar.Maximum
    {
      set
      {
        Maximum = value;
      }
    }

    int IScrollBar.Value
    {
      set
      {
        Value = value;
      }
    }

    int IScrollBar.LargeChange
    {
      set
      {
        LargeChange = value;
      }
    }

    bool IScrollBar.Enabled
    {
      get
      {
        return Enabled;
      }
      set
      {
        Enabled = value;
      }
    }
  }
}
