using System.Collections;

namespace Devart.Shell
{
  /// <summary>Handles a change of the property browser's selection: the objects now and before.</summary>
  public delegate void BrowseObjectChangedEventHandler(ICollection newObjects, ICollection oldObjects);
}
