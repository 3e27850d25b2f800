// Stand-in for DevExpress.XtraBars.Docking2010.Views.Widget's LayoutMode: how a widget view arranges its documents. The studio's
// document manager uses a tabbed view; 069 WindowManager imports the namespace, which this enum makes exist in the stub assembly.
namespace DevExpress.XtraBars.Docking2010.Views.Widget
{
  public enum LayoutMode
  {
    StackLayout,
    TableLayout,
    FlowLayout,
    FreeLayout
  }
}
