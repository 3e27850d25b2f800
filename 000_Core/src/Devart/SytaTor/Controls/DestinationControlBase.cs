using System;
using System.Windows.Forms;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// The base of a destination's control: whether the user has chosen all the destination needs.
  /// </summary>
  public class DestinationControlBase : UserControl
  {
    public virtual bool IsComplete()
    {
      return true;
    }
  }
}
