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

    void UpdateScroll();

    int BeginUpdate();

    int EndUpdate();
  }
}
