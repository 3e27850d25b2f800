using System;

namespace Devart.SytaTor
{
  /// <summary>A node of the outline changed (its subtree is to be shown again); delayed when the change may go on.</summary>
  public delegate void OutlineChangedEventHandler(IOutlineNode node, bool delayed);

  /// <summary>A node of the outline is about to change.</summary>
  public delegate void OutlineChangingEventHandler(IOutlineNode node);

  /// <summary>The outline of a document: a tree of its parts that the outline window shows and navigates.</summary>
  public interface IOutline
  {
    IOutlineNode Root { get; }

    /// <summary>The node of the part where the document's caret stands.</summary>
    IOutlineNode ActiveNode { get; }

    /// <summary>Moves the document to the node's part; false where the node has no place to go to.</summary>
    bool Navigate(IOutlineNode node);

    /// <summary>Moves the document to the node's part; with activate the document also takes the focus.</summary>
    bool Navigate(IOutlineNode node, bool activate);

    /// <summary>The name of the kind of outline (the window keeps its auto refresh switch by it).</summary>
    string Name { get; }

    /// <summary>Selects the node's part in the document without moving the focus to it.</summary>
    void Synchronize(IOutlineNode node);

    event OutlineChangedEventHandler OutlineChanged;

    event OutlineChangingEventHandler OutlineChanging;
  }
}
