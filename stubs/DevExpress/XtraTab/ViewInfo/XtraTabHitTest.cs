// Stand-in for DevExpress.XtraTab.ViewInfo's XtraTabHitTest: which part of a tab control a point falls on. 071 DocumentHostControl
// imports the namespace, which this enum makes exist in the stub assembly (the tree's tab view infos, 077 CustomSkinTab*, are
// not built).
namespace DevExpress.XtraTab.ViewInfo
{
  public enum XtraTabHitTest
  {
    None,
    PageHeader,
    PageHeaderButtons,
    PageClient
  }
}
