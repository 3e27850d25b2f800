using System.Collections;

namespace VelneNo.Editor
{
  /// <summary>
  /// The panes (EditorSnippet items) beside one of the editor's scroll bars
  /// (RichTextScrollManager's horizontal and vertical pane lists, NotifyingItemList).
  /// </summary>
  internal interface IPaneCollection : IList, ICollection, IEnumerable
  {
    /// <summary>Replaces the items with copies of <paramref name="items"/>.</summary>
    void ReplaceAll(IPaneCollection items);
  }
}
