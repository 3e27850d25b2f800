// Stand-in for the DevExpress XtraBars QueryShowPopupMenuEventHandler: handles BarManager.QueryShowPopupMenu.
namespace DevExpress.XtraBars
{
  public delegate void QueryShowPopupMenuEventHandler(object sender, QueryShowPopupMenuEventArgs e);
}
