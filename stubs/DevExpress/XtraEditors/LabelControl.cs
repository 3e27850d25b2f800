// Stand-in for the DevExpress.XtraEditors LabelControl: a Label with appearance, auto-size modes, a line and simple HTML text with links,
// an image beside the text (Appearance.Image, AppearanceHovered.Image under the pointer, placed by ImageAlignToText; its bounds in
// ViewInfo) and a tool tip that GetToolTipInfo answers for the pointer's position. A subclass may make its own view info
// (CreateViewInfo) and size itself on a text, font or auto-size change (LayoutChanged, AdjustSizeCore, RaiseSizeableChanged).
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
  public enum LabelAutoSizeMode
  {
    Default,
    None,
    Horizontal,
    Vertical,
    SelfOwnerBounds // 022's options pages' headings: measured in the bounds their owner gives (not AutoSize)
  }

  public enum LabelLineOrientation
  {
    Default,
    Horizontal,
    Vertical
  }

  public enum LineLocation
  {
    Default,
    Top,
    Bottom,
    Center,
    Left,
    Right
  }

  public enum ImageAlignToText
  {
    None,
    LeftTop,
    LeftCenter,
    LeftBottom,
    RightTop,
    RightCenter,
    RightBottom,
    TopLeft,
    TopCenter,
    TopRight,
    BottomLeft,
    BottomCenter,
    BottomRight
  }

  public class LabelControl : Label
  {
    private static readonly Regex HtmlTag = new Regex("<[^>]*>");
    private static readonly Regex HrefTag = new Regex("<href\\s*=\\s*\"?([^\">]*)\"?\\s*>(.*?)</href>", RegexOptions.IgnoreCase);
    private readonly AppearanceObject appearance = new AppearanceObject();
    private readonly AppearanceObject appearanceDisabled = new AppearanceObject();
    private readonly AppearanceObject appearanceHovered = new AppearanceObject();
    private LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;
    private bool allowHtmlString;
    private bool lineVisible;

    public event HyperlinkClickEventHandler HyperlinkClick;

    private LabelControlViewInfo viewInfo;
    private BaseStyleControl styleOwner;
    private DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel;
    private ToolTip toolTipWindow;
    private string shownToolTip;
    private bool hovered;

    public LabelControl()
    {
      AutoSize = true;
      appearance.Changed += delegate { ApplyAppearance(); };
      DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += OnDefaultStyleChanged;
    }

    public LabelControlViewInfo ViewInfo
    {
      get { return viewInfo ?? (viewInfo = (LabelControlViewInfo)CreateViewInfo()); }
    }

    protected virtual BaseStyleControlViewInfo CreateViewInfo()
    {
      return new LabelControlViewInfo(this);
    }

    /// <summary>A view info is made for a styled control: the label stands as one through an owner that leads back to it.</summary>
    public static implicit operator BaseStyleControl(LabelControl label)
    {
      return label == null ? null : label.styleOwner ?? (label.styleOwner = new LabelControlViewInfo.LabelOwner(label));
    }

    /// <summary>Raised when the label's auto-size mode changes.</summary>
    protected virtual void RaiseSizeableChanged()
    {
      LayoutChanged(false);
    }

    /// <summary>Sizes an auto-sized label to its content; the stand-in's Label sizes itself.</summary>
    protected virtual void AdjustSizeCore()
    {
    }

    /// <summary>The label's content changed: its size too, unless the update is visual only.</summary>
    protected virtual void LayoutChanged(bool isVisualUpdate)
    {
      if (!isVisualUpdate && autoSizeMode != LabelAutoSizeMode.None)
        AdjustSizeCore();
      Invalidate();
    }

    public string ToolTip { get; set; }

    /// <summary>Whether the label shows its tool tips.</summary>
    public bool ShowToolTips { get; set; } = true;

    /// <summary>The label's border: none, a single line (Simple, Flat and the like) or a sunken one (Style3D).</summary>
    public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle
    {
      get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? DevExpress.XtraEditors.Controls.BorderStyles.NoBorder : base.BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D ? DevExpress.XtraEditors.Controls.BorderStyles.Style3D : DevExpress.XtraEditors.Controls.BorderStyles.Simple; }
      set { base.BorderStyle = value == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder || value == DevExpress.XtraEditors.Controls.BorderStyles.Default ? System.Windows.Forms.BorderStyle.None : value == DevExpress.XtraEditors.Controls.BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle; }
    }

    private void OnDefaultStyleChanged(object sender, EventArgs e)
    {
      OnLookAndFeelChanged(sender, e);
    }

    protected virtual void OnLookAndFeelChanged(object sender, EventArgs e)
    {
      Invalidate();
    }

    /// <summary>The tool tip for a point of the control: the ToolTip text, none without one.</summary>
    protected virtual ToolTipControlInfo GetToolTipInfo(Point point)
    {
      return string.IsNullOrEmpty(ToolTip) ? null : new ToolTipControlInfo(this, ToolTip);
    }

    private Image CurrentImage
    {
      get { return hovered && appearanceHovered.Image != null ? appearanceHovered.Image : appearance.Image; }
    }

    /// <summary>Places the image beside the text as ImageAlignToText says (none: at the left, centred).</summary>
    private void CalcImageBounds()
    {
      Image image = CurrentImage;
      if (image == null)
      {
        ViewInfo.ImageBounds = Rectangle.Empty;
        return;
      }
      Size text = TextRenderer.MeasureText(DisplayText ?? string.Empty, Font);
      Size size = image.Size;
      Rectangle client = ClientRectangle;
      int x;
      int y;
      string align = ImageAlignToText.ToString();
      if (align.StartsWith("Right"))
        x = Math.Min(client.Right - size.Width, client.Left + text.Width + IndentBetweenImageAndText);
      else if (align.StartsWith("Top") || align.StartsWith("Bottom"))
        x = align.EndsWith("Left") ? client.Left : align.EndsWith("Right") ? client.Right - size.Width : client.Left + (client.Width - size.Width) / 2;
      else
        x = client.Left;
      if (align.StartsWith("Top"))
        y = client.Top;
      else if (align.StartsWith("Bottom"))
        y = client.Bottom - size.Height;
      else
        y = align.EndsWith("Top") ? client.Top : align.EndsWith("Bottom") ? client.Bottom - size.Height : client.Top + (client.Height - size.Height) / 2;
      ViewInfo.ImageBounds = new Rectangle(new Point(x, y), size);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      hovered = true;
      Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      hovered = false;
      shownToolTip = null;
      if (toolTipWindow != null)
        toolTipWindow.Hide(this);
      Invalidate();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged -= OnDefaultStyleChanged;
        if (toolTipWindow != null)
          toolTipWindow.Dispose();
      }
      base.Dispose(disposing);
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    public AppearanceObject AppearanceDisabled
    {
      get { return appearanceDisabled; }
    }

    public AppearanceObject AppearanceHovered
    {
      get { return appearanceHovered; }
    }

    public LabelAutoSizeMode AutoSizeMode
    {
      get { return autoSizeMode; }
      set
      {
        autoSizeMode = value;
        AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
        FitHeight();
        RaiseSizeableChanged();
      }
    }

    public bool AllowHtmlString
    {
      get { return allowHtmlString; }
      set
      {
        allowHtmlString = value;
        Invalidate();
        FitHeight();
      }
    }

    public bool LineVisible
    {
      get { return lineVisible; }
      set
      {
        lineVisible = value;
        Invalidate();
      }
    }

    public LabelLineOrientation LineOrientation { get; set; }

    /// <summary>The colour of the line (LineVisible); empty draws it in the control's dark colour.</summary>
    public Color LineColor { get; set; }

    /// <summary>The label's look and feel, as an editor has it.</summary>
    public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel
    {
      get { return lookAndFeel ?? (lookAndFeel = new DevExpress.LookAndFeel.UserLookAndFeel(this)); }
    }

    public LineLocation LineLocation { get; set; }

    public ImageAlignToText ImageAlignToText { get; set; }

    /// <summary>The space between the image and the text, in pixels.</summary>
    public int IndentBetweenImageAndText { get; set; } = 2;

    public bool ShowLineShadow { get; set; }

    /// <summary>The text as shown: without its HTML tags where HTML is allowed.</summary>
    public string DisplayText
    {
      get { return allowHtmlString ? HtmlTag.Replace(Text ?? string.Empty, string.Empty) : Text; }
    }

    private void ApplyAppearance()
    {
      if (appearance.IsFontSet)
        Font = appearance.Font;
      if (!appearance.ForeColor.IsEmpty)
        ForeColor = appearance.ForeColor;
      if (!appearance.BackColor.IsEmpty)
        BackColor = appearance.BackColor;
      if (appearance.Options.UseTextOptions)
        TextAlign = ToContentAlignment(appearance.TextOptions.HAlignment, appearance.TextOptions.VAlignment);
      Invalidate();
      FitHeight();
    }

    private static ContentAlignment ToContentAlignment(HorzAlignment h, VertAlignment v)
    {
      int column = h == HorzAlignment.Center ? 1 : h == HorzAlignment.Far ? 2 : 0;
      int row = v == VertAlignment.Center ? 1 : v == VertAlignment.Bottom ? 2 : 0;
      return (ContentAlignment)(1 << (row * 4 + column));
    }

    /// <summary>In the vertical mode the width is kept and the height follows the wrapped text.</summary>
    private void FitHeight()
    {
      if (autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0)
        return;
      Size size = allowHtmlString ? MeasureHtml(Text, Font, Width - Padding.Horizontal) : TextRenderer.MeasureText(DisplayText ?? string.Empty, Font, new Size(Width - Padding.Horizontal, int.MaxValue), TextFormatFlags.WordBreak);
      int height = size.Height + Padding.Vertical;
      if (height != Height)
        Height = height;
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
      // An auto-sized label keeps its text on one line (it grows sideways, not by wrapping).
      if (!allowHtmlString)
        return base.GetPreferredSize(AutoSize ? Size.Empty : proposedSize);
      Size size = MeasureHtml(Text, Font, 0);
      return new Size(size.Width + Padding.Horizontal, size.Height + Padding.Vertical);
    }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      FitHeight();
      LayoutChanged(false);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      FitHeight();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (!allowHtmlString)
        base.OnPaint(e);
      else
        StringPainter.Default.DrawString(new GraphicsCache(e.Graphics), LayoutHtml(e.Graphics, Text, Font, Enabled ? ForeColor : SystemColors.GrayText, ClientRectangle));
      CalcImageBounds();
      if (CurrentImage != null)
        e.Graphics.DrawImage(CurrentImage, ViewInfo.ImageBounds);
      if (lineVisible)
      {
        Size text = TextRenderer.MeasureText(DisplayText ?? string.Empty, Font);
        int y = LineLocation == LineLocation.Bottom ? Height - 1 : LineLocation == LineLocation.Top ? 0 : Height / 2;
        int x = LineLocation == LineLocation.Bottom || LineLocation == LineLocation.Top ? 0 : Math.Min(Width, text.Width + 4);
        using (Pen pen = new Pen(LineColor.IsEmpty ? SystemColors.ControlDark : LineColor))
          e.Graphics.DrawLine(pen, x, y, Width, y);
      }
    }

    /// <summary>The HTML text laid out by the string painter (its bold, colour and other tags) in a font and colour, wrapped at a width above 0.</summary>
    private static StringInfo LayoutHtml(Graphics graphics, string text, Font font, Color color, Rectangle bounds)
    {
      return StringPainter.Default.Calculate(graphics, new AppearanceObject { Font = font, ForeColor = color }, text ?? string.Empty, bounds);
    }

    /// <summary>The size of the HTML text as it is painted, wrapped at a width above 0.</summary>
    internal static Size MeasureHtml(string text, Font font, int width)
    {
      using (Bitmap bitmap = new Bitmap(1, 1))
      using (Graphics graphics = Graphics.FromImage(bitmap))
        return LayoutHtml(graphics, text, font, Color.Empty, new Rectangle(0, 0, width, 0)).Bounds.Size;
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      if (!allowHtmlString || HyperlinkClick == null)
        return;
      Match match = HrefTag.Match(Text ?? string.Empty);
      if (!match.Success)
        return;
      HyperlinkClickEventArgs args = new HyperlinkClickEventArgs();
      args.Link = match.Groups[1].Value;
      args.Text = match.Groups[2].Value;
      args.MouseArgs = e;
      HyperlinkClick(this, args);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      CalcImageBounds();
      ToolTipControlInfo info = ShowToolTips ? GetToolTipInfo(e.Location) : null;
      string text = info == null ? null : info.Text;
      if (text != shownToolTip)
      {
        shownToolTip = text;
        if (toolTipWindow == null)
          toolTipWindow = new ToolTip();
        if (string.IsNullOrEmpty(text))
          toolTipWindow.Hide(this);
        else
          toolTipWindow.Show(text, this, e.X, e.Y + SystemInformation.CursorSize.Height / 2);
      }
      if (allowHtmlString && HrefTag.IsMatch(Text ?? string.Empty))
        Cursor = Cursors.Hand;
    }
  }

  public class HyperlinkLabelControl : LabelControl
  {
    public HyperlinkLabelControl()
    {
      AllowHtmlString = true;
      Cursor = Cursors.Hand;
    }
  }
}

