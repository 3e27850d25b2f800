/*
 * A base popup window that paints its client area as a vertical gradient with a solid border. Its
 * colours come from the visual style's tooltip colours, or from fixed fallbacks when no style is
 * given.
 */
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.SytaTor;

using Devart.SytaTor.ZalbeLia.Properties;

using DevExpress.XtraEditors;
using System.Drawing.Drawing2D;

namespace FoDi
{
  internal class ZalbeLiaWindow : ZalbeLiaControl
  {
    protected IZalbeLiaWindowHost _windowHost;

    protected Color _standartBackColor;
    protected Color _standartBackColor2;
    protected Color _standartBorderColor;

    public ZalbeLiaWindow(IZalbeLiaWindowHost host)
    {
      _windowHost = host;
    }

    /// <summary>
    /// Caps the label's width at a fraction of the width of the screen showing the host window, and
    /// lets it grow to the full screen height. For example, 0.5 on a 1920-pixel-wide screen gives a
    /// maximum width of 960.
    /// </summary>
    protected void ChangeLabelText(LabelControl label, string text, double screenWidth)
    {
      Size size = Screen.FromHandle(_windowHost.Handle).Bounds.Size;
      Size maxSize = new Size((int)(screenWidth * size.Width), size.Height);
      label.MaximumSize = maxSize;
      label.Text = text;
    }
    /// <summary>
    /// With a style, both gradient ends use the tooltip background, so the fill looks flat. Without
    /// one, the fill runs from near-white to a light grey-blue.
    /// </summary>
    protected override void SetupVisualStyle(IVisualStyleService style)
    {
      base.SetupVisualStyle(style);

      if (style != null)
      {
        _standartBackColor = style.GetColor(SkinColors.ToolTipBackground);
        _standartBackColor2 = style.GetColor(SkinColors.ToolTipBackground);
        _standartBorderColor = style.GetColor(SkinColors.ToolTipBorder);

        this.ForeColor = style.GetColor(SkinColors.ToolTipText);
      }
      else
      {
        _standartBackColor = Color.FromArgb(254, 254, 254);
        _standartBackColor2 = Color.FromArgb(227, 228, 239);
        _standartBorderColor = Color.FromArgb(118, 118, 118);
        this.ForeColor = Color.FromArgb(60, 60, 60);
      }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);

      // The gradient covers the whole client area after base painting. The border is drawn last,
      // so it stays on top of the fill.
      using (Brush brush = new LinearGradientBrush(this.ClientRectangle, _standartBackColor, _standartBackColor2, LinearGradientMode.Vertical))
      {
        e.Graphics.FillRectangle(brush, this.ClientRectangle);
      }

      ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, _standartBorderColor, ButtonBorderStyle.Solid);
    }
  }
}
