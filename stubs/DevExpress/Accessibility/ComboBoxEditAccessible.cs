// Stand-in for DevExpress.Accessibility.ComboBoxEditAccessible: the accessible object of a combo box editor,
// which an editor kind's registration (EditorClassInfo) names.
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.Accessibility
{
  public class ComboBoxEditAccessible : Control.ControlAccessibleObject
  {
    public ComboBoxEditAccessible(BaseEdit edit) : base(edit)
    {
    }

    public override AccessibleRole Role
    {
      get { return AccessibleRole.ComboBox; }
    }
  }
}