namespace DevExpress.XtraEditors.ViewInfo
{
  /// <summary>What a styled control shows, worked out for its owner.</summary>
  public class BaseStyleControlViewInfo
  {
    private readonly BaseStyleControl owner;

    public BaseStyleControlViewInfo(BaseStyleControl owner)
    {
      this.owner = owner;
    }

    public BaseStyleControl Owner
    {
      get { return owner; }
    }

    /// <summary>Takes the owner's appearance for painting; the stand-in's controls apply it when it changes.</summary>
    public virtual void UpdatePaintAppearance()
    {
    }
  }

  /// <summary>A label's view info: the image bounds and the size its text needs.</summary>
  public class LabelControlViewInfo : BaseStyleControlViewInfo
  {
    public LabelControlViewInfo(BaseStyleControl owner)
      : base(owner)
    {
    }

    public Rectangle ImageBounds { get; set; }

    public LabelControl OwnerControl
    {
      get { return Owner is LabelOwner labelOwner ? labelOwner.Label : null; }
    }

    public bool AllowHtmlString
    {
      get { return OwnerControl != null && OwnerControl.AllowHtmlString; }
    }

    /// <summary>The text's size in the owner's font (an HTML text as the label paints it), wrapped at maxWidth in the vertical mode.</summary>
    public SizeF CalcTextSize(string text, bool allowHtmlString, LabelAutoSizeMode autoSizeMode, int maxWidth)
    {
      string shown = text ?? string.Empty;
      Font font = OwnerControl != null ? OwnerControl.Font : Control.DefaultFont;
      if (allowHtmlString)
        return LabelControl.MeasureHtml(shown, font, autoSizeMode == LabelAutoSizeMode.Vertical ? maxWidth : 0);
      if (autoSizeMode == LabelAutoSizeMode.Vertical && maxWidth > 0)
        return TextRenderer.MeasureText(shown, font, new Size(maxWidth, int.MaxValue), TextFormatFlags.WordBreak);
      return TextRenderer.MeasureText(shown, font);
    }

    /// <summary>The label's size for a text size: the text rounded up, with the owner's padding.</summary>
    public Size CalcContentSizeByTextSize(SizeF textSize)
    {
      Padding padding = OwnerControl != null ? OwnerControl.Padding : Padding.Empty;
      return new Size((int)Math.Ceiling(textSize.Width) + padding.Horizontal, (int)Math.Ceiling(textSize.Height) + padding.Vertical);
    }

    /// <summary>The styled control that a label stands as for its view info.</summary>
    internal sealed class LabelOwner : BaseStyleControl
    {
      public LabelOwner(LabelControl label)
      {
        Label = label;
      }

      public LabelControl Label { get; }
    }
  }
}
