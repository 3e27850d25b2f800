// Stand-in for the DevExpress XtraBars.Utils IDockableObject: an object shown docked through a bar control.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Utils
{
  public interface IDockableObject
  {
    /// <summary>The control showing the object; set to null to have it placed anew at the next layout.</summary>
    Control BarControl { get; set; }
  }
}
