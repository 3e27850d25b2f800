// Stand-in for System.Windows.Forms.Integration.ElementHost: a WinForms control that holds a WPF element. WPF does not run
// under Mono, so the element is kept and not shown.
using System.Windows.Forms;

namespace System.Windows.Forms.Integration
{
  public class ElementHost : Control
  {
    // Kept as object, so that the control's type loads where WPF's assemblies are absent.
    private object child;

    public System.Windows.UIElement Child
    {
      get { return (System.Windows.UIElement)child; }
      set { child = value; }
    }
  }
}
