using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The plain NodeCollection: an ArrayList of node properties.
  /// </summary>
  internal class NodeCollectionImpl : ArrayList, NodeCollection
  {
    public NodeAnnotation ba0(int index)
    {
      return (NodeAnnotation)this[index];
    }

    public NodeAnnotation GetItem(int index)
    {
      return (NodeAnnotation)this[index];
    }

    public NodeAnnotation GetAt(int index)
    {
      return (NodeAnnotation)this[index];
    }
  }
}
