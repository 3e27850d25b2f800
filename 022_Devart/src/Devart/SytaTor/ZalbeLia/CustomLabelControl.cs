/*
 * A DevExpress label that sizes itself to its content and keeps the computed size in a cache.
 * Changes to the text, font, minimum size, maximum size or sizeable state mark the cache stale,
 * unless AutoSizeMode is None. GetPreferredSize then recomputes the size through
 * AutoSizeLabelViewInfo and clamps it. LayoutChanged resizes the control to that size on
 * non-visual updates.
 */
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using Devart.SytaTor.ZalbeLia.Internal;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
namespace Devart.SytaTor.ZalbeLia
{
  public class CustomLabelControl : LabelControl
  {
    /// <summary>
    /// True when cachedSize must be recomputed on the next GetPreferredSize call, which clears it
    /// after recomputing.
    /// </summary>
    private bool sizeInvalidated;
    private Size cachedSize;

    public override Font Font
    {
      get => base.Font;
      set
      {
        // The flag is set before the base setter runs, so a size query made during that call
        // recomputes instead of returning the old cache.
        sizeInvalidated = !(AutoSizeMode == LabelAutoSizeMode.None);
        base.Font = value;
      }
    }

    public override Size MinimumSize
    {
      get => base.MinimumSize;
      set
      {
        sizeInvalidated = !(AutoSizeMode == LabelAutoSizeMode.None);
        base.MinimumSize = value;
      }
    }

    public override Size MaximumSize
    {
      get => base.MaximumSize;
      set
      {
        sizeInvalidated = !(AutoSizeMode == LabelAutoSizeMode.None);
        base.MaximumSize = value;
      }
    }

    protected override BaseStyleControlViewInfo CreateViewInfo()
    {
      return (BaseStyleControlViewInfo) new AutoSizeLabelViewInfo(this);
    }

    protected override void OnTextChanged(EventArgs e)
    {
      sizeInvalidated = !(AutoSizeMode == LabelAutoSizeMode.None);
      base.OnTextChanged(e);
    }

    protected override void RaiseSizeableChanged()
    {
      sizeInvalidated = !(AutoSizeMode == LabelAutoSizeMode.None);
      base.RaiseSizeableChanged();
    }

    protected override void AdjustSizeCore() => this.Size = this.GetPreferredSize(this.Size);

    /// <summary>
    /// A non-visual change resizes the control first, and the base is then always called as a
    /// visual update.
    /// </summary>
    protected override void LayoutChanged(bool isVisualUpdate)
    {
      if (!isVisualUpdate)
        this.AdjustSizeCore();
      base.LayoutChanged(true);
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
      if (this.sizeInvalidated)
      {
        this.ViewInfo.UpdatePaintAppearance();
        this.cachedSize = ((AutoSizeLabelViewInfo) this.ViewInfo).CalcAutoSize();
        // Each maximum limit applies only when it is positive, and the minimum is applied last so
        // it wins. Example: a computed 300x20 with MaximumSize 200x0 and MinimumSize 0x24 becomes
        // 200x24.
        if (this.MaximumSize.Width > 0)
          this.cachedSize.Width = Math.Min(this.MaximumSize.Width, this.cachedSize.Width);
        if (this.MaximumSize.Height > 0)
          this.cachedSize.Height = Math.Min(this.MaximumSize.Height, this.cachedSize.Height);
        this.cachedSize.Width = Math.Max(this.MinimumSize.Width, this.cachedSize.Width);
        this.cachedSize.Height = Math.Max(this.MinimumSize.Height, this.cachedSize.Height);
        this.sizeInvalidated = false;
      }
      // When AutoSizeMode is None, or the cached size is empty, the caller's proposed size comes
      // back unchanged.
      return this.AutoSizeMode == LabelAutoSizeMode.None || !(this.cachedSize != Size.Empty) ? proposedSize : this.cachedSize;
    }
  }
}
