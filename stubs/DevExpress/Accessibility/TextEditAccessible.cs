// Stand-in for DevExpress.Accessibility.TextEditAccessible: the accessible object of a text editor,
// which an editor kind's registration (EditorClassInfo) names.
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.Accessibility
{
  public class TextEditAccessible : Control.ControlAccessibleObject
  {
    public TextEditAccessible(BaseEdit edit) : base(edit)
    {
    }

    public override AccessibleRole Role
    {
      get { return AccessibleRole.Text; }
    }
  }
}
