// Stand-in for the DevExpress.Utils.ViewInfo tool tip view infos and painters: each item of a super tool tip
// measures its text in its view info, the super tool tip's view info stacks the items, and each item's painter
// draws it. ToolTipViewInfoBase (DevExpress.Utils.ToolTip.ViewInfo) places the tip's window at the cursor.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;

namespace DevExpress.Utils.ViewInfo
{
  /// <summary>The layout of one item: a separator's, unless an item kind makes its own.</summary>
  public class BaseToolTipItemViewInfo
  {
    private const int SeparatorHeight = 7;

    public BaseToolTipItemViewInfo(BaseToolTipItem item)
    {
      Item = item;
    }

    public BaseToolTipItem Item { get; private set; }

    /// <summary>The item's bounds inside its super tool tip.</summary>
    public Rectangle Bounds { get; set; }

    public UserLookAndFeel LookAndFeel
    {
      get { return UserLookAndFeel.Default; }
    }

    /// <summary>The graphics the super tool tip measures on while it is laid out.</summary>
    protected internal GraphicsInfo GInfo { get; internal set; }

    /// <summary>Whether the item takes the whole width of its super tool tip.</summary>
    protected internal virtual bool FillsWidth
    {
      get { return true; }
    }

    protected internal virtual Size CalcBestSize()
    {
      return new Size(0, SeparatorHeight);
    }

    protected internal virtual void UpdateTextBounds()
    {
    }
  }

  public class ToolTipItemViewInfo : BaseToolTipItemViewInfo
  {
    private AppearanceObject paintAppearance;

    public ToolTipItemViewInfo(ToolTipItem item) : base(item)
    {
    }

    public new ToolTipItem Item
    {
      get { return (ToolTipItem)base.Item; }
    }

    public string Text
    {
      get { return Item.Text ?? string.Empty; }
    }

    /// <summary>Where the text is drawn: the bounds less the indent and the image.</summary>
    public Rectangle TextBounds { get; set; }

    /// <summary>The laid-out text: the stand-in keeps only its place (TextBounds), with no blocks.</summary>
    public DevExpress.Utils.Text.StringInfo TextInfo
    {
      get { return new DevExpress.Utils.Text.StringInfo { OriginalBounds = TextBounds }; }
    }

    /// <summary>The tool tip's default look with what the item's own appearance sets.</summary>
    public AppearanceObject PaintAppearance
    {
      get
      {
        if (paintAppearance == null)
        {
          AppearanceObject appearance = new AppearanceObject();
          AppearanceObject own = Item.Appearance;
          appearance.Font = own.Options.UseFont ? own.Font : DefaultFont;
          appearance.ForeColor = own.Options.UseForeColor ? own.ForeColor : SystemColors.InfoText;
          if (own.Options.UseTextOptions)
          {
            appearance.TextOptions.Assign(own.TextOptions);
            appearance.Options.UseTextOptions = true;
          }
          paintAppearance = appearance;
        }
        return paintAppearance;
      }
    }

    protected virtual Font DefaultFont
    {
      get { return AppearanceObject.DefaultFont; }
    }

    protected internal override bool FillsWidth
    {
      get { return false; }
    }

    private int ImageWidth
    {
      get { return Item.Image == null ? 0 : Item.Image.Width + 4; }
    }

    /// <summary>The width the text may take: the item's or the super tool tip's widest, less the indent and image.</summary>
    protected int CalcAvailableTextWidth()
    {
      int maxWidth = Item.DefaultMaxWidth > 0 ? Item.DefaultMaxWidth : Item.Container != null ? Item.Container.ActualMaxWidth : 300;
      return Math.Max(1, maxWidth - Item.LeftIndent - ImageWidth);
    }

    /// <summary>The text's size, wrapped at the width available.</summary>
    protected virtual Size CalcTextSize()
    {
      Font font = PaintAppearance.GetFont();
      if (Text.Length == 0)
        return new Size(0, font.Height);
      TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
      return TextRenderer.MeasureText(GInfo.Graphics, Text, font, new Size(CalcAvailableTextWidth(), 0), flags);
    }

