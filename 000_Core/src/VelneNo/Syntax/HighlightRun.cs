using System.Collections;
using VelneNo.Common;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A node of the editor's syntax tree as the highlighters and the node tracker see it
  /// (SyntaxNode implements it): its parent, bounds, type index and child, token and mark lists.
  /// Besides the SyntaxNode2 names: baq()/ban() whether it has marks and the marks,
  /// FindChild()/a9z() the child the comparer matches with the value (0 = match), a91() the
  /// column adjusted for the line (SyntaxNode.AdjustColumn), Sort()/SortElements() and Clear().
  /// </summary>
  public interface HighlightRun : SyntaxNode2
  {
    new HighlightRun Parent { get; set; }

    CellRange Bounds { get; set; }

    int Index { get; set; }

    ElementList Children { get; }

    void SortElements(IComparer comparer);

    void Sort(IComparer comparer);

    void Clear();

    HighlightRun FindChild(object value, IComparer comparer);

    new HighlightRun a9z(object value, IComparer comparer);

    bool baq();

    MarkList ban();

    int a91(int line, int value);
  }
}
