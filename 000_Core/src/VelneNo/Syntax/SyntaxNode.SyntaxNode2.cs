using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
  /// <summary>
  /// SyntaxNode as the parsers see it (SyntaxNode2): each member reads or sets the node's own
  /// state (Index is the node type, Location the start point, Text the name, Bounds the range);
  /// Location, Text and Flags are SyntaxNode's own properties.
  /// </summary>
  internal partial class SyntaxNode : SyntaxNode2
  {
    int SyntaxNode2.GetNodeType()
    {
      return this.Index;
    }

    int SyntaxNode2.bad()
    {
      return this.Index;
    }

    void SyntaxNode2.SetNodeType(int value)
    {
      this.Index = value;
    }

    void SyntaxNode2.bae(int value)
    {
      this.Index = value;
    }

    Point SyntaxNode2.GetPosition()
    {
      return this.Location;
    }

    Point SyntaxNode2.a97()
    {
      return this.Location;
    }

    Point SyntaxNode2.StartPoint()
    {
      return this.Location;
    }

    void SyntaxNode2.SetStartPoint(Point value)
    {
      this.Location = value;
    }

    string SyntaxNode2.GetName()
    {
      return this.Text;
    }

    string SyntaxNode2.Name()
    {
      return this.Text;
    }

    string SyntaxNode2.bab()
    {
      return this.Text;
    }

    string SyntaxNode2.GetText()
    {
      return this.Text;
    }

    void SyntaxNode2.SetText(string value)
    {
      this.Text = value;
    }

    void SyntaxNode2.SetName(string value)
    {
      this.Text = value;
    }

    CellRange SyntaxNode2.Range()
    {
      return this.Bounds;
    }

    CellRange SyntaxNode2.GetRange()
    {
      return this.Bounds;
    }

    CellRange SyntaxNode2.a95()
    {
      return this.Bounds;
    }

    SyntaxNode2 SyntaxNode2.GetParent()
    {
      return this.Parent as SyntaxNode2;
    }

    SyntaxNode2 SyntaxNode2.a92()
    {
      return this.Parent as SyntaxNode2;
    }

    SyntaxNode2 SyntaxNode2.GetRoot()
    {
      return this.Root as SyntaxNode2;
    }

    bool SyntaxNode2.HasChildren()
    {
      return this.HasChildren;
    }

    bool SyntaxNode2.bao()
    {
      return this.HasChildren;
    }

    int SyntaxNode2.AddChild(SyntaxNode2 child)
    {
      return this.AddElement((HighlightRun)child);
    }

    int SyntaxNode2.a9m(SyntaxNode2 child)
    {
      return this.AddElement((HighlightRun)child);
    }

    NodeFlags SyntaxNode2.GetFlags()
    {
      return this.Flags;
    }

    NodeFlags SyntaxNode2.bar()
    {
      return this.Flags;
    }

    void SyntaxNode2.SetFlags(NodeFlags value)
    {
      this.Flags = value;
    }

    void SyntaxNode2.bas(NodeFlags value)
    {
      this.Flags = value;
    }

    int SyntaxNode2.NodeType
    {
      get { return this.Index; }
      set { this.Index = value; }
    }

    SyntaxNode2 SyntaxNode2.Parent
    {
      get { return this.Parent as SyntaxNode2; }
    }
  }
}
