using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>A node of a document's outline (a statement, a query part...), as the outline window shows it.</summary>
  public interface IOutlineNode
  {
    string Text { get; }

    int ImageIndex { get; }

    bool Visible { get; }

    bool HasChildren { get; }

    /// <summary>The node above, or null for the root.</summary>
    IOutlineNode Parent { get; }

    IList<IOutlineNode> Nodes { get; }

    /// <summary>Where the node's part stands in the document, or null where it has no place.</summary>
    Devart.Shell.TextSpan TextSpan { get; }

    /// <summary>Whether the outline window shows the node (or, not shown, its children in its place).</summary>
    VisibilityState Visibility { get; }
  }
}
