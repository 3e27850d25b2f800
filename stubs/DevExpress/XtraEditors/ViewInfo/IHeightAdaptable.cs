// Stand-in for DevExpress.XtraEditors.ViewInfo.IHeightAdaptable: an editor's view info that tells the height its content needs at a width.
namespace DevExpress.XtraEditors.ViewInfo
{
  public interface IHeightAdaptable
  {
    int CalcHeight(DevExpress.Utils.Drawing.GraphicsCache cache, int width);
  }
}
