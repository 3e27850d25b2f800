using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The owner of the pane item lists (RichTextScrollManager): its scroll state, read by
  /// RichTextScrollManager.CopyFrom when one editor's scrolling is copied to another.
  /// </summary>
  internal interface IItemOwner
  {
    RichTextBoxScrollBars GetScrollBars();

    int GetFallbackExtent();

    int GetHorizontalOffset();

    int GetVerticalOffset();

    cn GetFlags();
  }
}
