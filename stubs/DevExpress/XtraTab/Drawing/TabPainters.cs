// Stand-in for DevExpress.XtraTab.Drawing: the painters of a tab control's view (BaseTabPainter; skinned: SkinTabPainter,
// which draws the page pane with the skin's pane element) and what they draw with (TabDrawArgs). 077's
// CustomSkinTabPainter routes the pane through its own element painter.
using System;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTab.ViewInfo;

namespace DevExpress.XtraTab.Drawing
{
  public class TabDrawArgs : ObjectInfoArgs
  {
    public TabDrawArgs(GraphicsCache cache, BaseTabControlViewInfo viewInfo, Rectangle bounds) : base(cache)
    {
      ViewInfo = viewInfo;
      Bounds = bounds;
    }

    public BaseTabControlViewInfo ViewInfo { get; private set; }
  }

  public class BaseTabPainter
  {
    public BaseTabPainter(IXtraTab tabControl)
    {
      TabControl = tabControl;
    }

    public IXtraTab TabControl { get; private set; }

    /// <summary>Draws the page of the view into its page bounds.</summary>
    public virtual void Draw(TabDrawArgs e)
    {
      e.Cache.FillRectangle(SystemColors.Control, e.ViewInfo.PageBounds);
      e.Cache.DrawRectangle(e.Cache.GetPen(SystemColors.ControlDark), new Rectangle(e.ViewInfo.PageBounds.X, e.ViewInfo.PageBounds.Y,
        Math.Max(0, e.ViewInfo.PageBounds.Width - 1), Math.Max(0, e.ViewInfo.PageBounds.Height - 1)));
    }
  }

  public class SkinTabPainter : BaseTabPainter
  {
    public SkinTabPainter(IXtraTab tabControl) : base(tabControl)
    {
    }

    public override void Draw(TabDrawArgs e)
    {
      SkinTabControlViewInfo viewInfo = e.ViewInfo as SkinTabControlViewInfo;
      if (viewInfo == null)
      {
        base.Draw(e);
        return;
      }
      DrawTabSkinPane(e, viewInfo, viewInfo.PageBounds);
    }

    /// <summary>Draws the pane element over the page, in the selected page's colour; an inactive control takes the pane's second frame.</summary>
    protected virtual void DrawTabSkinPane(TabDrawArgs e, SkinTabControlViewInfo vi, Rectangle bounds)
    {
      Color color = vi.SelectedTabPageViewInfo != null ? SkinPageClientObjectInfo.CalcColor(vi.SelectedTabPageViewInfo) : Color.Empty;
      SkinPageClientObjectInfo info = new SkinPageClientObjectInfo(vi.SkinPane, bounds, color);
      if (vi.AllowInactiveState && !vi.IsActive && info.Element.Image.ImageCount > 1)
        info.ImageIndex = 1;
      ObjectPainter.DrawObject(e.Cache, SkinElementPainter.Default, info);
    }
  }
}
