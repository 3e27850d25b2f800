// Stand-in for the DevExpress XtraTreeList GetSelectImageEventHandler: handles TreeList.GetSelectImage.
namespace DevExpress.XtraTreeList
{
  public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);
}
