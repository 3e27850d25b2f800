/*
 * Lets a DevExpress single-line text editor render HTML-formatted text and find the link under a
 * point. RepositoryItemHtmlTextEdit creates HtmlTextEditViewInfo, which turns off the mask box and
 * takes the HTML setting from the item, falling back to the global default.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Controls;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;
using DevExpress.Utils.Text;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Mask;

namespace Devart.Shell
{
  internal class HtmlTextEditViewInfo : TextEditViewInfo
  {
    public HtmlTextEditViewInfo(RepositoryItem item)
      : base(item)
    {
    }

    public override bool AllowHtmlString
    {
      get { return GetAllowHtmlDraw(Item); }
    }

    public override bool AllowMaskBox
    {
      get { return false; }
    }

    /// <summary>
    /// Lays out DisplayText inside MaskBoxRect with a temporary graphics object and hit-tests the
    /// result. It returns null when HTML drawing is off or no link lies under the point.
    /// </summary>
    public string GetLink(Point position)
    {
      string result = null;

      if (AllowHtmlString)
      {
        Rectangle r = this.MaskBoxRect;
        StringInfo stringInfo = null;

        // The graphics obtained here must be released in the finally block even if the layout
        // calculation throws.
        GInfo.AddGraphics(null); 
        try
        {
          stringInfo = StringPainter.Default.Calculate(GInfo.Graphics, Appearance, Appearance.GetTextOptions(), DisplayText, r, null, GetHtmlContext());
        }
        finally { GInfo.ReleaseGraphics(); }

        if (stringInfo != null)
        {
          DevExpress.Utils.Text.Internal.StringBlock block = stringInfo.GetLinkByPoint(position);
          result = block != null ? block.Link : null;
        }
      }

      return result;
    }

    /// <summary>
    /// DefaultBoolean.True or False decides directly; any other value, such as Default, falls back
    /// to XPaint.DefaultAllowHtmlDraw. HtmlMemoEditViewInfo uses the same rule.
    /// </summary>
    public static bool GetAllowHtmlDraw(RepositoryItem item)
    {
      if (item.AllowHtmlDraw == DefaultBoolean.True)
        return true;
      else if (item.AllowHtmlDraw == DefaultBoolean.False)
        return false;
      else
        return XPaint.DefaultAllowHtmlDraw;
    }
  }

  internal class RepositoryItemHtmlTextEdit : RepositoryItemTextEdit
  {
    public override BaseEditViewInfo CreateViewInfo()
    {
      return new HtmlTextEditViewInfo(this);
    }
  }
}
