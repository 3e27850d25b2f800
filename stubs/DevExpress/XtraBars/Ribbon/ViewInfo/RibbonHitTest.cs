// Stand-in for DevExpress.XtraBars.Ribbon.ViewInfo's RibbonHitTest: which part of a ribbon a point falls on. The studio shows no
// ribbon; its bar controls import the namespace, which this enum makes exist in the stub assembly.
namespace DevExpress.XtraBars.Ribbon.ViewInfo
{
  public enum RibbonHitTest
  {
    None,
    PageHeader,
    PageGroup,
    Item,
    Gallery,
    GalleryItem
  }
}
