using System;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// Which property of a destination changed.
  /// </summary>
  public class DestinationPropertyEventArgs : Devart.Shell.PropertyChangedEventArgs<DestinationProperty>
  {
    public DestinationPropertyEventArgs(DestinationProperty property) : base(property)
    {
      Property = property;
    }

    public DestinationProperty Property { get; }
  }
}
