using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The accessible object of a completion popup window (member list, quick info, parameter info): the
  /// window is reported to accessibility clients as a window of its own, named after its text.
  /// </summary>
  public class ZalbeLiaWindowAccessibleObject : Control.ControlAccessibleObject
  {
    public ZalbeLiaWindowAccessibleObject(Control owner)
      : base(owner)
    {
    }

    public override AccessibleRole Role
    {
      get { return AccessibleRole.Window; }
    }

    public override string Name
    {
      get { return base.Name ?? Owner.Text; }
      set { base.Name = value; }
    }
  }
}
