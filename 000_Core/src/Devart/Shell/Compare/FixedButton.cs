using System.Windows.Forms;
using Devart.Shell.Common;

namespace Devart.Shell.Compare
{
  /// <summary>A SimpleButton whose bounds the FixedControlHelper may correct after each change, as FixedControl does.</summary>
  public class FixedButton : DevExpress.XtraEditors.SimpleButton
  {
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      base.SetBoundsCore(x, y, width, height, specified);
      if (FixedControlHelper.NeedBoundsUpdating(this, ref x, ref y, ref width, ref height, specified))
      {
        UpdateBounds(x, y, width, height);
      }
    }
  }
}
