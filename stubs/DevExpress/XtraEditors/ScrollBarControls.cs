// Stand-in for DevExpress.XtraEditors' horizontal and vertical scroll bar controls: the Windows Forms scroll bars, which tell their kind through IScrollBar.
namespace DevExpress.XtraEditors
{
  public class HScrollBar : System.Windows.Forms.HScrollBar, IScrollBar
  {
    public ScrollBarType ScrollBarType => ScrollBarType.Horizontal;
  }

  public class VScrollBar : System.Windows.Forms.VScrollBar, IScrollBar
  {
    public ScrollBarType ScrollBarType => ScrollBarType.Vertical;
  }
}
