using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A list of syntax nodes handed between the parsers (SyntaxNode2.GetChildNodes, pending nodes,
  /// resolver results); GetNodeAt reads one node.
  /// </summary>
  public interface NodeList : IList
  {
    SyntaxNode2 GetNodeAt(int index);
  }
}
