using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A small flat button that shows a predefined glyph (close, drop-down arrow, ellipsis, ...) or
  /// its image; when Transparent it has no background or frame until the mouse is over it.
  /// </summary>
  public class TransparentButton : SimpleButton
  {
    private ButtonPredefines kind = ButtonPredefines.Glyph;
    private bool transparent = true;
    private bool hot;
    private bool pressed;
    private bool pushed;

    public TransparentButton()
    {
      SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
      Size = new Size(20, 20);
    }

    /// <summary>A toggle's state: a pushed button is drawn pressed until it is released by code.</summary>
    public bool Pushed
    {
      get { return this.pushed; }
      set
      {
        this.pushed = value;
        Invalidate();
      }
    }

    /// <summary>The colour of the button's text; Empty for the control's fore colour.</summary>
    public Color TextColor
    {
      get { return ForeColor; }
      set { ForeColor = value; }
    }

    /// <summary>The button's kind in the designer; drawing is the same for each.</summary>
    public DevExpress.XtraEditors.ViewInfo.CalcButtonType ButtonType { get; set; }

    /// <summary>The glyph drawn when the button has no image.</summary>
    public ButtonPredefines Kind
    {
      get { return this.kind; }
      set
      {
        this.kind = value;
        Invalidate();
      }
    }

    /// <summary>No background and no frame while the mouse is not over the button.</summary>
    public bool Transparent
    {
      get { return this.transparent; }
      set
      {
        this.transparent = value;
        Invalidate();
      }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      this.hot = true;
      base.OnMouseEnter(e);
      Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      this.hot = false;
      this.pressed = false;
      base.OnMouseLeave(e);
      Invalidate();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
        this.pressed = true;
      base.OnMouseDown(e);
      Invalidate();
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      this.pressed = false;
      base.OnMouseUp(e);
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Rectangle bounds = ClientRectangle;
      Graphics g = e.Graphics;
      bool highlighted = Enabled && (this.hot || this.pressed || this.pushed);
      if (!this.transparent || highlighted)
      {
        Color back = this.pressed || this.pushed ? SystemColors.ControlDark : highlighted ? SystemColors.ControlLight : (BackColor.A == 255 ? BackColor : SystemColors.Control);
        using (Brush brush = new SolidBrush(back))
          g.FillRectangle(brush, bounds);
        g.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
      }
      if (Image != null || this.kind == ButtonPredefines.Glyph)
      {
        if (Image != null)
        {
          int x = bounds.Left + (bounds.Width - Image.Width) / 2;
          int y = bounds.Top + (bounds.Height - Image.Height) / 2;
          if (Enabled)
            g.DrawImage(Image, x, y, Image.Width, Image.Height);
          else
            ControlPaint.DrawImageDisabled(g, Image, x, y, BackColor);
        }
        else if (!string.IsNullOrEmpty(Text))
          TextRenderer.DrawText(g, Text, Font, bounds, Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        return;
      }
      DrawGlyph(g, bounds, Enabled ? (Appearance.ForeColor.IsEmpty ? ForeColor : Appearance.ForeColor) : SystemColors.GrayText);
    }

    private void DrawGlyph(Graphics g, Rectangle bounds, Color color)
    {
      int size = Math.Max(4, Math.Min(bounds.Width, bounds.Height) / 2 - 1);
      int cx = bounds.Left + bounds.Width / 2;
      int cy = bounds.Top + bounds.Height / 2;
      using (Pen pen = new Pen(color, 1.5f))
      using (Brush brush = new SolidBrush(color))
      {
        switch (this.kind)
        {
          case ButtonPredefines.Close:
          case ButtonPredefines.Delete:
            g.DrawLine(pen, cx - size / 2, cy - size / 2, cx + size / 2, cy + size / 2);
            g.DrawLine(pen, cx - size / 2, cy + size / 2, cx + size / 2, cy - size / 2);
            break;
          case ButtonPredefines.Ellipsis:
            for (int i = -1; i <= 1; i++)
              g.FillRectangle(brush, cx + i * 4 - 1, cy + size / 2 - 2, 2, 2);
            break;
          case ButtonPredefines.Plus:
            g.DrawLine(pen, cx - size / 2, cy, cx + size / 2, cy);
            g.DrawLine(pen, cx, cy - size / 2, cx, cy + size / 2);
            break;
          case ButtonPredefines.Minus:
            g.DrawLine(pen, cx - size / 2, cy, cx + size / 2, cy);
            break;
          case ButtonPredefines.Up:
          case ButtonPredefines.SpinUp:
            g.FillPolygon(brush, new[] { new Point(cx - size / 2, cy + 2), new Point(cx + size / 2 + 1, cy + 2), new Point(cx, cy - size / 2 + 1) });
            break;
          case ButtonPredefines.Left:
            g.FillPolygon(brush, new[] { new Point(cx + 2, cy - size / 2), new Point(cx + 2, cy + size / 2 + 1), new Point(cx - size / 2 + 1, cy) });
            break;
          case ButtonPredefines.Right:
            g.FillPolygon(brush, new[] { new Point(cx - 2, cy - size / 2), new Point(cx - 2, cy + size / 2 + 1), new Point(cx + size / 2 - 1, cy) });
            break;
          default:
            // Down, DropDown, Combo, SpinDown and the rest: a downward arrow.
            g.FillPolygon(brush, new[] { new Point(cx - size / 2, cy - 2), new Point(cx + size / 2 + 1, cy - 2), new Point(cx, cy + size / 2 - 1) });
            break;
        }
      }
    }
  }
}
