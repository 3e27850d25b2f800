using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The accessible object of the parameter info window: a tool tip that reads the window's text.
  /// </summary>
  public class ParameterInfoWindowAccessibleObject : ZalbeLiaWindowAccessibleObject
  {
    public ParameterInfoWindowAccessibleObject(Control owner)
      : base(owner)
    {
    }

    public override AccessibleRole Role
    {
      get { return AccessibleRole.ToolTip; }
    }
  }
}