    protected internal override Size CalcBestSize()
    {
      Size text = CalcTextSize();
      int imageHeight = Item.Image == null ? 0 : Item.Image.Height;
      return new Size(text.Width + LeftContentIndent + ImageWidth, Math.Max(text.Height, imageHeight));
    }

    /// <summary>The space left of the text (and image): the item's left indent.</summary>
    protected virtual int LeftContentIndent
    {
      get { return Item.LeftIndent; }
    }

    protected internal override void UpdateTextBounds()
    {
      int indent = LeftContentIndent + ImageWidth;
      TextBounds = new Rectangle(Bounds.X + indent, Bounds.Y, Math.Max(0, Bounds.Width - indent), Bounds.Height);
    }
  }

  /// <summary>A title: the item's text in bold.</summary>
  public class ToolTipTitleItemViewInfo : ToolTipItemViewInfo
  {
    private Font boldFont;

    public ToolTipTitleItemViewInfo(ToolTipItem item) : base(item)
    {
    }

    protected override Font DefaultFont
    {
      get { return boldFont ?? (boldFont = new Font(AppearanceObject.DefaultFont, FontStyle.Bold)); }
    }
  }

  public class ToolTipItemInfoArgs : ObjectInfoArgs
  {
    public ToolTipItemInfoArgs(ToolTipItemViewInfo viewInfo, GraphicsCache cache) : base(cache)
    {
      ViewInfo = viewInfo;
      Bounds = viewInfo.Bounds;
    }

    public ToolTipItemViewInfo ViewInfo { get; private set; }

    public XPaint Paint
    {
      get { return XPaint.Graphics; }
    }
  }

  /// <summary>Draws an item's image and its wrapped text.</summary>
  public class ToolTipItemPainter : ObjectPainter
  {
    public override void DrawObject(ObjectInfoArgs e)
    {
      ToolTipItemInfoArgs args = e as ToolTipItemInfoArgs;
      if (args == null)
        return;
      Image image = args.ViewInfo.Item.Image;
      if (image != null)
        e.Graphics.DrawImage(image, args.ViewInfo.Bounds.X + args.ViewInfo.Item.LeftIndent, args.ViewInfo.Bounds.Y);
      DrawText(args);
    }

    public virtual void DrawText(ToolTipItemInfoArgs e)
    {
      ToolTipItemViewInfo vi = e.ViewInfo;
      TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
      TextRenderer.DrawText(e.Graphics, vi.Text, vi.PaintAppearance.GetFont(), vi.TextBounds, vi.PaintAppearance.GetForeColor(), flags);
    }
  }

  /// <summary>Draws a separator: a line across the middle of its bounds.</summary>
  public class ToolTipSeparatorItemPainter : ObjectPainter
  {
    public override void DrawObject(ObjectInfoArgs e)
    {
      int y = e.Bounds.Top + e.Bounds.Height / 2;
      e.Graphics.DrawLine(e.Cache.GetPen(SystemColors.ControlDark), e.Bounds.Left, y, e.Bounds.Right - 1, y);
    }
  }

  /// <summary>Stacks a super tool tip's items from the top, with a little space between them.</summary>
  public class SuperToolTipViewInfo
  {
    public const int ItemSpacing = 4;
    private readonly SuperToolTip superTip;
    private readonly List<Size> sizes = new List<Size>();

    public SuperToolTipViewInfo(SuperToolTip superTip)
    {
      this.superTip = superTip;
      GInfo = new GraphicsInfo();
    }

    public GraphicsInfo GInfo { get; private set; }

    public Rectangle Bounds { get; set; }

    /// <summary>The size the items need: the widest item by the sum of their heights.</summary>
    public Size CalcSize()
    {
      sizes.Clear();
      int width = 0;
      int height = 0;
      foreach (BaseToolTipItem item in superTip.Items)
      {
        item.Container = superTip;
        item.ViewInfo.GInfo = GInfo;
        Size size = item.ViewInfo.CalcBestSize();
        sizes.Add(size);
        width = Math.Max(width, size.Width);
        height += size.Height + (sizes.Count > 1 ? superTip.DistanceBetweenItems : 0);
      }
      return new Size(width, height);
    }

