/*
 * Shows a magnified preview of the editor when the pointer hovers over a narrow map panel. On the
 * first qualifying mouse move it screenshots the editor, paints change-block markers onto it and
 * caches the result in a RenderCache. Each later move cuts a strip from that screenshot at a
 * height proportional to the pointer and shows it in a fixed-position tooltip, while the map panel
 * paints a translucent rectangle under the pointer. Text edits, "Text" option changes and
 * RefreshColors release the cached bitmaps, so the next move rebuilds them. Colors stay at their
 * default values until RefreshColors succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devart.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.LanguageService;

using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DiffMap {
  internal class MapOverviewUnit : CompareUnit {
    private ComparableHost comparableHost;
    private ILanguageService languageService;
    private ToolTipController tooltipController;
    private RenderCache renderCache;

    /// <summary>
    /// Event wiring is done here and undone only partly in Dispose: the options subscription is
    /// removed there, and the other handlers live on this unit's own panels.
    /// </summary>
    public MapOverviewUnit(
      IocServiceProvider serviceProvider,
      TextCompareControl textCompareControl,
      HostPanel hostPanel,
      ILanguageService languageService) : base(serviceProvider, textCompareControl, hostPanel) {
      this.languageService = languageService;
      this.renderCache = new RenderCache();
      // mapMargin and mapScale already hold 4 and 5 here, because C# runs field initializers
      // before the base constructor and this body.
      this.renderCache.SetMargin(this.mapMargin);
      this.renderCache.SetScale(this.mapScale);

      ToolTipController tooltipController = new ToolTipController();
      tooltipController.CalcSize += this.TooltipControllerCalcSize;
      tooltipController.CustomDraw += this.TooltipControllerCustomDraw;
      tooltipController.ShowShadow = true;
      // With the longest delay the hint never times out on its own; MapPanelMouseLeave is what
      // hides it.
      tooltipController.AutoPopDelay = Int32.MaxValue;
      this.tooltipController = tooltipController;

      this.MapPanel.MouseMove += this.MapPanelMouseMove;
      this.MapPanel.MouseLeave += this.MapPanelMouseLeave;
      this.MapPanel.Paint += this.MapPanelPaint;
      // A text change makes the cached screenshot stale, so dropping it forces CreateImage on the
      // next hover.
      this.TextChanged += this.HTMLCompareUnitTextChanged;
      ServiceManager.Options.OptionsChanged += this.OptionsChanged;
    }

    public event EventHandler EditorChanged;

    private readonly int mapMargin = 4;
    private readonly int mapScale = 5;
    /// <summary>
    /// Holds the strip offset last shown, so MouseMove cuts a new hint bitmap only when the offset
    /// changes.
    /// </summary>
    private int lastTooltipMapPos = -1;

    public override int InitialLine {
      get { return 0; }
    }

    /// <summary>
    /// Each released field is set to null, so a second Dispose skips it. The options handler is
    /// detached only while the option service is still loaded.
    /// </summary>
    public override void Dispose() {
      if (this.tooltipController != null) {
        this.tooltipController.Dispose();
        this.tooltipController = null;
      }
      if (this.renderCache != null) {
        this.renderCache.Dispose();
        this.renderCache = null;
      }
      if (ServiceManager.IsServiceLoaded<IOptionService>()) {
        ServiceManager.Options.OptionsChanged -= this.OptionsChanged;
      }
      base.Dispose();
    }

    void HTMLCompareUnitTextChanged(object sender, EventArgs e) {
      this.renderCache.ReleaseBitmaps();
    }

    /// <summary>
    /// Searches depth-first and tests each child before descending into it. It returns the first
    /// vertical IScrollBar control it finds, or null when there is none.
    /// </summary>
    private Control FindVerticalScrollBar(Control control) {
      foreach (Control child in control.Controls) {
        var scrollbar = child as IScrollBar;
        if (scrollbar != null && scrollbar.ScrollBarType == ScrollBarType.Vertical) {
          return child;
        }

        var result = this.FindVerticalScrollBar(child);
        if (result != null) {
          return result;
        }
      }

      return null;
    }

    /// <summary>
    /// The right results are collected before the left ones into one list, so the second
    /// InitBlockBoundsByBlocks call is the one that sorts it. Integer math gives lineCount; for
    /// example, map height 400, line height 16 and image height 800 give 400*16/800 = 8. The scroll
    /// bar is looked up only once, because ReleaseBitmaps never clears it.
    /// </summary>
    private void CreateImage() {
      this.renderCache.SetEditorImage(this.Editor.GetScreenshot());
      using (Graphics graphics = Graphics.FromImage(this.renderCache.GetEditorImage())) {
        List<BlockBound> blockBounds = new List<BlockBound>();
        GdiPlusEditorRenderer renderer = new GdiPlusEditorRenderer(this.Editor, graphics);
        this.InitBlockBoundsByBlocks(renderer, this.RightResultsContainer.Results, blockBounds);
        this.InitBlockBoundsByBlocks(renderer, this.LeftResultsContainer.Results, blockBounds);
        this.DrawChangedBlocks(renderer, blockBounds);
      }

      this.renderCache.SetLineCount(this.MapParams.MapHeight * (int)this.Editor.GetLineHeight() / this.renderCache.GetEditorImage().Height);

      if (this.renderCache.GetScrollBar() == null) {
        this.renderCache.SetScrollBar(this.FindVerticalScrollBar(this.HostPanel));
      }
    }

    /// <summary>
    /// Scales the pointer's offset below TopPoint from map pixels to screenshot pixels, rounds down
    /// to a whole line, then moves one line further when the result is positive. For example,
    /// offset 100, image 800, map 400 and line height 16 give 200, then 192, then 208. The result
    /// is pulled up so the strip fits above the image bottom, or raised to 0 if it is negative.
    /// </summary>
    private int GetMapPos(Point point, int mapHeight, int tooltipWidth, int tooltipHeight, int lineHeight) {
      double range = point.Y - this.MapParams.TopPoint;
      double sr = (double)mapHeight / this.MapParams.MapHeight;
      int pos = (int)(range * sr);
      pos = (pos / lineHeight) * lineHeight;
      if (pos > 0) {
        pos += lineHeight;
      }

      if ((mapHeight - pos) < tooltipHeight)
        pos = mapHeight - tooltipHeight;
      else if (pos < 0)
        pos = 0;

      return pos;
    }

    /// <summary>
    /// Copies a cutWidth by cutHeight block whose top edge is at cutBottom in the source. The
    /// caller owns and must dispose the new bitmap.
    /// </summary>
    private Bitmap CutBitmap(Bitmap source, int cutBottom, int cutWidth, int cutHeight) {
      Bitmap map = new Bitmap(cutWidth, cutHeight);
      using (Graphics graphics = Graphics.FromImage(map)) {
        Rectangle sourceRectangle = new Rectangle(0, cutBottom, cutWidth, cutHeight);
        Rectangle destinationRectangle = new Rectangle(0, 0, cutWidth, cutHeight);
        graphics.DrawImage(source, destinationRectangle, sourceRectangle, GraphicsUnit.Pixel);
      }

      return map;
    }

    /// <summary>
    /// Each block adds a Start bound at Y1 and a Finish bound at Y2. Sorting by coordinate happens
    /// only when the list already held bounds and this call added more, which merges two ascending
    /// runs.
    /// </summary>
    private void InitBlockBoundsByBlocks(IDiffEditorRenderer renderer, IComparedBlocks blocks, List<BlockBound> blockBounds) {
      int count = blockBounds.Count;
      this.EnumBlocks(blocks, delegate (IComparedBlock block, BlockCoords coords) {
        ComparisonState state = block.Result.State;
        blockBounds.Add(new BlockBound(coords.Y1, state, false, false, BlockBoundType.Start));
        blockBounds.Add(new BlockBound(coords.Y2, state, false, false, BlockBoundType.Finish));
      });
      if (count > 0 && blockBounds.Count > count) {
        blockBounds.Sort(delegate (BlockBound b1, BlockBound b2) { return b1.Coord.CompareTo(b2.Coord); });
      }
    }

    /// <summary>
    /// Nothing is visited when differences are hidden, comparison is disallowed or there are no
    /// blocks.
    /// </summary>
    private void EnumBlocks(IComparedBlocks blocks, BlockVisitMethod func) {
      if (!this.CompareControl.ShowDifferences || !this.CompareControl.IsCompareAllowed(this))
        return;
      if (blocks.Count == 0)
        return;

      double lineHeight = this.Editor.GetLineHeight();
      double imgHeight = this.renderCache.GetEditorImage().Height;
      // One extra line lets a block that starts on the partly visible last line still be visited.
      imgHeight += lineHeight;

      int topIndex = blocks.GetBlockIndexByLine(GetLineIndexByYCoordinate(0));
      if (topIndex < 0)
        topIndex = 0;
      // Steps back one block when the previous block ends on the line where the top block starts,
      // so the adjoining block is also drawn.
      if (topIndex > 0 && blocks[topIndex - 1].Scope.EndLine == blocks[topIndex].Scope.StartLine)
        --topIndex;

      // -2 lies below any real coordinate, so the first block never counts as overlapping.
      int oldY2 = -2;
      for (int i = topIndex; i < blocks.Count; i++) {
        IComparedBlock block = blocks[i];
        BlockCoords blockCoords = new BlockCoords(block.Scope.StartLine * (int)lineHeight, block.Scope.EndLine * (int)lineHeight);
        if (blockCoords.Y1 >= imgHeight)
          break;

        ComparisonState diffKind = block.Result.State;
        if (diffKind != ComparisonState.SpecialPadding) {
          // Overlaps with the previous visited block are handled in two ways. A block inside it,
          // such as 32..40 after 0..48, jumps ahead to the block at line oldY2 and stops if that
          // is not further on. A block that sticks out, such as 32..80, is clipped to 48..80.
          if (blockCoords.Y1 < oldY2) {
            if (blockCoords.Y2 <= oldY2) {
              int newTopIndex = blocks.GetBlockIndexByLine(this.GetLineIndexByYCoordinate(oldY2));
              if (newTopIndex <= i)
                break;
              i = newTopIndex - 1;
              continue;
            }
            else if (oldY2 >= 0)
              blockCoords = new BlockCoords(oldY2, blockCoords.Y2);
          }
          oldY2 = blockCoords.Y2;
          func(block, blockCoords);
        }
      }
    }

    /// <summary>
    /// Adds the margin on every side; a 300x80 hint becomes a 308x88 tooltip.
    /// </summary>
    private void TooltipControllerCalcSize(object sender, ToolTipControllerCalcSizeEventArgs e) {
      e.Size = new Size(
        e.ShowInfo.ToolTipImage.Size.Width + this.mapMargin * 2,
        e.ShowInfo.ToolTipImage.Size.Height + this.mapMargin * 2);
    }

    private void TooltipControllerCustomDraw(object sender, ToolTipControllerCustomDrawEventArgs e) {
      Image image = e.ShowInfo.ToolTipImage;

      e.Cache.Graphics.Clear(this.renderCache.GetBackColor());

      // The border is one pixel smaller in each direction because DrawRectangle covers width+1 by
      // height+1 pixels.
      e.Cache.Graphics.DrawRectangle(e.Cache.GetPen(this.renderCache.GetPenColor()), new Rectangle(e.Bounds.Location, new Size(e.Bounds.Width - 1, e.Bounds.Height - 1)));
      e.Cache.Graphics.DrawImage(image, new Point(this.mapMargin, this.mapMargin));

      // Handled stops the tooltip controller from drawing its default content over this.
      e.Handled = true;
    }

    /// <summary>
    /// Nothing is drawn before a screenshot exists or while the cursor is outside the panel;
    /// MouseLeave invalidates to rely on that second rule.
    /// </summary>
    private void MapPanelPaint(object sender, PaintEventArgs e) {
      if (this.renderCache.GetEditorImage() == null)
        return;

      Point cl = this.MapPanel.PointToClient(Cursor.Position);
      if (cl.X < 0 || cl.Y < 0 || cl.X > this.MapPanel.Width || cl.Y > this.MapPanel.Height)
        return;

      using (SolidBrush brush = new SolidBrush(Color.FromArgb(150, this.renderCache.GetFillColor()))) {
        using (Pen pen = new Pen(this.renderCache.GetPenColor())) {
          int pointerY = this.MapPanel.PointToClient(Cursor.Position).Y;
          // The rectangle starts lineCount pixels above the pointer and is lineCount*scale tall;
          // with lineCount 8 and scale 5, pointer 100 gives y 92 and height 40. The TopPoint limit
          // is applied last, so it overrides the bottom limit.
          int y = pointerY - this.renderCache.GetLineCount();
          int height = this.renderCache.GetLineCount() * this.renderCache.GetScale();
          if (y < 0) {
            y = 0;
          }
          else if (y + height > this.MapParams.MapHeight) {
            y = this.MapParams.MapHeight - height;
          }
          if (y < this.MapParams.TopPoint) {
            y = this.MapParams.TopPoint;
          }
          Rectangle border = new Rectangle(0, y, this.MapPanel.Width - 1, height - 1);
          e.Graphics.FillRectangle(brush, border);
          e.Graphics.DrawRectangle(pen, border);
        }
      }
    }

    private void MapPanelMouseLeave(object sender, EventArgs e) {
      this.tooltipController.HideHint();
      this.MapPanel.Invalidate();
    }

    private void MapPanelMouseMove(object sender, MouseEventArgs e) {
      // True when both result lists are empty, and in that case no hint is shown.
      bool hasDiff = this.RightResultsContainer.Results.Count == 0 && this.LeftResultsContainer.Results.Count == 0;
      int topRow, bottomRow, screenRows, scrollHeight;
      this.Editor.GetScrollInfo(true, out topRow, out bottomRow, out screenRows, out scrollHeight);
      bool editorScrolling = bottomRow < scrollHeight;
      // The hint is scale lines tall and three quarters of the host width, rounded up; a 401-pixel
      // host gives 301.
      int tooltipHeight = (int)this.Editor.GetLineHeight() * this.renderCache.GetScale();
      int tooltipWidth = (int)Math.Ceiling(this.HostPanel.Width * 0.75);
      if (!this.MapParams.IsValid || editorScrolling || hasDiff || tooltipHeight > this.HostPanel.Height)
        return;

      if (this.renderCache.GetEditorImage() == null) {
        this.CreateImage();
      }
      int mapPos = this.GetMapPos(new Point(e.X, e.Y), this.renderCache.GetEditorImage().Height, tooltipWidth, tooltipHeight, (int)this.Editor.GetLineHeight());
      // The new hint is stored before the old one is disposed, so the cache never holds a disposed
      // bitmap.
      if (mapPos != this.lastTooltipMapPos || this.renderCache.GetHintImage() == null) {
        Bitmap oldHintImage = this.renderCache.GetHintImage();
        this.renderCache.SetHintImage(this.CutBitmap(this.renderCache.GetEditorImage(), mapPos, tooltipWidth, tooltipHeight));
        if (oldHintImage != null) {
          oldHintImage.Dispose();
        }
      }

      ToolTipControllerShowEventArgs info = new ToolTipControllerShowEventArgs();
      info.Rounded = false;
      info.ToolTipLocation = ToolTipLocation.Fixed;
      info.ToolTipType = ToolTipType.Standard;
      info.ToolTipImage = this.renderCache.GetHintImage();
      info.ToolTip = this.renderCache.GetHintImage().GetHashCode().ToString();
      info.SelectedObject = this.renderCache.GetHintImage();
      Point location = Control.MousePosition;
      // This Y is used only when the scroll bar was found; otherwise the hint sits at the mouse
      // position.
      int locationY = Cursor.Position.Y - this.MapParams.TopPoint - this.renderCache.GetLineCount();

      int mapBorderWidth = this.mapMargin * 2;
      Point screenLocation = this.HostPanel.PointToScreen(Point.Empty);

      if (this.renderCache.GetScrollBar() != null) {
        // With the scroll bar on the left, the hint goes just right of the map panel and scroll
        // bar. Otherwise it ends, border included, just left of them at the host's right edge.
        if (this.IsVerticalScrollBarInLeft) {
          location = new Point(screenLocation.X + this.MapPanel.Width + this.renderCache.GetScrollBar().Width, locationY);
        }
        else {
          location = new Point(
             screenLocation.X + this.HostPanel.Width - (this.MapPanel.Width + this.renderCache.GetScrollBar().Width + this.renderCache.GetHintImage().Width + mapBorderWidth),
             locationY);
        }
      }

      // Keeps the hint, border included, inside the host panel's screen bounds vertically.
      if (location.Y < screenLocation.Y) {
        location.Y = screenLocation.Y;
      }
      else if (location.Y + this.renderCache.GetHintImage().Height + mapBorderWidth > screenLocation.Y + this.HostPanel.Height) {
        location.Y = screenLocation.Y + this.HostPanel.Height - this.renderCache.GetHintImage().Height - mapBorderWidth;
      }

      this.lastTooltipMapPos = mapPos;
      this.tooltipController.ShowHint(info, location);
      // Repainting moves the map rectangle to follow the pointer.
      this.MapPanel.Invalidate();
    }

    private void OptionsChanged(object sender, OptionsChangedEventArgs e) {
      // Only the "Text" option group invalidates the screenshot; other groups leave the cache as
      // it is.
      if (e.OptionGroupId == "Text") {
        this.renderCache.ReleaseBitmaps();
      }
    }

    /// <summary>
    /// Does nothing unless a ColorProvider can be resolved. When it succeeds, the bitmaps are
    /// dropped so the next hover rebuilds them with the new colors.
    /// </summary>
    public void RefreshColors() {
      if (this.ServiceProvider.CanResolve(typeof(ColorProvider))) {
        ColorProvider colorProvider = this.ServiceProvider.Resolve<ColorProvider>();
        this.renderCache.SetBackColor(colorProvider.GetColor(ColorIndex.TextBackground));
        this.renderCache.SetPenColor(colorProvider.GetColor(ColorIndex.TextHighlight));
        this.renderCache.SetFillColor(colorProvider.GetColor(ColorIndex.ScrollBar));
        this.renderCache.ReleaseBitmaps();
      }
    }

    /// <summary>
    /// Creates the host on first use and returns that same instance on every later call.
    /// </summary>
    protected override IComparableHost CreateComparableHost() {
      if (this.comparableHost == null) this.comparableHost = new ComparableHost(this.languageService);
      return this.comparableHost;
    }

    /// <summary>
    /// Subscribers to EditorChanged are notified before the base handling runs.
    /// </summary>
    protected override void OnEditorChanged() {
      if (this.EditorChanged != null) {
        this.EditorChanged(this, EventArgs.Empty);
      }
      base.OnEditorChanged();
    }

    /// <summary>
    /// Holds the colors, bitmaps, scroll bar and sizes shared by the painting, tooltip and mouse
    /// handlers. It owns both bitmaps but not the scroll bar control.
    /// </summary>
    private class RenderCache : IDisposable {
      private Color backColor;
      private Color penColor;
      private Color fillColor;
      private Control scrollBar;
      private Bitmap editorImage;
      private Bitmap hintImage;
      private int margin;
      private int scale;
      private int lineCount;

      public Color GetBackColor() {
        return this.backColor;
      }

      public void SetBackColor(Color value) {
        this.backColor = value;
      }

      public Color GetPenColor() {
        return this.penColor;
      }

      public void SetPenColor(Color value) {
        this.penColor = value;
      }

      public Color GetFillColor() {
        return this.fillColor;
      }

      public void SetFillColor(Color value) {
        this.fillColor = value;
      }

      public Control GetScrollBar() {
        return this.scrollBar;
      }

      public void SetScrollBar(Control value) {
        this.scrollBar = value;
      }

      public Bitmap GetEditorImage() {
        return this.editorImage;
      }

      public void SetEditorImage(Bitmap value) {
        this.editorImage = value;
      }

      public Bitmap GetHintImage() {
        return this.hintImage;
      }

      public void SetHintImage(Bitmap value) {
        this.hintImage = value;
      }

      public int GetMargin() {
        return this.margin;
      }

      public void SetMargin(int value) {
        this.margin = value;
      }

      public int GetScale() {
        return this.scale;
      }

      public void SetScale(int value) {
        this.scale = value;
      }

      public int GetLineCount() {
        return this.lineCount;
      }

      public void SetLineCount(int value) {
        this.lineCount = value;
      }

      public void Dispose() {
        this.ReleaseBitmaps();
      }

      /// <summary>
      /// Nulls each bitmap after disposing it. A null editor image is the signal that makes
      /// MouseMove call CreateImage and makes MapPanelPaint skip drawing.
      /// </summary>
      public void ReleaseBitmaps() {
        if (this.GetEditorImage() != null) {
          this.GetEditorImage().Dispose();
          this.SetEditorImage(null);
        }
        if (this.GetHintImage() != null) {
          this.GetHintImage().Dispose();
          this.SetHintImage(null);
        }
      }
    }
  }
}
