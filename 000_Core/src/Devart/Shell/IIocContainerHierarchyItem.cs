using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// A container in the tree of containers: its parent and its children.
  /// </summary>
  public interface IIocContainerHierarchyItem
  {
    IIocContainer Parent { get; }

    ICollection<IIocContainer> GetChilden();
  }
}
