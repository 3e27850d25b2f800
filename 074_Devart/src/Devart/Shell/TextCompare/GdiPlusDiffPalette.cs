/*
 * Supplies GDI+ pens and solid brushes to the generic palette and exposes one shared instance that
 * the renderer draws with. Besides the inherited pens, it builds two dotted pens from the border
 * colors. Its clear overrides dispose those dotted pens together with the base pens, so a border
 * color change rebuilds both the solid and the dotted versions.
 */
namespace Devart.Shell.TextCompare
{
  #region Using Directives

  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Runtime.CompilerServices;
  using Devart.Shell.Compare;

  #endregion

  /// <summary>
  /// Defines the palette for drawing with GDI+ <see cref="Graphics"/> type.
  /// </summary>
  public sealed class GdiPlusDiffPalette: DiffPalette<Pen, Brush>
  {
    #region Static Fields

    /// <summary>
    /// Gets a <see cref="GdiPlusDiffPalette"/> instance.
    /// </summary>
    public static readonly GdiPlusDiffPalette Instance = new GdiPlusDiffPalette();

    #endregion

    #region Pens

    /// <summary>
    /// Gets the pen for painting a dotted line.
    /// </summary>
    public Pen BreakedLinkPen
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (breakedLinkPen == null)
        {
          breakedLinkPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.LinkNotCoveredBorder), 1);
          // GDI+ measures dash pattern entries in multiples of the pen width, so at width 1 this
          // draws a 1-pixel dash followed by a 2-pixel gap.
          breakedLinkPen.DashPattern = new[] {(float) 1, 2};
        }
        return breakedLinkPen;
      }
    }

    /// <summary>
    /// Gets the pen for painting a dotted line used for conflicts.
    /// </summary>
    public Pen BreakedConflictLinkPen
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (breakedConflictLinkPen == null)
        {
          breakedConflictLinkPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.ConflictLinkNotCoveredBorder), 1);
          breakedConflictLinkPen.DashPattern = new[] {(float) 1, 2};
        }
        return breakedConflictLinkPen;
      }
    }

    #endregion

    #region Overriden Methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Brush CreateBrush(Color color)
    {
      return new SolidBrush(color);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Pen CreatePen(Color color, int width)
    {
      return new Pen(color, width);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void ClearBorderPens()
    {
      // Runs when LinkNotCoveredBorder changes. The base method clears the solid pen, and the
      // dotted pen that shares this color is disposed and reset here so its getter recreates it.
      base.ClearBorderPens();
      if (breakedLinkPen != null)
        breakedLinkPen.Dispose();
      breakedLinkPen = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void ClearConflictBorderPens()
    {
      base.ClearConflictBorderPens();
      if (breakedConflictLinkPen != null)
        breakedConflictLinkPen.Dispose();
      breakedConflictLinkPen = null;
    }

    #endregion // Overriden Methods

    #region Private Fields

    private Pen breakedLinkPen;
    private Pen breakedConflictLinkPen;

    #endregion
  }
}
