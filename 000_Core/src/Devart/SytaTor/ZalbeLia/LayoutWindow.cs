using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The popup window base that 022's QuickInfoWindow, ParameterInfoWindow and SmartTagWindow are
  /// written against: a ZalbeLiaWindow made for the editor window (host) it is shown over, whose
  /// labels are capped to a part of the host's screen, with the body, margin and caption colours
  /// its window sets. Built with 022 only, since ZalbeLiaWindow stands in 022.
  /// </summary>
  internal abstract class LayoutWindow : ZalbeLiaWindow
  {
    private readonly IZalbeLiaWindowHost windowHost;
    private Color marginColor = Color.Empty;
    private SolidBrush captionBrush = new SolidBrush(SystemColors.Control);

    protected LayoutWindow(IIocContainer iocContainer, IZalbeLiaWindowHost windowHost)
      : base(iocContainer)
    {
      this.windowHost = windowHost;
    }

    /// <summary>
    /// Sets the label's text with its width capped at a part of the width of the screen showing the
    /// editor (0.5 on a 1920-pixel screen gives 960 pixels); the height is capped at the screen's.
    /// </summary>
    protected void SetLabelText(LabelControl label, string text, double widthRatio)
    {
      Size screen = Screen.FromHandle(windowHost.Handle).Bounds.Size;
      label.MaximumSize = new Size((int)(widthRatio * screen.Width), screen.Height);
      label.Text = text;
    }

    /// <summary>The colour of the window's body, behind the table and the descriptions.</summary>
    protected void SetDescriptionBackColor(Color color)
    {
      BackColor = color;
    }

    /// <summary>The colour of the one-pixel frame round the window (none while Empty).</summary>
    protected void SetMarginColor(Color color)
    {
      marginColor = color;
      Invalidate();
    }

    /// <summary>The colour of the caption, which the window also draws its separator lines with.</summary>
    protected void SetCaptionBackColor(Color color)
    {
      captionBrush.Dispose();
      captionBrush = new SolidBrush(color);
      Invalidate();
    }

    /// <summary>The caption's brush; the window keeps and disposes it.</summary>
    public Brush GetBackgroundBrush()
    {
      return captionBrush;
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);
      if (marginColor != Color.Empty)
        ControlPaint.DrawBorder(e.Graphics, ClientRectangle, marginColor, ButtonBorderStyle.Solid);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        captionBrush.Dispose();
      base.Dispose(disposing);
    }
  }
}
