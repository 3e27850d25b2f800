using DevExpress.Utils;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.Shell.UI.Controls
{
  /// <summary>
  /// View info of the shell's text edits: draws the text as HTML markup when the repository item
  /// allows it; the rule is shared with the memo edits (MemoEditViewInfoEx).
  /// </summary>
  internal class TextEditEx : TextEditViewInfo
  {
    public TextEditEx(RepositoryItem item)
      : base(item)
    {
    }

    public override bool AllowHtmlString
    {
      get { return IsHtmlAllowed(Item); }
    }

    /// <summary>
    /// True when the item's AllowHtmlDraw is True, or Default while editors draw HTML by default.
    /// </summary>
    public static bool IsHtmlAllowed(RepositoryItem item)
    {
      if (item == null)
        return false;
      if (item.AllowHtmlDraw == DefaultBoolean.Default)
        return XPaint.DefaultAllowHtmlDraw;
      return item.AllowHtmlDraw == DefaultBoolean.True;
    }
  }
}
