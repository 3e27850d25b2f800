// Stand-in for the legacy filter control's caption measure: the width of a node's whole caption in a font.
using System.Drawing;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.LegacyFiltering
{
  public static class LabelInfoHelper
  {
    public static int GetFullWidth(Node node, ControlGraphicsInfoArgs info, FilterControlLabelInfo labelInfo, Font font, StringFormat format)
    {
      return labelInfo == null ? 0 : labelInfo.ViewInfo.Calculate(info.Graphics, font, format);
    }
  }
}
