using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The owner of the pane item lists (RichTextScrollManager): its scroll state, read by
  /// RichTextScrollManager.CopyFrom when one editor's scrolling is copied to another, and its offsets
  /// as the selection's auto-scroll and the display lines move them.
  /// </summary>
  internal interface IItemOwner
  {
    RichTextBoxScrollBars GetScrollBars();

    int GetFallbackExtent();

    int GetHorizontalOffset();

    int GetVerticalOffset();

    cn GetFlags();

    IPaneCollection GetHorizontalPanes();

    IPaneCollection GetVerticalPanes();

    /// <summary>The scroll bars shown.</summary>
    RichTextBoxScrollBars a0a();

    /// <summary>The extent used while the text has none (a forced bar shows only while it is 0 or less).</summary>
    int a0c();

    /// <summary>The vertical scroll offset (first shown line).</summary>
    int a0e();

    void a0f(int value);

    /// <summary>The horizontal scroll offset (first shown column).</summary>
    int a0g();

    void a0h(int value);
  }
}
