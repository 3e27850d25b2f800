// Stand-in for the DevExpress XtraBars quick customization link (the overflow button at the end of a bar). Bars here show
// their overflow through the tool strip's own overflow button, so no bar holds such a link.
namespace DevExpress.XtraBars.InternalItems
{
  public class BarQBarCustomizationItemLink : BarItemLink
  {
    public BarQBarCustomizationItemLink(BarItemLinkCollection links, BarItem item) : base(links, item)
    {
    }
  }
}
