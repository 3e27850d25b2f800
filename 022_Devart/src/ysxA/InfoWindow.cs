/*
 * Base info window that paints its client area with a vertical gradient and a solid border. Colors
 * come from the visual style service when one is given, and from fixed values otherwise.
 * SetLabelText limits a label's width to a fraction of the screen that shows the host window.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell;

namespace ysxA;

internal class InfoWindow : Esvt
{
    protected Devart.SytaTor.IZalbeLiaWindowHost windowHost;

    protected Color gradientStartColor;

    protected Color gradientEndColor;

    protected Color borderColor;

    public InfoWindow(Devart.SytaTor.IZalbeLiaWindowHost host)
    {
        windowHost = host;
        base.Name = "InfoWindow";
    }

    /// <summary>
    /// Example: widthRatio 0.5 on a screen 1920 pixels wide caps the label at 960 pixels wide and
    /// the full screen height. The host must be castable to IWin32Window.
    /// </summary>
    protected void SetLabelText(LabelControl label, string text, double widthRatio)
    {
        Size size = Screen.FromHandle(((IWin32Window)windowHost).Handle).Bounds.Size;
        Size maximumSize = new Size((int)(widthRatio * (double)size.Width), size.Height);
        label.MaximumSize = maximumSize;
        label.Text = text;
    }

    protected override void SetupVisualStyle(IVisualStyleService visualStyleService)
    {
        base.SetupVisualStyle(visualStyleService);
        if (visualStyleService != null)
        {
            // Start and end use the same skin color, so the styled gradient paints as a flat fill.
            gradientStartColor = visualStyleService.GetColor(SkinColors.WindowBackground);
            gradientEndColor = visualStyleService.GetColor(SkinColors.WindowBackground);
            borderColor = visualStyleService.GetColor(SkinColors.BtnShadow);
            base.ForeColor = visualStyleService.GetColor(SkinColors.GrayText);
        }
        else
        {
            gradientStartColor = Color.FromArgb(254, 254, 254);
            gradientEndColor = Color.FromArgb(227, 228, 239);
            borderColor = Color.FromArgb(118, 118, 118);
            base.ForeColor = Color.FromArgb(60, 60, 60);
        }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        base.OnPaintBackground(e);
        using (Brush brush = new LinearGradientBrush(base.ClientRectangle, gradientStartColor, gradientEndColor, LinearGradientMode.Vertical))
        {
            e.Graphics.FillRectangle(brush, base.ClientRectangle);
        }

        // Drawn after the fill so the border stays visible on top.
        ControlPaint.DrawBorder(e.Graphics, base.ClientRectangle, borderColor, ButtonBorderStyle.Solid);
    }
}
