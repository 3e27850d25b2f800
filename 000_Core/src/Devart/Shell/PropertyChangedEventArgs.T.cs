using System;

namespace Devart.Shell
{
  /// <summary>
  /// Which property of an object changed, named by a value of the object's own property list (such as DestinationProperty).
  /// </summary>
  public class PropertyChangedEventArgs<T> : EventArgs
  {
    public PropertyChangedEventArgs(T propertyId)
    {
      PropertyId = propertyId;
    }

    public T PropertyId { get; }
  }
}