    /// <summary>Places the items one under another inside Bounds.</summary>
    public void CalcViewInfo()
    {
      if (sizes.Count != superTip.Items.Count)
        CalcSize();
      int y = Bounds.Y;
      for (int i = 0; i < superTip.Items.Count; i++)
      {
        BaseToolTipItemViewInfo vi = superTip.Items[i].ViewInfo;
        vi.Bounds = new Rectangle(Bounds.X, y, vi.FillsWidth ? Bounds.Width : sizes[i].Width, sizes[i].Height);
        vi.UpdateTextBounds();
        y += sizes[i].Height + superTip.DistanceBetweenItems;
      }
    }
  }

  /// <summary>The window of a super tool tip: its items inside a padded, bordered box.</summary>
  public class ToolTipViewInfoSuperTip : DevExpress.Utils.ToolTip.ViewInfo.ToolTipViewInfoBase
  {
    public ToolTipViewInfoSuperTip(SuperToolTip superTip)
    {
      SuperTip = superTip;
    }

    public SuperToolTip SuperTip { get; private set; }

    protected override Size CalcContentSize(Graphics graphics)
    {
      return SuperTip.Calculate(graphics);
    }

    public override void Draw(GraphicsCache cache, Point origin)
    {
      Rectangle box = new Rectangle(origin, Bounds.Size);
      cache.FillRectangle(SystemColors.Info, box);
      cache.Graphics.DrawRectangle(cache.GetPen(SystemColors.ControlDark), box.X, box.Y, box.Width - 1, box.Height - 1);
      System.Drawing.Drawing2D.GraphicsState state = cache.Graphics.Save();
      cache.Graphics.TranslateTransform(origin.X + ContentPadding, origin.Y + ContentPadding);
      try
      {
        foreach (BaseToolTipItem item in SuperTip.Items)
        {
          BaseToolTipItemViewInfo vi = item.ViewInfo;
          ToolTipItemViewInfo itemInfo = vi as ToolTipItemViewInfo;
          ObjectInfoArgs args = itemInfo != null ? new ToolTipItemInfoArgs(itemInfo, cache) : new ObjectInfoArgs(cache) { Bounds = vi.Bounds };
          item.Painter.DrawObject(args);
        }
      }
      finally
      {
        cache.Graphics.Restore(state);
      }
    }
  }
}

namespace DevExpress.Utils.ToolTip.ViewInfo
{
  /// <summary>Where a tool tip's window goes and how it is drawn.</summary>
  public abstract class ToolTipViewInfoBase
  {
    public const int ContentPadding = 6;
    private const int CursorHeight = 20;

    /// <summary>The window's bounds on the screen.</summary>
    public Rectangle Bounds { get; set; }

    /// <summary>Measures the content and places the window by the cursor.</summary>
    public void Calculate(Graphics graphics, Point cursorPosition, Rectangle objectBounds)
    {
      CalculateInternal(CalcContentSize(graphics), cursorPosition, objectBounds);
    }

    /// <summary>Places the window for content of the given size: CalcBounds, unless a view info moves it after.</summary>
    protected virtual void CalculateInternal(Size size, Point screenPoint, Rectangle screenBounds)
    {
      CalcBounds(size, screenPoint, screenBounds);
    }

    protected abstract Size CalcContentSize(Graphics graphics);

    /// <summary>Below and right of the cursor, moved back onto the screen where it would pass an edge.</summary>
    protected virtual void CalcBounds(Size contentSize, Point cursorPosition, Rectangle objectBounds)
    {
      Size size = new Size(contentSize.Width + 2 * ContentPadding, contentSize.Height + 2 * ContentPadding);
      Point location = new Point(cursorPosition.X, cursorPosition.Y + CursorHeight);
      Rectangle screen = Screen.FromPoint(cursorPosition).WorkingArea;
      if (location.X + size.Width > screen.Right)
        location.X = Math.Max(screen.Left, screen.Right - size.Width);
      if (location.Y + size.Height > screen.Bottom)
        location.Y = Math.Max(screen.Top, screen.Bottom - size.Height);
      Bounds = new Rectangle(location, size);
    }

    /// <summary>Draws the window with its top left corner at origin.</summary>
    public abstract void Draw(GraphicsCache cache, Point origin);
  }
}
