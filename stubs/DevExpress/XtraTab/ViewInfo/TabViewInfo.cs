// Stand-in for DevExpress.XtraTab.ViewInfo's tab control layout: the tab control a view works for (IXtraTab), the layout of
// its header and page (BaseTabControlViewInfo, skinned: SkinTabControlViewInfo), a page's layout (BaseTabPageViewInfo) and
// the skin info its page client is drawn with (SkinPageClientObjectInfo). 077's CustomSkinTabControlViewInfo derives from
// the skinned layout and measures the page client itself.
using System;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraTab.ViewInfo
{
  public interface IXtraTab
  {
    /// <summary>The control's client area, which the header and the page share.</summary>
    Rectangle Bounds { get; }

    TabHeaderLocation HeaderLocation { get; }
  }

  public class BaseTabPageViewInfo
  {
    public BaseTabPageViewInfo(Color pageBackColor)
    {
      PageBackColor = pageBackColor;
    }

    public Color PageBackColor { get; set; }
  }

  public class BaseTabControlViewInfo
  {
    public BaseTabControlViewInfo(IXtraTab tabControl)
    {
      TabControl = tabControl;
      GraphicsInfo = new GraphicsInfo();
      IsActive = true;
    }

    public IXtraTab TabControl { get; private set; }

    public GraphicsInfo GraphicsInfo { get; private set; }

    public int HeaderHeight { get; set; } = 22;

    public Rectangle HeaderBounds { get; private set; }

    public Rectangle PageBounds { get; private set; }

    public Rectangle PageClientBounds { get; private set; }

    public bool IsActive { get; set; }

    public BaseTabPageViewInfo SelectedTabPageViewInfo { get; set; }

    /// <summary>Splits the bounds into the header strip (on the control's header side) and the page, then measures the page client.</summary>
    public virtual void CalcViewInfo(Rectangle bounds)
    {
      Rectangle header;
      Rectangle page;
      int size = Math.Min(HeaderHeight, TabControl.HeaderLocation == TabHeaderLocation.Left || TabControl.HeaderLocation == TabHeaderLocation.Right ? bounds.Width : bounds.Height);
      switch (TabControl.HeaderLocation)
      {
        case TabHeaderLocation.Bottom:
          header = new Rectangle(bounds.Left, bounds.Bottom - size, bounds.Width, size);
          page = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height - size);
          break;
        case TabHeaderLocation.Left:
          header = new Rectangle(bounds.Left, bounds.Top, size, bounds.Height);
          page = new Rectangle(bounds.Left + size, bounds.Top, bounds.Width - size, bounds.Height);
          break;
        case TabHeaderLocation.Right:
          header = new Rectangle(bounds.Right - size, bounds.Top, size, bounds.Height);
          page = new Rectangle(bounds.Left, bounds.Top, bounds.Width - size, bounds.Height);
          break;
        default:
          header = new Rectangle(bounds.Left, bounds.Top, bounds.Width, size);
          page = new Rectangle(bounds.Left, bounds.Top + size, bounds.Width, bounds.Height - size);
          break;
      }
      HeaderBounds = header;
      PageBounds = page;
      PageClientBounds = CalcPageClientBounds();
    }

    /// <summary>The page less a one-pixel border.</summary>
    protected virtual Rectangle CalcPageClientBounds()
    {
      Rectangle r = PageBounds;
      r.Inflate(-1, -1);
      return r.Width < 0 || r.Height < 0 ? new Rectangle(PageBounds.Location, Size.Empty) : r;
    }
  }

  public class SkinTabControlViewInfo : BaseTabControlViewInfo
  {
    public SkinTabControlViewInfo(IXtraTab tabControl) : base(tabControl)
    {
      AllowInactiveState = true;
    }

    /// <summary>The skin element of the page pane, from the active skin's tab part.</summary>
    public SkinElement SkinPane
    {
      get { return SkinManager.GetSkin(UserLookAndFeel.Default.ActiveSkinName + "/Tab")["TabPane"]; }
    }

    /// <summary>Whether an inactive control's pane takes the second frame of the pane's picture.</summary>
    public bool AllowInactiveState { get; set; }

    /// <summary>The page measured by the pane element's content margins.</summary>
    protected override Rectangle CalcPageClientBounds()
    {
      GraphicsInfo.AddGraphics(null);
      try
      {
        return ObjectPainter.GetObjectClientRectangle(GraphicsInfo.Graphics, SkinElementPainter.Default, new SkinElementInfo(SkinPane, PageBounds));
      }
      finally
      {
        GraphicsInfo.ReleaseGraphics();
      }
    }
  }

  public class SkinPageClientObjectInfo : SkinElementInfo
  {
    public SkinPageClientObjectInfo(SkinElement element, Rectangle bounds, Color pageColor) : base(element, bounds)
    {
      BackColor = pageColor;
    }

    /// <summary>The back colour of the page, to draw the pane with.</summary>
    public static Color CalcColor(BaseTabPageViewInfo pageInfo)
    {
      return pageInfo == null ? Color.Empty : pageInfo.PageBackColor;
    }
  }
}
