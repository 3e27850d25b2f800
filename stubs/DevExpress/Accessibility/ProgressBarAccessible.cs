// Stand-in for DevExpress.Accessibility.ProgressBarAccessible: the accessible object of a progress bar editor,
// which an editor kind's registration (EditorClassInfo) names.
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.Accessibility
{
  public class ProgressBarAccessible : Control.ControlAccessibleObject
  {
    public ProgressBarAccessible(BaseEdit edit) : base(edit)
    {
    }

    public override AccessibleRole Role
    {
      get { return AccessibleRole.ProgressBar; }
    }
  }
}
