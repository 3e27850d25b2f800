using DevExpress.XtraTreeList;

namespace Devart.Windows.Forms.XtraTreeList
{
  /// <summary>The studio's tree list.</summary>
  public class DTreeList : TreeList
  {
  }
}
