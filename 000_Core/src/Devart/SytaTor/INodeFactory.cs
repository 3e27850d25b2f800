using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Makes the explorer nodes of a provider's objects.</summary>
  public interface INodeFactory
  {
    /// <summary>The image of a node of the object type, in the explorer's images.</summary>
    int GetNodeImageIndex(string objectType);

    /// <summary>The explorer node of the object.</summary>
    INode CreateNode(IDbObject dbObject);
  }
}
