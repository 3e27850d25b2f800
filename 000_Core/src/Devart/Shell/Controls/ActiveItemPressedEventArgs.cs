using System;

namespace Devart.Shell.Controls
{
  /// <summary>The active item of a combo box was chosen; OldValue is the value the box keeps.</summary>
  public class ActiveItemPressedEventArgs : EventArgs
  {
    public ActiveItemPressedEventArgs(object oldValue)
    {
      OldValue = oldValue;
    }

    public object OldValue { get; }
  }
}
