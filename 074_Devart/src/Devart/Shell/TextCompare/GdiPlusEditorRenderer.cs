/*
 * Paints diff blocks, moved blocks, merge buttons and selection lines onto one GDI+ Graphics,
 * taking pens and brushes from the shared GdiPlusDiffPalette instance. Block shapes span from x 0
 * to the editor's client width, which is read once when the renderer is built. Button images come
 * from a strip loaded lazily from an embedded resource and shared by all renderers.
 */
namespace Devart.Shell.TextCompare
{
  #region Using Directives

  using System.Drawing;
  using System.Drawing.Drawing2D;
  using Devart.Shell.Compare;
  using System.Runtime.CompilerServices;

  #endregion

  /// <summary>
  /// Defines the editor rendered using GDI+.
  /// </summary>
  public class GdiPlusEditorRenderer: IDiffEditorRenderer
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GdiPlusEditorRenderer(ITextEditor textEditor, Graphics graphics)
    {
      // The editor must also implement IPropertyProvider and return a Size for ClientSize, or a
      // cast throws; a later resize is not seen by this instance.
      clientWidth = ((Size) ((IPropertyProvider) textEditor).GetProperty("ClientSize")).Width;
      this.graphics = graphics;
    }

    #endregion

    #region Static Methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void CheckMergeImageStrip()
    {
      if (mergeImageStrip == null)
      {
        mergeImageStrip = new ImageStrip(EditorRendererUtils.GetMergeBitmapsStream(),
          EditorRendererUtils.MergeButtonWidth, EditorRendererUtils.MergeButtonHeight);
      }
    }


    #endregion

    #region Interface Methods

    /// <summary>
    /// Draws a block with the specified attributes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock,
      bool isMergedBlock, bool isShowModifiedBlocks)
    {
      GdiPlusDiffPalette palette = GdiPlusDiffPalette.Instance;
      // in order to draw conflict block we should use conflict border pen
      Pen borderPen = isConflicted ? palette.ConflictBorderPen : palette.BorderPen;
      // Modified and conflicted blocks get lines at top and bottom; other blocks get a line only
      // when they have zero height. With y1 = 10, y2 = 30 and Modified, lines are drawn at 10 and
      // 30 around a fill 20 high. With y1 = y2 = 10 and AddedLeft, only the line at 10 is drawn.
      bool drawAll = state == ComparisonState.Modified || isConflicted;

      if (drawAll || y1 == y2)
      {
        DrawHelper.SafeDrawLine(graphics, borderPen,
          0, y1, clientWidth, y1);
      }

      if (y1 != y2)
      {
        DrawHelper.SafeFillRectangle(graphics,
          palette.GetBlockBrush(state, isActiveBlock, isMergedBlock, isShowModifiedBlocks),
          new Rectangle(0, y1, clientWidth, y2 - y1));

        if (drawAll)
        {
          DrawHelper.SafeDrawLine(graphics, borderPen, 0, y2, clientWidth, y2);
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DrawMovedBlock(int y1, int y2)
    {
      if (y1 != y2)
      {
        DrawHelper.SafeFillRectangle(graphics,
          GdiPlusDiffPalette.Instance.MovedBlockBrush, new Rectangle(0, y1, clientWidth, y2 - y1));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DrawButton(SyncMode syncMode, MergeButtonState buttonState, bool isSource, int x, int y)
    {
      CheckMergeImageStrip();
      // With MergeFocus cleared, a sync mode value of 1, button state 2 and the non-source side
      // give strip index 1 * 6 + 2 + 3 = 11.
      DrawHelper.SafeDrawImageUnscaled(graphics, mergeImageStrip[EditorRendererUtils.
        GetMergeBitmapIndex(syncMode, buttonState, isSource)], x, y);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DrawSelectionLine(int x, int y1, int y2)
    {
      Pen linePen = GdiPlusDiffPalette.Instance.SelectionLinePen;
      // Centering the 6-wide pen makes the line straddle x; the setting stays on the palette's
      // shared pen.
      linePen.Alignment = PenAlignment.Center;
      DrawHelper.SafeDrawLine(graphics, linePen, x, y1, x, y2);
    }

    #endregion

    #region Private Fields

    private static ImageStrip mergeImageStrip;
    private readonly int clientWidth;
    private readonly Graphics graphics;

    #endregion
  }
}
