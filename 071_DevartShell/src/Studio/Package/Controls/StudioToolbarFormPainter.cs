/*
 * Paints a toolbar form's title area, keeping a bitmap of the owner form's icon resized to the
 * icon bounds. The bitmap is rebuilt only when those bounds change size and is released in
 * Dispose. Message handling stops once Owner is null. Icon bounds come from GetIconSize, 22 pixels
 * scaled by the horizontal DPI factor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.ToolbarForm;

namespace Devart.Shell.Studio.Package.Controls {
  /// <summary>
  /// A Studio-styled toolbar form painter.
  /// </summary>
  internal class StudioToolbarFormPainter: ToolbarFormPainter {
    private Bitmap _icon;

    public StudioToolbarFormPainter(Control owner, ISkinProvider skinProvider)
      : base(owner, skinProvider) {
    }
    public override void Dispose() {
      Control owner = this.Owner;
      // A call from a non-UI thread is reported to analytics with the current stack trace, but
      // disposal still continues.
      if (owner?.InvokeRequired == true) {
        ServiceManager.Analytics.Track(new InvalidOperationException("Cross-thread access when disposing 'StudioToolbarFormPainter':\r\n" + Environment.StackTrace), new Pair<bool, Guid>(false, Guid.NewGuid()));
      }
      this._icon?.Dispose();
      this._icon = null;
      base.Dispose();
    }
    /// <summary>
    /// A null Owner is treated as the disposed state.
    /// </summary>
    private bool Disposed => this.Owner == null;
    /// <summary>
    /// Processes window messages.
    /// </summary>
    /// <param name="m">A window message.</param>
    /// <returns>true, if the message is processed and should not be passed further (to the funal WndProc); otherwise, false.</returns>
    public override bool DoWndProc(ref Message m) {
      // After disposal this returns false without calling the base painter, so the message goes on
      // to the default procedure.
      return !this.Disposed && base.DoWndProc(ref m);
    }
    /// <summary>
    /// Draws the icon.
    /// </summary>
    /// <param name="gc">The graphics cache.</param>
    public override void DrawIcon(GraphicsCache gc) {
      if(!this.IconBounds.IsEmpty) {
        Size iconSize = this.IconBounds.Size;
        // A null _icon compares unequal to any size, so the first draw always builds the bitmap.
        if(iconSize != this._icon?.Size) {
          this._icon?.Dispose();
          // The owner is cast to Form to read its icon.
          this._icon = ResizeIcon(((Form)this.Owner).Icon, this.IconBounds.Size);
        }
        gc.Graphics.DrawImage(this._icon, this.IconBounds);
      }
    }
    internal Color GetColorFromForm(bool active) {
      return GetDefaultAppearanceCore(active).ForeColor;
    }

    protected override Size GetIconSize() {
      // The result is truncated: a factor of 1.5 gives 33 pixels and 1.25 gives 27.
      int size = (int)(ScaleFactorHorz * 22f);
      return new Size(size, size);
    }
    private static Bitmap ResizeIcon(Icon icon, Size size) {
      Bitmap bitmap = new Bitmap(size.Width, size.Height);
      using (Graphics graphics = Graphics.FromImage(bitmap)) {
        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

        // Maps the icon onto the target: a 32-pixel icon into 22 pixels scales each axis by
        // 0.6875, so drawing at the origin fills the bitmap.
        graphics.ScaleTransform((float)size.Width / icon.Width, (float)size.Height / icon.Height);
        graphics.DrawIcon(icon, 0, 0);
      }
      // The caller owns the bitmap, which DrawIcon and Dispose release.
      return bitmap;
    }
  }
}
