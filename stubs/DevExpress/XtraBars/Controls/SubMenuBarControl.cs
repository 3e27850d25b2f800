// Stand-in for the DevExpress XtraBars.Controls SubMenuBarControl: the control a sub menu is shown in,
// opened from the link of its BarSubItem (OwnerLink).
using System.ComponentModel;

namespace DevExpress.XtraBars.Controls
{
  [ToolboxItem(false)]
  public class SubMenuBarControl : CustomControl
  {
    public SubMenuBarControl(BarItemLink ownerLink)
    {
      OwnerLink = ownerLink;
    }

    /// <summary>The link of the sub item whose menu this control shows.</summary>
    public BarItemLink OwnerLink { get; private set; }
  }
}
