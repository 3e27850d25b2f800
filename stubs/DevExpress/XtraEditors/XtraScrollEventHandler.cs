// Stand-in for the DevExpress.XtraEditors XtraScrollEventHandler: the handler of a DevExpress control's Scroll event.
namespace DevExpress.XtraEditors
{
  public delegate void XtraScrollEventHandler(object sender, XtraScrollEventArgs e);
}
