using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A plain outline node made by the outline window itself (the message shown when a document has no outline): its
  /// text and children, with no place in a document.
  /// </summary>
  public class OutlineNode : IOutlineMessage
  {
    private readonly List<IOutlineNode> nodes = new List<IOutlineNode>();

    public OutlineNode(string text)
    {
      Text = text;
      ImageIndex = -1;
    }

    public string Text { get; private set; }

    public int ImageIndex { get; set; }

    /// <summary>Whether the node stands for a message (shown word-wrapped across the window).</summary>
    public bool IsMessage { get; set; }

    public bool Visible
    {
      get { return Visibility == VisibilityState.Visible; }
    }

    public VisibilityState Visibility { get; set; }

    public bool HasChildren
    {
      get { return nodes.Count > 0; }
    }

    public IOutlineNode Parent { get; set; }

    public IList<IOutlineNode> Nodes
    {
      get { return nodes; }
    }

    /// <summary>The node has no place in a document.</summary>
    public TextSpan TextSpan
    {
      get { return null; }
    }
  }
}
