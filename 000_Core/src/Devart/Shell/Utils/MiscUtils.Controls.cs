using System.Windows.Forms;

namespace Devart.Shell.Utils
{
  public static partial class MiscUtils
  {
    /// <summary>
    /// Puts a control in the place of another (a designer's placeholder): the same parent, place
    /// among its siblings, bounds, dock, anchor, tab order and name; the old one is taken out
    /// (and disposed where asked) and the reference then names the new one.
    /// </summary>
    public static void SubstituteControl(object replacement, ref Control oldControl, bool disposeOld)
    {
      Control newControl = (Control)replacement;
      Control parent = oldControl.Parent;
      newControl.Bounds = oldControl.Bounds;
      newControl.Dock = oldControl.Dock;
      newControl.Anchor = oldControl.Anchor;
      newControl.TabIndex = oldControl.TabIndex;
      newControl.Name = oldControl.Name;
      if (parent != null)
      {
        int index = parent.Controls.GetChildIndex(oldControl);
        parent.Controls.Remove(oldControl);
        parent.Controls.Add(newControl);
        parent.Controls.SetChildIndex(newControl, index);
      }
      if (disposeOld)
        oldControl.Dispose();
      oldControl = newControl;
    }
  }
}
