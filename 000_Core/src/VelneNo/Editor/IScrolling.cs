using System;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>The edit control's scrolling under its property API (077: edit.Scrolling).</summary>
  internal interface IScrolling
  {
    int WindowOriginX { get; set; }

    int WindowOriginY { get; set; }

    ScrollBar VScrollBar { get; }

    ScrollBar HScrollBar { get; }

    ScrollingOptions Options { get; set; }

    RichTextBoxScrollBars ScrollBars { get; set; }

    bool VertScrollbarVisible { get; }

    bool HorzScrollbarVisible { get; }

    /// <summary>The width (in pixels) the horizontal bar's range starts from (0: the text's own width).</summary>
    int DefaultHorzScrollSize { get; set; }

    event EventHandler HorizontalScroll;

    event EventHandler VerticalScroll;

    void UpdateScroll();

    /// <summary>Applies the pending scroll changes; with <paramref name="update"/> the owner is repainted at once.</summary>
    void UpdateScroll(bool update);

    /// <summary>Scrolls by a mouse wheel <paramref name="delta"/> (120 a notch): vertically, or horizontally with <paramref name="vertical"/> false.</summary>
    void MouseScroll(int delta, bool vertical);

    int BeginUpdate();

    int EndUpdate();

    /// <summary>True when the view scrolls by pixels (smooth scrolling) rather than by whole lines.</summary>
    bool ScrollByPixels { get; }

    void DisableUpdate();

    void EnableUpdate();
  }
}
