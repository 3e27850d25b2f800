// Stand-in for the DevExpress XtraBars.Forms SubMenuControlForm: the top-level window an open sub-menu is shown in.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Forms
{
  [ToolboxItem(false)]
  public class SubMenuControlForm : Form
  {
    public SubMenuControlForm(BarManager manager)
    {
      Manager = manager;
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
    }

    /// <summary>The bar manager whose menu the form shows.</summary>
    public BarManager Manager { get; private set; }
  }
}
