/*
 * Shows an enlarged preview of the compared text as a hover hint next to the difference map panel.
 * On a mouse move over the map, the editor screenshot is rendered if none is cached, with changed
 * blocks from both result sets drawn over it. A slice near the pointer's mapped position is then
 * cropped and shown in a tooltip, and the map panel is repainted with a translucent band marking
 * the previewed lines. The cached screenshot and crop live in a nested render state and are
 * discarded when the text, the "Text" options or the colors change, so the next mouse move
 * rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CompareHosts;
using Devart.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace CompareMapHints
{

  internal class DiffMapCompareUnit : CompareUnit
  {

    /// <summary>
    /// Holds the hint colors, the cached scroll bar control and two owned bitmaps: the full
    /// rendered map and the current cropped hint. A null map bitmap is the signal that
    /// MapPanelMouseMove must call RenderMap again.
    /// </summary>
    private class MapRenderState : IDisposable
    {
      private Color backColor;

      private Color borderColor;

      private Color highlightColor;

      private Control scrollBarControl;

      private Bitmap mapBitmap;

      private Bitmap hintBitmap;

      private int padding;

      private int lineCount;

      /// <summary>
      /// Height in map-panel pixels of one editor line, computed by RenderMap; it sizes the
      /// highlight band and offsets the tooltip upward.
      /// </summary>
      private int hintLineHeight;

      public Color GetBackColor()
      {
        return backColor;
      }

      public void SetBackColor(Color s)
      {
        backColor = s;
      }

      public Color GetBorderColor()
      {
        return borderColor;
      }

      public void SetBorderColor(Color s)
      {
        borderColor = s;
      }

      public Color GetHighlightColor()
      {
        return highlightColor;
      }

      public void SetHighlightColor(Color s)
      {
        highlightColor = s;
      }

      public Control GetScrollBarControl()
      {
        return scrollBarControl;
      }

      public void SetScrollBarControl(Control s)
      {
        scrollBarControl = s;
      }

      public Bitmap GetMapBitmap()
      {
        return mapBitmap;
      }

      public void SetMapBitmap(Bitmap s)
      {
        mapBitmap = s;
      }

      public Bitmap GetHintBitmap()
      {
        return hintBitmap;
      }

      public void SetHintBitmap(Bitmap s)
      {
        hintBitmap = s;
      }

      public int GetPadding()
      {
        return padding;
      }

      public void SetPadding(int s)
      {
        padding = s;
      }

      public int GetLineCount()
      {
        return lineCount;
      }

      public void SetLineCount(int s)
      {
        lineCount = s;
      }

      public int GetHintLineHeight()
      {
        return hintLineHeight;
      }

      public void SetHintLineHeight(int s)
      {
        hintLineHeight = s;
      }

      public void Dispose()
      {
        ClearImages();
      }

      /// <summary>
      /// Each bitmap is disposed and then nulled. Nulling the hint also forces the next mouse move
      /// to crop again even if the offset is unchanged.
      /// </summary>
      public void ClearImages()
      {
        if (GetMapBitmap() != null)
        {
          GetMapBitmap().Dispose();
          SetMapBitmap(null);
        }

        if (GetHintBitmap() != null)
        {
          GetHintBitmap().Dispose();
          SetHintBitmap(null);
        }
      }
    }

    private CompareHost compareHost;

    private ILanguageService languageService;

    private ToolTipController toolTipController;

    private MapRenderState renderState;

    /// <summary>
    /// Pixels of border space around the image inside the tooltip, applied on each side.
    /// </summary>
    private readonly int hintPadding = 4;

    /// <summary>
    /// Number of editor lines shown in the preview and covered by the highlight band.
    /// </summary>
    private readonly int hintLineCount = 5;

    /// <summary>
    /// Stays at -1 until the first hint is shown; after that it holds the offset used for the
    /// current crop.
    /// </summary>
    private int lastHintOffset = -1;

    public event EventHandler EditorChanged;

    public DiffMapCompareUnit(IocServiceProvider s, TextCompareControl y, HostPanel z, ILanguageService aa)
      : base(s, y, z)
    {
      languageService = aa;
      renderState = new MapRenderState();
      renderState.SetPadding(hintPadding);
      renderState.SetLineCount(hintLineCount);
      toolTipController = new ToolTipController();
      toolTipController.CalcSize += ToolTipCalcSize;
      toolTipController.CustomDraw += ToolTipCustomDraw;
      toolTipController.ShowShadow = true;
      // The maximum delay keeps the hint up until MapPanelMouseLeave hides it.
      toolTipController.AutoPopDelay = int.MaxValue;
      base.MapPanel.MouseMove += MapPanelMouseMove;
      base.MapPanel.MouseLeave += MapPanelMouseLeave;
      base.MapPanel.Paint += MapPanelPaint;
      base.TextChanged += HandleTextChanged;
      ServiceManager.Options.OptionsChanged += HandleOptionsChanged;
    }

    public override int InitialLine => 0;

    /// <summary>
    /// The options handler is detached only while the option service is loaded. The bitmaps are
    /// released before the base unit is disposed.
    /// </summary>
    public override void Dispose()
    {
      if (toolTipController != null)
      {
        toolTipController.Dispose();
        toolTipController = null;
      }

      if (renderState != null)
      {
        renderState.Dispose();
        renderState = null;
      }

      if (ServiceManager.IsServiceLoaded<IOptionService>())
      {
        ServiceManager.Options.OptionsChanged -= HandleOptionsChanged;
      }

      base.Dispose();
    }

    /// <summary>
    /// Dropping the cached images makes the next mouse move render the map from the new text.
    /// </summary>
    private void HandleTextChanged(object s, EventArgs y)
    {
      renderState.ClearImages();
    }

    /// <summary>
    /// Depth-first search: each child is tested for a vertical IScrollBar before its own children
    /// are searched. The first match wins, and null is returned when none is found.
    /// </summary>
    private Control FindVerticalScrollBar(Control s)
    {
      foreach (Control current in s.Controls)
      {
        IScrollBar scrollBar = current as IScrollBar;
        if (scrollBar != null && scrollBar.ScrollBarType == ScrollBarType.Vertical)
        {
          return current;
        }

        Control control = FindVerticalScrollBar(current);
        if (control != null)
        {
          return control;
        }
      }

      return null;
    }

    /// <summary>
    /// Both result containers add bounds to one shared list, so the second call to
    /// CollectBlockBounds sorts the merged bounds before they are drawn. The scroll bar is looked
    /// up only until it has been found once.
    /// </summary>
    private void RenderMap()
    {
      renderState.SetMapBitmap(base.Editor.GetScreenshot());
      using (Graphics graphics = Graphics.FromImage(renderState.GetMapBitmap()))
      {
        List<CompareUnit.BlockBound> list = new List<CompareUnit.BlockBound>();
        GdiPlusEditorRenderer renderer = new GdiPlusEditorRenderer(base.Editor, graphics);
        CollectBlockBounds(renderer, base.RightResultsContainer.Results, list);
        CollectBlockBounds(renderer, base.LeftResultsContainer.Results, list);
        DrawChangedBlocks(renderer, list);
      }

      // Scales one editor line to map pixels. For example, MapHeight 400, line height 16 and
      // bitmap height 1600 give 400*16/1600 = 4. Multiplying before the integer division keeps the
      // result from truncating early.
      renderState.SetHintLineHeight(base.MapParams.MapHeight * (int) base.Editor.GetLineHeight() / renderState.GetMapBitmap().Height);
      if (renderState.GetScrollBarControl() == null)
      {
        renderState.SetScrollBarControl(FindVerticalScrollBar(HostPanel));
      }
    }

    /// <summary>
    /// Maps the pointer's Y on the map to a Y in the full bitmap, snaps it down to a whole line and
    /// then moves it one line further down. Example: pointer 110, TopPoint 10, bitmap 1600,
    /// MapHeight 400 gives 100*4 = 400, which snaps to 400 with 16-pixel lines and becomes 416. If
    /// fewer than aa rows remain below the offset, it is pulled up so the preview ends at the
    /// bitmap bottom; for instance, 1580 with aa 80 becomes 1520. Otherwise a negative result
    /// becomes 0.
    /// </summary>
    private int CalcHintOffset(Point s, int y, int z, int aa, int ab)
    {
      double num = s.Y - base.MapParams.TopPoint;
      double num2 = (double) y / base.MapParams.MapHeight;
      int num3 = (int) (num * num2);
      num3 = num3 / ab * ab;
      if (num3 > 0)
      {
        num3 += ab;
      }

      if (y - num3 < aa)
      {
        num3 = y - aa;
      }
      else if (num3 < 0)
      {
        num3 = 0;
      }

      return num3;
    }

    /// <summary>
    /// Copies the band of rows y to y+aa, columns 0 to z, into a new bitmap. The caller owns the
    /// result and must dispose it.
    /// </summary>
    private Bitmap CropBitmap(Bitmap s, int y, int z, int aa)
    {
      Bitmap result = new Bitmap(z, aa);
      using (Graphics graphics = Graphics.FromImage(result))
      {
        graphics.DrawImage(s, new Rectangle(0, 0, z, aa), new Rectangle(0, y, z, aa), GraphicsUnit.Pixel);
      }

      return result;
    }

    /// <summary>
    /// Adds a Start and an End bound for each visited block. The list is sorted by coordinate only
    /// when it already held bounds and this call added more, so a single result set keeps the
    /// visiting order.
    /// </summary>
    private void CollectBlockBounds(IDiffEditorRenderer s, IComparedBlocks y, List<CompareUnit.BlockBound> blockBounds)
    {
      int count = blockBounds.Count;
      VisitVisibleBlocks(y, AddBounds);
      if (count > 0 && blockBounds.Count > count)
      {
        blockBounds.Sort(CompareCoords);
      }

      void AddBounds(IComparedBlock block, BlockCoords coords)
      {
        ComparisonState state = block.Result.State;
        blockBounds.Add(new CompareUnit.BlockBound(coords.Y1, state, false, false, CompareUnit.BlockBoundType.Start));
        blockBounds.Add(new CompareUnit.BlockBound(coords.Y2, state, false, false, CompareUnit.BlockBoundType.End));
      }

      int CompareCoords(CompareUnit.BlockBound block1, CompareUnit.BlockBound block2)
      {
        int coord = block1.Coord;
        return coord.CompareTo(block2.Coord);
      }
    }

    /// <summary>
    /// Visits nothing when differences are hidden, comparison is not allowed for this unit, or the
    /// set is empty. Iteration starts at the block at the top line and stops at the first block
    /// starting at or beyond the bitmap height plus one line. num3 holds the bottom of the last
    /// visited block. It starts at -2 so the first block is never treated as overlapping.
    /// </summary>
    private void VisitVisibleBlocks(IComparedBlocks s, CompareUnit.BlockVisitMethod y)
    {
      if (!base.CompareControl.ShowDifferences || !base.CompareControl.IsCompareAllowed(this))
      {
        return;
      }

      if (s.Count == 0)
      {
        return;
      }

      double lineHeight = base.Editor.GetLineHeight();
      double num = renderState.GetMapBitmap().Height;
      num += lineHeight;
      int num2 = s.GetBlockIndexByLine(base.GetLineIndexByYCoordinate(0));
      if (num2 < 0)
      {
        num2 = 0;
      }

      // Steps back one block when the previous block ends on the line where this one starts, so a
      // block touching the top edge is still drawn.
      if (num2 > 0 && s[num2 - 1].Scope.EndLine == s[num2].Scope.StartLine)
      {
        num2--;
      }

      int num3 = -2;
      for (int i = num2; i < s.Count; i++)
      {
        IComparedBlock comparedBlock = s[i];
        BlockCoords blockCoords = new BlockCoords(comparedBlock.Scope.StartLine * (int) lineHeight, comparedBlock.Scope.EndLine * (int) lineHeight);
        if ((double) blockCoords.Y1 >= num)
        {
          break;
        }

        // Unmodified blocks are skipped without moving num3, so they never trim later blocks.
        if (comparedBlock.Result.State == ComparisonState.NotModified)
        {
          continue;
        }

        // A block lying wholly above the previous bottom makes the loop jump to the block at that
        // bottom line. The loop ends if that jump would not move forward, which prevents
        // revisiting. A block that only partly overlaps is trimmed to start at the previous
        // bottom.
        if (blockCoords.Y1 < num3)
        {
          if (blockCoords.Y2 <= num3)
          {
            int blockIndexByLine = s.GetBlockIndexByLine(base.GetLineIndexByYCoordinate(num3));
            if (blockIndexByLine <= i)
            {
              break;
            }

            i = blockIndexByLine - 1;
            continue;
          }

          if (num3 >= 0)
          {
            blockCoords = new BlockCoords(num3, blockCoords.Y2);
          }
        }

        num3 = blockCoords.Y2;
        y(comparedBlock, blockCoords);
      }
    }

    /// <summary>
    /// The tooltip is sized to the image plus padding on both sides; for example, a 300x80 image
    /// gives 308x88.
    /// </summary>
    private void ToolTipCalcSize(object s, ToolTipControllerCalcSizeEventArgs y)
    {
      y.Size = new Size(y.ShowInfo.ToolTipImage.Size.Width + hintPadding * 2, y.ShowInfo.ToolTipImage.Size.Height + hintPadding * 2);
    }

    /// <summary>
    /// The border is drawn one pixel smaller than the bounds so its right and bottom edges stay
    /// inside the area. Setting Handled stops the default tooltip drawing.
    /// </summary>
    private void ToolTipCustomDraw(object s, ToolTipControllerCustomDrawEventArgs y)
    {
      Image toolTipImage = y.ShowInfo.ToolTipImage;
      y.Cache.Graphics.Clear(renderState.GetBackColor());
      y.Cache.Graphics.DrawRectangle(y.Cache.GetPen(renderState.GetBorderColor()), new Rectangle(y.Bounds.Location, new Size(y.Bounds.Width - 1, y.Bounds.Height - 1)));
      y.Cache.Graphics.DrawImage(toolTipImage, new Point(hintPadding, hintPadding));
      y.Handled = true;
    }

    /// <summary>
    /// The band is drawn only while a map bitmap exists and the cursor is within the panel. It is
    /// clamped to the map bottom first and then kept below TopPoint. Example: hint line height 4
    /// and 5 lines give a 20-pixel band; a cursor at 398 with MapHeight 400 gives top 394, which is
    /// moved up to 380.
    /// </summary>
    private void MapPanelPaint(object s, PaintEventArgs y)
    {
      if (renderState.GetMapBitmap() == null)
      {
        return;
      }

      Point point = base.MapPanel.PointToClient(Cursor.Position);
      if (point.X < 0 || point.Y < 0 || point.X > base.MapPanel.Width || point.Y > base.MapPanel.Height)
      {
        return;
      }

      using (SolidBrush brush = new SolidBrush(Color.FromArgb(150, renderState.GetHighlightColor())))
      {
        using (Pen pen = new Pen(renderState.GetBorderColor()))
        {
          int highlightTop = base.MapPanel.PointToClient(Cursor.Position).Y - renderState.GetHintLineHeight();
          int highlightHeight = renderState.GetHintLineHeight() * renderState.GetLineCount();
          if (highlightTop < 0)
          {
            highlightTop = 0;
          }
          else if (highlightTop + highlightHeight > base.MapParams.MapHeight)
          {
            highlightTop = base.MapParams.MapHeight - highlightHeight;
          }

          if (highlightTop < base.MapParams.TopPoint)
          {
            highlightTop = base.MapParams.TopPoint;
          }

          Rectangle rect = new Rectangle(0, highlightTop, base.MapPanel.Width - 1, highlightHeight - 1);
          y.Graphics.FillRectangle(brush, rect);
          y.Graphics.DrawRectangle(pen, rect);
        }
      }
    }

    /// <summary>
    /// Repainting after the cursor leaves makes MapPanelPaint skip the band.
    /// </summary>
    private void MapPanelMouseLeave(object s, EventArgs y)
    {
      toolTipController.HideHint();
      base.MapPanel.Invalidate();
    }

    /// <summary>
    /// The preview is shown only when the map parameters are valid, the editor cannot scroll
    /// further, at least one result exists, and the preview height fits the host panel. The preview
    /// width is 75% of the host panel rounded up, so 401 gives 301.
    /// </summary>
    private void MapPanelMouseMove(object s, MouseEventArgs y)
    {
      bool noResults = base.RightResultsContainer.Results.Count == 0 && base.LeftResultsContainer.Results.Count == 0;
      base.Editor.GetScrollInfo(vertical: true, out var _, out var current, out var _, out var max);
      bool canScroll = current < max;
      int previewHeight = (int) base.Editor.GetLineHeight() * renderState.GetLineCount();
      int previewWidth = (int) Math.Ceiling(HostPanel.Width * 0.75);
      if (!base.MapParams.IsValid || canScroll || noResults || previewHeight > HostPanel.Height)
      {
        return;
      }

      if (renderState.GetMapBitmap() == null)
      {
        RenderMap();
      }

      int hintOffset = CalcHintOffset(new Point(y.X, y.Y), renderState.GetMapBitmap().Height, previewWidth, previewHeight, (int) base.Editor.GetLineHeight());
      // Crop again only when the offset changed or the cached crop was cleared. The previous hint
      // bitmap is disposed before it is replaced.
      if (hintOffset != lastHintOffset || renderState.GetHintBitmap() == null)
      {
        renderState.GetHintBitmap()?.Dispose();
        renderState.SetHintBitmap(CropBitmap(renderState.GetMapBitmap(), hintOffset, previewWidth, previewHeight));
      }

      ToolTipControllerShowEventArgs showInfo = new ToolTipControllerShowEventArgs();
      showInfo.Rounded = false;
      showInfo.ToolTipLocation = ToolTipLocation.Fixed;
      showInfo.ToolTipType = ToolTipType.Standard;
      showInfo.ToolTipImage = renderState.GetHintBitmap();
      // The tooltip text comes from the current hint bitmap, so each new crop yields a new text
      // value.
      showInfo.ToolTip = renderState.GetHintBitmap().GetHashCode().ToString();
      showInfo.SelectedObject = renderState.GetHintBitmap();
      Point position = Cursor.Position;
      // Cursor.Position is in screen coordinates; the hint is raised by TopPoint and one hint
      // line.
      int y2 = Cursor.Position.Y - base.MapParams.TopPoint - renderState.GetHintLineHeight();
      int paddedMargin = hintPadding * 2;
      Point point = HostPanel.PointToScreen(Point.Empty);
      if (renderState.GetScrollBarControl() != null)
      {
        // With a scroll bar found, the hint sits just right of the map and scroll bar when the
        // scroll bar is on the left. Otherwise it sits left of them, with the hint width and
        // padding taken off. Without a scroll bar, the hint stays at the cursor position.
        position = ((!IsVerticalScrollBarInLeft) ? new Point(point.X + HostPanel.Width - (base.MapPanel.Width + renderState.GetScrollBarControl().Width + renderState.GetHintBitmap().Width + paddedMargin), y2) : new Point(point.X + base.MapPanel.Width + renderState.GetScrollBarControl().Width, y2));
      }

      // Keeps the whole tooltip, padding included, vertically inside the host panel's screen
      // bounds.
      if (position.Y < point.Y)
      {
        position.Y = point.Y;
      }
      else if (position.Y + renderState.GetHintBitmap().Height + paddedMargin > point.Y + HostPanel.Height)
      {
        position.Y = point.Y + HostPanel.Height - renderState.GetHintBitmap().Height - paddedMargin;
      }

      lastHintOffset = hintOffset;
      toolTipController.ShowHint(showInfo, position);
      base.MapPanel.Invalidate();
    }

    /// <summary>
    /// Only changes in the "Text" option group discard the cached images.
    /// </summary>
    private void HandleOptionsChanged(object s, OptionsChangedEventArgs y)
    {
      if (y.OptionGroupId == "Text")
      {
        renderState.ClearImages();
      }
    }

    /// <summary>
    /// Colors change only when a ColorProvider can be resolved. The images are cleared so the next
    /// hint is rebuilt; no repaint is requested here.
    /// </summary>
    public void ApplyColors()
    {
      if (base.ServiceProvider.CanResolve(typeof(ColorProvider)))
      {
        ColorProvider colorProvider = base.ServiceProvider.Resolve<ColorProvider>();
        renderState.SetBackColor(colorProvider.GetColor(ColorIndex.Background));
        renderState.SetBorderColor(colorProvider.GetColor(ColorIndex.Foreground));
        renderState.SetHighlightColor(colorProvider.GetColor(ColorIndex.ContrastForeground));
        renderState.ClearImages();
      }
    }

    /// <summary>
    /// The host is created on first request and the same instance is returned afterward.
    /// </summary>
    protected override IComparableHost CreateComparableHost()
    {
      if (compareHost == null)
      {
        compareHost = new CompareHost(languageService);
      }

      return compareHost;
    }

    /// <summary>
    /// Subscribers to EditorChanged are notified before the base handling runs.
    /// </summary>
    protected override void OnEditorChanged()
    {
      if (EditorChanged != null)
      {
        EditorChanged(this, EventArgs.Empty);
      }

      base.OnEditorChanged();
    }
  }

}
