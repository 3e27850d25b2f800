using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The plain NodeList: an ArrayList of syntax nodes.
  /// </summary>
  internal class SimpleNodeList : ArrayList, NodeList
  {
    public SimpleNodeList()
    {
    }

    public SimpleNodeList(ICollection nodes)
      : base(nodes)
    {
    }

    public SyntaxNode2 GetNodeAt(int index)
    {
      return (SyntaxNode2)this[index];
    }
  }
}
