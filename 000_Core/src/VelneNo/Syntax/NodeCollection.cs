using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A list of node properties the parsers gather before the node they belong to exists (the
  /// modifiers of a declaration); ba0/GetItem/GetAt read one.
  /// </summary>
  public interface NodeCollection : IList
  {
    NodeAnnotation ba0(int index);

    NodeAnnotation GetItem(int index);

    NodeAnnotation GetAt(int index);
  }
}
