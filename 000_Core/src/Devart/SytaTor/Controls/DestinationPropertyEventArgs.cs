using System;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// Which property of a destination changed.
  /// </summary>
  public class DestinationPropertyEventArgs : EventArgs
  {
    public DestinationPropertyEventArgs(DestinationProperty property)
    {
      Property = property;
    }

    public DestinationProperty Property { get; }
  }
}
