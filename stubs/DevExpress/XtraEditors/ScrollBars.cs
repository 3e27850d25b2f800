// Stand-in for DevExpress.XtraEditors' scroll bar contract: the kind of a scroll bar control
// (IScrollBar, ScrollBarType), which the compare view's difference map looks for to place its hint.
namespace DevExpress.XtraEditors
{
  public enum ScrollBarType
  {
    Horizontal,
    Vertical
  }

  public interface IScrollBar
  {
    ScrollBarType ScrollBarType { get; }
  }
}
