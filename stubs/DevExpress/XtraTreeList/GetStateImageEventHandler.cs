// Stand-in for the DevExpress XtraTreeList GetStateImageEventHandler: handles TreeList.GetStateImage.
namespace DevExpress.XtraTreeList
{
  public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);
}
