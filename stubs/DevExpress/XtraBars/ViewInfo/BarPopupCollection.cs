// Stand-in for the DevExpress XtraBars.ViewInfo BarPopupCollection and IPopup: the popups (menus, popup containers)
// a bar manager has open, innermost last.
using System.Collections.ObjectModel;
using System.Drawing;

namespace DevExpress.XtraBars.ViewInfo
{
  public interface IPopup
  {
    /// <summary>The popup's window bounds, in screen coordinates.</summary>
    Rectangle Bounds { get; }
  }

  public class BarPopupCollection : Collection<IPopup>
  {
  }
}
