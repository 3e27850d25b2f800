/*
 * Draws a ruler with a tick scale and two draggable markers that bound a content span, and lets
 * the user resize that span with the mouse. The geometry is kept in four integers: start offset,
 * content start, content length and total length. The two RulerMarker offsets are derived from
 * these: the Top marker covers the space from the start offset to the content start, and the
 * Bottom marker covers the rest past the content end. Mouse down starts a drag when it hits a
 * marker's band, and mouse move resizes the span, optionally snapping to divisions and drawing a
 * dashed guide on the parent. Mouse up raises the event registered through AddActivated.
 */
namespace VelneNo.Editor {
  using System;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.ComponentModel;
  using VelneNo.Common;

  /// <summary>
  /// Holds one marker's side, its offset in pixels, and the offset saved when a drag began, so
  /// EndDrag can restore it.
  /// </summary>
  internal class RulerMarker {
    #region Variables
    /// <summary>
    /// Offset in pixels; SetOffset keeps it from going below zero.
    /// </summary>
    private int sizeSplit;
    /// <summary>
    /// Saved by SetIsDragging(true) and restored by EndDrag.
    /// </summary>
    private int beginPositionCursor;
    private bool allocatedControl;
    private ControlSplitter controlSplitter;
    #endregion

    #region Methods
    public RulerMarker() { }

    public RulerMarker(ControlSplitter pControlSplitter, int pSizeSplit) : this() {
      controlSplitter = pControlSplitter;
      sizeSplit = pSizeSplit;
    }

    /// <summary>
    /// Возвращает маркер в положение, которое он имел в начале перетаскивания
    /// </summary>
    public void EndDrag() {
      // Cancels the drag: the offset goes back to its value at drag start and the drag flag is
      // cleared.
      SetOffset(beginPositionCursor);
      allocatedControl = false;
    }

    /// <summary>
    /// Fills the rectangle, then paints a strip LineThickness wide on the edge that faces the
    /// content: the right edge for the Top marker (bottom edge when rotated), and the left edge for
    /// the Bottom marker (top edge when rotated).
    /// </summary>
    public void Draw(Graphics graph, Rectangle clientRectangle, bool lRotate, Color fillColor, Color lineColor) {
      Brush brush = new SolidBrush(fillColor);
      graph.FillRectangle(brush, clientRectangle);
      brush.Dispose();

      Rectangle rect;
      if (lRotate)
        rect = (controlSplitter == ControlSplitter.Top) ? new Rectangle(clientRectangle.Left, clientRectangle.Bottom - Defaults.LineThickness, clientRectangle.Width, Defaults.LineThickness) : new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width, Defaults.LineThickness);
      else
        rect = (controlSplitter == ControlSplitter.Top) ? new Rectangle(clientRectangle.Right - Defaults.LineThickness, clientRectangle.Top, Defaults.LineThickness, clientRectangle.Height) : new Rectangle(clientRectangle.Left, clientRectangle.Top, Defaults.LineThickness, clientRectangle.Height);

      brush = new SolidBrush(lineColor);
      graph.FillRectangle(brush, rect);
      brush.Dispose();
    }

    public int GetOffset() {
      return sizeSplit;
    }

    public void SetOffset(int value) {
      sizeSplit = Math.Max(value, 0);
    }

    public bool GetIsDragging() {
      return allocatedControl;
    }

    /// <summary>
    /// Only a change from false to true records the start offset, so repeated true calls during a
    /// drag keep the first one.
    /// </summary>
    public void SetIsDragging(bool value) {
      if (allocatedControl != value) {
        allocatedControl = value;
        if (value)
          beginPositionCursor = sizeSplit;
      }
    }

    public ControlSplitter GetSide() {
      return controlSplitter;
    }

    public void SetSide(ControlSplitter value) {
      controlSplitter = value;
    }
    #endregion
  }

  [ToolboxItem(false)]
  internal class RulerControl : Control, IRulerSettings, PaintSurface {
    #region Constants
    /// <summary>
    /// The first two constants give the cross-axis position and thickness of every strip the ruler
    /// draws or hit-tests; the last two appear only in the unit conversions.
    /// </summary>
    private const int ConstMinSizeHeightSplitControl = 6;
    private const int ConstSizeSplitControl = 16;
    private const int ConstFullSize = 254;
    private const int ConstIncrease = 4;
    #endregion

    #region Variables
    /// <summary>
    /// Division step in pixels for any unit other than centimeter or inch.
    /// </summary>
    private int defaultSize;
    /// <summary>
    /// Content start, measured from the ruler's origin.
    /// </summary>
    private int allocatedSizeLine;
    /// <summary>
    /// Content length in pixels.
    /// </summary>
    private int totalSize;
    /// <summary>
    /// Start offset, where the scale and the Top marker begin.
    /// </summary>
    private int sizeControl;
    /// <summary>
    /// Total length, measured from the start offset.
    /// </summary>
    private int bufferSize;
    private ControlSplit controlSplit;
    private ValueSplit unitSplit;
    private bool isVertical;
    /// <summary>
    /// Top-side marker; its offset is content start minus start offset.
    /// </summary>
    private RulerMarker lieBeforeTotalSize;
    /// <summary>
    /// Bottom-side marker; its offset is what remains of the total length after the Top offset and
    /// the content length.
    /// </summary>
    private RulerMarker lieBeforeTotalSize2;
    /// <summary>
    /// Dashed pen for the guide line drawn on the parent during a drag.
    /// </summary>
    private Pen drawPen;
    /// <summary>
    /// Value from DisplayHelper.GetScreenResolution; Height is used for vertical rulers and Width
    /// otherwise.
    /// </summary>
    private Size imageHSize;
    /// <summary>
    /// Marker fill color, returned by GetRulerColor.
    /// </summary>
    private Color newBackColor;
    /// <summary>
    /// Handlers called when a marker drag ends on mouse up.
    /// </summary>
    private EventHandler EventRedrawContent;
    /// <summary>
    /// Guide line position in ruler coordinates; -1 when none has been recorded.
    /// </summary>
    private int dragLinePosition = -1;
    #endregion

    #region Constructor & Destructor
    public RulerControl() {
      isVertical = false;
      totalSize = 425;
      sizeControl = 24;
      bufferSize = 600;
      allocatedSizeLine = 85;
      defaultSize = 8;
      unitSplit = Defaults.DefaultPrintMode;
      controlSplit = Defaults.DefaultFillFlags;
      // With the defaults, the Top offset is 85 - 24 = 61 and the Bottom offset is 600 - 425 - 61
      // = 114, and 61 + 425 + 114 = 600.
      lieBeforeTotalSize = new RulerMarker(ControlSplitter.Top, allocatedSizeLine - sizeControl);
      lieBeforeTotalSize2 = new RulerMarker(ControlSplitter.Bottom, bufferSize - totalSize - (allocatedSizeLine - sizeControl));
      Width = 200;
      Height = Defaults.TitleHeight;
      Font = new System.Drawing.Font(Defaults.PrintFontName, Defaults.SmallFontSize);
      Cursor = System.Windows.Forms.Cursors.Default;
      // User painting with double buffering, so OnPaint draws the whole control into a buffer.
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      drawPen = new Pen(Color.Black, 1.0F);
      drawPen.DashStyle = DashStyle.DashDotDot;
      imageHSize = DisplayHelper.GetScreenResolution();
      BackColor = Defaults.PaleBlueColor;
      SetRulerColor(Defaults.BlueTintColor);
      // Sets the cross-axis size and recomputes the marker offsets from the geometry.
      UpdateData();
    }

    ~RulerControl() {
      drawPen.Dispose();
    }

    protected override void Dispose(bool disposing) {
      if (disposing)
        drawPen.Dispose();
      base.Dispose(disposing);
    }
    #endregion

    #region Implementation Methods IRulerSettings
    /// <summary>
    /// Метод который получает значения настроек линейки и устанавливает -свои-
    /// </summary>
    public void ApplySettings(IRulerSettings baseControl) {
      // Orientation is copied first, so UpdateData resizes before the geometry arrives; each
      // geometry setter then recomputes the marker offsets.
      SetIsVertical(baseControl.GetIsVertical());
      SetContentStart(baseControl.GetContentStart());
      SetContentLength(baseControl.GetContentLength());
      SetStartOffset(baseControl.GetStartOffset());
      SetTotalLength(baseControl.GetTotalLength());
      SetDefaultSpacing(baseControl.GetDefaultSpacing());
      SetUnit(baseControl.GetUnit());
      SetOptions(baseControl.GetOptions());
    }
    #endregion

    #region Implementation Methods
    /// <summary>
    /// Метод возвращает область линейки перед содержимым
    /// </summary>
    private Rectangle GetRectangleTopControl() {
      // Strip from the start offset to the content start; with the defaults, X 24 and width 61.
      if (isVertical)
        return new Rectangle(ConstMinSizeHeightSplitControl, sizeControl, ConstSizeSplitControl, allocatedSizeLine - sizeControl);
      return new Rectangle(sizeControl, ConstMinSizeHeightSplitControl, allocatedSizeLine - sizeControl, ConstSizeSplitControl);
    }
    /// <summary>
    /// Метод возвращает область содержимого
    /// </summary>
    private Rectangle GetRectangleMidleControl() {
      // The content span itself, filled with the window color in OnPaint.
      if (isVertical)
        return new Rectangle(ConstMinSizeHeightSplitControl, allocatedSizeLine, ConstSizeSplitControl, totalSize);
      return new Rectangle(allocatedSizeLine, ConstMinSizeHeightSplitControl, totalSize, ConstSizeSplitControl);
    }
    /// <summary>
    /// Метод возвращает область линейки от начала содержимого до конца
    /// </summary>
    private Rectangle GetRectangleBottomControl() {
      // Starts at the content start and is the total length minus the Top offset long, so it ends
      // at start offset plus total length; with the defaults, 85 to 624.
      if (isVertical)
        return new Rectangle(ConstMinSizeHeightSplitControl, allocatedSizeLine, ConstSizeSplitControl, bufferSize - (allocatedSizeLine - sizeControl));
      return new Rectangle(allocatedSizeLine, ConstMinSizeHeightSplitControl, bufferSize - (allocatedSizeLine - sizeControl), ConstSizeSplitControl);
    }
    /// <summary>
    /// Метод возвращает область, в которой маркер можно захватить мышью
    /// </summary>
    private Rectangle GetMarkerHitRectangle(RulerMarker BeforeTotalSize) {
      // A band 2 × HitTolerance wide, centered on the marker's inner edge: the Top marker's edge
      // is start offset plus its offset, and the Bottom marker's edge is the content end.
      Rectangle rect = Rectangle.Empty;
      if (isVertical) {
        if (BeforeTotalSize.GetSide() == ControlSplitter.Top)
          rect = new Rectangle(ConstMinSizeHeightSplitControl, sizeControl + BeforeTotalSize.GetOffset() - Defaults.HitTolerance, ConstSizeSplitControl, Defaults.HitTolerance * 2);
        else
          rect = new Rectangle(ConstMinSizeHeightSplitControl, allocatedSizeLine + totalSize - Defaults.HitTolerance, ConstSizeSplitControl, Defaults.HitTolerance * 2);
      } else {
        if (BeforeTotalSize.GetSide() == ControlSplitter.Top)
          rect = new Rectangle(sizeControl + BeforeTotalSize.GetOffset() - Defaults.HitTolerance, ConstMinSizeHeightSplitControl, Defaults.HitTolerance * 2, ConstSizeSplitControl);
        else
          rect = new Rectangle(allocatedSizeLine + totalSize - Defaults.HitTolerance, ConstMinSizeHeightSplitControl, Defaults.HitTolerance * 2, ConstSizeSplitControl);
      }
      return rect;
    }
    /// <summary>
    /// Метод вычисляет область, закрашиваемую маркером
    /// </summary>
    private Rectangle GetMarkerRectangle(RulerMarker BeforeTotalSize) {
      // The Top marker spans its offset from the start offset; the Bottom marker starts at the
      // content end and spans its offset.
      Rectangle rect = Rectangle.Empty;
      if (isVertical) {
        if (BeforeTotalSize.GetSide() == ControlSplitter.Top) rect = new Rectangle(ConstMinSizeHeightSplitControl, sizeControl, ConstSizeSplitControl, BeforeTotalSize.GetOffset());
        else rect = new Rectangle(ConstMinSizeHeightSplitControl, totalSize + allocatedSizeLine, ConstSizeSplitControl, BeforeTotalSize.GetOffset());
      } else {
        if (BeforeTotalSize.GetSide() == ControlSplitter.Top) rect = new Rectangle(sizeControl, ConstMinSizeHeightSplitControl, BeforeTotalSize.GetOffset(), ConstSizeSplitControl);
        else rect = new Rectangle(totalSize + allocatedSizeLine, ConstMinSizeHeightSplitControl, BeforeTotalSize.GetOffset(), ConstSizeSplitControl);
      }
      return rect;
    }
    /// <summary>
    /// метод который возвращает позицию маркера
    /// </summary>
    private int GetPositionValue(RulerMarker BeforeTotalSize) {
      // Both results are the marker's inner edge: with the defaults, 24 + 61 = 85 for Top and 24 +
      // 600 - 114 = 510, the content end, for Bottom.
      if (BeforeTotalSize.GetSide() == ControlSplitter.Top)
        return sizeControl + BeforeTotalSize.GetOffset();
      return sizeControl + bufferSize - BeforeTotalSize.GetOffset();
    }

    /// <summary>
    /// Метод рисует шкалу
    /// </summary>
    /// <param name="drawGraph">поверхность рисования</param>
    /// <param name="lHorizontal">направление шкалы</param>
    /// <param name="rect">размерность</param>
    private void DrawPositionLine(Graphics drawGraph, bool lHorizontal, Rectangle rect) {
      if (isVertical) {
        // Maps a drawn point (x, y) to (y, Top + Bottom - x), so x values in the rectangle's
        // Top..Bottom span land inside it in reverse order, and y becomes the horizontal position.
        drawGraph.RotateTransform(-90.0F);
        drawGraph.TranslateTransform(0, (float)(rect.Top + rect.Bottom), MatrixOrder.Append);
      }

      // Pixel distance between divisions for the current unit.
      float controlToValue = ConvertValueToNowControl(unitSplit);
      int beginPosition = isVertical ? rect.Top : rect.Left;
      int endPosition = isVertical ? rect.Bottom : rect.Right;
      // Forward scans start at the beginning of the strip; backward scans start half a font size
      // before its end.
      float xPosition = lHorizontal ? beginPosition : endPosition - (int)Font.Size / 2;
      int sizeCycle = 1;
      int sizeLine = 0;
      string textPosition = string.Empty;
      PointF beginPoint = PointF.Empty;
      PointF toPoint = PointF.Empty;
      SizeF sizeStringPosition = SizeF.Empty;

      // Stops before the next step would come within one step of the far end, or within one step
      // and half a font size for forward scans.
      while (lHorizontal ? xPosition < endPosition - controlToValue - (int)Font.Size / 2 : xPosition > beginPosition + controlToValue) {
        xPosition = lHorizontal ? xPosition + controlToValue : xPosition - controlToValue;
        int sizeLastLine;

        // Every fourth division is labeled, other even divisions get a tick one third of the
        // strip's cross size, and odd divisions get a 1-pixel mark: divisions 1 to 8 give mark,
        // tick, mark, "1", mark, tick, mark, "2".
        if (sizeCycle % 4 == 0)
          sizeLastLine = Font.Height;
        else if (sizeCycle % 2 == 0)
          sizeLastLine = isVertical ? rect.Width / 3 : rect.Height / 3;
        else
          sizeLastLine = 1;
        // Centers the mark across the strip.
        sizeLine = isVertical ? rect.Left + (rect.Width - sizeLastLine) / 2 : rect.Top + (rect.Height - sizeLastLine) / 2;
        beginPoint = new PointF(xPosition, sizeLine);
        toPoint = new PointF(xPosition, sizeLine + sizeLastLine);

        if (sizeCycle % 4 == 0) {
          textPosition = (sizeCycle / 4).ToString();
          sizeStringPosition = drawGraph.MeasureString(textPosition, Font);
          // Shifts the label left by half its measured width so it is centered on the division.
          beginPoint.X = beginPoint.X - (int)(sizeStringPosition.Width / 2);
          drawGraph.DrawString(textPosition, Font, Brushes.Black, beginPoint);
        } else
          drawGraph.DrawLine(Pens.Black, beginPoint, toPoint);
        sizeCycle++;
      }
      // Removes the rotation so later drawing in OnPaint uses plain coordinates.
      drawGraph.ResetTransform();
    }
    /// <summary>
    /// метод отвечает за установку курсора для контрола
    /// </summary>
    private bool OnSetCursor(Point ptrMove) {
      // курсор меняется как только он попал на маркер
      if ((controlSplit & ControlSplit.Resize) != 0) {
        // Shows the resize cursor for the ruler's orientation when either marker's band is under
        // the pointer, and only when the Resize option is set.
        if (GetMarkerHitRectangle(lieBeforeTotalSize).Contains(ptrMove) || GetMarkerHitRectangle(lieBeforeTotalSize2).Contains(ptrMove)) {
          Cursor cursor = isVertical ? System.Windows.Forms.Cursors.SizeNS : System.Windows.Forms.Cursors.SizeWE;
          DisplayHelper.SetCursor(cursor.Handle);
          return true;
        }
      }
      return false;
    }

    protected virtual void OnValueChanged(object sender) {
      // Wraps the marker whose drag ended in ValueEventArgs.
      if (EventRedrawContent != null) EventRedrawContent(this, new ValueEventArgs(sender));
    }
    protected override void WndProc(ref Message m) {
      int nMessage = m.Msg;

      if (nMessage == 0x0020) { // WM_SETCURSOR
        // Setting Result to 1 marks the cursor as set, so the base handler is skipped and does not
        // replace it.
        if (OnSetCursor(PointToClient(MousePosition))) {
          m.Result = (IntPtr)1;
          return;
        }
      }
      base.WndProc(ref m);
    }
#endregion

    #region	Events
    #region	OnMouseDown
    // when Mouse is Down
    protected override void OnMouseDown(MouseEventArgs e) {
      base.OnMouseDown(e);

      // Mouse has been down on this Control
      if (Parent != null && Parent.CanFocus)
        Parent.Focus();

      // Clears any guide position left from an earlier drag.
      dragLinePosition = -1;
      // Dragging needs the Resize option; the Top marker is tested first, so it wins where both
      // bands overlap.
      if ((controlSplit & ControlSplit.Resize) != 0) {
        Point ptrDown = new Point(e.X, e.Y);
        if (GetMarkerHitRectangle(lieBeforeTotalSize).Contains(ptrDown)) {
          StartMouseMoveSplitEvent(lieBeforeTotalSize);
          return;
        }
        if (GetMarkerHitRectangle(lieBeforeTotalSize2).Contains(ptrDown))
          StartMouseMoveSplitEvent(lieBeforeTotalSize2);
      }
    }
    #endregion

    #region	OnMouseMove
    // when Mouse is Move
    protected override void OnMouseMove(MouseEventArgs e) {
      base.OnMouseMove(e);
      Point ptrMove = new Point(e.X, e.Y);

      // Only a marker whose drag flag is set follows the pointer.
      if (lieBeforeTotalSize.GetIsDragging())
        MoveMouseSplitEvent(lieBeforeTotalSize, ptrMove);
      if (lieBeforeTotalSize2.GetIsDragging())
        MoveMouseSplitEvent(lieBeforeTotalSize2, ptrMove);
    }
    #endregion

    #region	OnMouseUp
    // when Mouse is Up
    protected override void OnMouseUp(MouseEventArgs e) {
      base.OnMouseUp(e);

      // The event is raised before the drag flag is cleared, so handlers still see IsDragging as
      // true; stopping the drag also erases the guide line.
      if (lieBeforeTotalSize.GetIsDragging())
        OnValueChanged(lieBeforeTotalSize);
      StopMouseSplitEvent(lieBeforeTotalSize);
      if (lieBeforeTotalSize2.GetIsDragging()) OnValueChanged(lieBeforeTotalSize2);
      StopMouseSplitEvent(lieBeforeTotalSize2);
    }
    #endregion

    #region	OnPaint
    // when Redraw some Regions and/or all Control
    protected override void OnPaint(PaintEventArgs pe) {
      Graphics drawGraph = pe.Graphics;

      // Paint order is the content background, then both markers, then the two scales on top.
      drawGraph.FillRectangle(SystemBrushes.Window, GetRectangleMidleControl());
      // Markers are filled with the ruler color, and their content-facing edge is painted with
      // BackColor.
      lieBeforeTotalSize.Draw(drawGraph, GetMarkerRectangle(lieBeforeTotalSize), isVertical, GetRulerColor(), BackColor);
      lieBeforeTotalSize2.Draw(drawGraph, GetMarkerRectangle(lieBeforeTotalSize2), isVertical, GetRulerColor(), BackColor);
      // Horizontal rulers scan the strip before the content backward and the strip after it
      // forward; vertical rulers do the reverse, and with the mirroring in DrawPositionLine, both
      // scales count up outward from the content start.
      DrawPositionLine(drawGraph, isVertical, GetRectangleTopControl());
      DrawPositionLine(drawGraph, !isVertical, GetRectangleBottomControl());
    }
    #endregion
    #endregion

    #region Implementation Methods
    /// <summary>
    /// Метод начала перетаскивания маркера мышью
    /// </summary>
    private void StartMouseMoveSplitEvent(RulerMarker BeforeTotalSize) {
      // Marks the marker as dragging and records its current offset for a later EndDrag.
      BeforeTotalSize.SetIsDragging(true);
    }
    /// <summary>
    /// Метод сдвига маркера мышью
    /// </summary>
    private void MoveMouseSplitEvent(RulerMarker BeforeTotalSize, Point ptrMove) {
      // Uses the pointer coordinate along the ruler's axis.
      int size = isVertical ? ptrMove.Y : ptrMove.X;

      if (BeforeTotalSize.GetSide() == ControlSplitter.Top) {
        // For the Top marker, the pointer may come no closer than SidebarWidth to the content end,
        // the offset is at least LineThickness, and the content end stays fixed. With the
        // defaults, no snapping and X 100 within that limit, the offset becomes 76, the content
        // start 100 and the length 410, so the end stays at 510.
        size = Math.Min(size, (allocatedSizeLine + totalSize - Defaults.SidebarWidth));
        size = Math.Max(size - this.sizeControl, Defaults.LineThickness);
        // Snapping compares the new size with the current offset to choose between rounding down
        // and rounding up.
        BeforeTotalSize.SetOffset(ConvertValue(size, BeforeTotalSize.GetOffset()));
        totalSize = totalSize + allocatedSizeLine - this.sizeControl - BeforeTotalSize.GetOffset();
        allocatedSizeLine = this.sizeControl + BeforeTotalSize.GetOffset();
      } else {
        // For the Bottom marker, the pointer stays at least SidebarWidth past the content start,
        // the offset is measured back from start offset plus total length, and the content start
        // stays fixed. With the defaults, X 450 gives offset 24 + 600 - 450 = 174 and length 600 -
        // 174 - 61 = 365, so the end is at 450.
        size = Math.Max(size, (allocatedSizeLine + Defaults.SidebarWidth));
        size = Math.Max(sizeControl + bufferSize - size, Defaults.LineThickness);
        BeforeTotalSize.SetOffset(ConvertValue(size, BeforeTotalSize.GetOffset()));
        totalSize = bufferSize - BeforeTotalSize.GetOffset() - (allocatedSizeLine - sizeControl);
      }

      // The guide line goes at the marker's inner edge; when that edge moved, the old line is
      // erased before the new one is drawn.
      size = GetPositionValue(BeforeTotalSize);
      if (dragLinePosition != size) {
        // перемещение линии выделения
        if (dragLinePosition != -1)
          StartMouseSplitEvent(dragLinePosition, true);
        StartMouseSplitEvent(size, false);
      }
      Invalidate();
    }
    /// <summary>
    /// Метод останова перетаскивания маркера
    /// </summary>
    private void StopMouseSplitEvent(RulerMarker BeforeTotalSize) {
      // Clearing the flag keeps the current offset, unlike EndDrag; any recorded guide line is
      // erased.
      BeforeTotalSize.SetIsDragging(false);

      if (dragLinePosition != -1)
        StartMouseSplitEvent(dragLinePosition, true);
    }
    /// <summary>
    /// Метод рисует или стирает линию перетаскивания на родительском контроле
    /// </summary>
    /// <param name="linePosition">позиция линии</param>
    /// <param name="isUpdate">перерисовка или выделение</param>
    private void StartMouseSplitEvent(int linePosition, bool isUpdate) {
      // Does nothing without the Update option or a parent, and leaves dragLinePosition unchanged
      // in that case.
      if ((controlSplit & ControlSplit.Update) == 0 || Parent == null) return;

      // Stored before conversion, so it stays in ruler coordinates; adding the ruler's Top or Left
      // converts it to parent coordinates.
      dragLinePosition = linePosition;
      linePosition = linePosition + (GetIsVertical() ? Top : Left);

      Point beginPoint = isVertical ? new Point(0, linePosition) : new Point(linePosition, 0);
      Point toPoint = isVertical ? new Point(Parent.ClientSize.Width, linePosition) : new Point(linePosition, Parent.ClientSize.Height);
      Size sizePoint = isVertical ? new Size(Parent.ClientSize.Width, 1) : new Size(1, Parent.ClientSize.Height);

      // Erasing invalidates a 1-pixel strip across the parent so the parent repaints over the
      // line; drawing paints straight on the parent with the dashed pen and disposes the Graphics
      // even if drawing throws.
      if (isUpdate) {
        Parent.Invalidate(new Rectangle(beginPoint, sizePoint));
      } else {
        Graphics drawGraph = Parent.CreateGraphics();

        try {
          drawGraph.DrawLine(drawPen, beginPoint, toPoint);
        } finally {
          drawGraph.Dispose();
        }
      }
    }
    #endregion

    /// <summary>
    /// Метод который выравнивает размер по делениям шкалы
    /// </summary>
    private int ConvertValue(int numIn, int numOut) {
      // Returns numIn unchanged unless the Approach option is set and the unit is centimeter or
      // inch; otherwise it snaps to whole divisions, rounding down when numIn exceeds numOut and
      // up when it does not.
      int sizeIn = numIn;
      int result = 0;
      int sizeUnit = isVertical ? imageHSize.Height : imageHSize.Width;

      if ((controlSplit & ControlSplit.Approach) != 0) {
        switch (unitSplit) {
        case ValueSplit.Centimeter:
          // The divisions inside Floor and Ceiling are done in floating point, so the rounding
          // direction holds; the conversion back uses integer operations. For example, in inches at
          // 96 dpi: 100 * 4 / 96 floors to 4, and 4 * 96 / 4 = 96.
          if (numIn > numOut) result = (int)Math.Floor((double)sizeIn * ConstFullSize * ConstIncrease / (sizeUnit * 100));
          else result = (int)Math.Ceiling((double)sizeIn * ConstFullSize * ConstIncrease / (sizeUnit * 100));

          // Centimeters at 96: growing to 100 gives floor(101600 / 9600) = 10, and back 96000 /
          // 1016 = 94 in integers; shrinking to 100 gives ceiling 11 and back 103.
          sizeIn = (int)Math.Round((double)(result * sizeUnit * 100 / (ConstFullSize * ConstIncrease)));
          break;
        case ValueSplit.Inche:
          if (numIn > numOut) result = (int)Math.Floor((double)sizeIn * ConstIncrease / sizeUnit);
          else result = (int)Math.Ceiling((double)sizeIn * ConstIncrease / sizeUnit);
          sizeIn = (int)Math.Round((double)(result * sizeUnit / ConstIncrease));
          break;
        }
      }
      return sizeIn;
    }
    /// <summary>
    /// Метод который возвращает шаг деления шкалы в точках
    /// </summary>
    private float ConvertValueToNowControl(ValueSplit unitSplit) {
      // Returns the division step in pixels: at 96, this is 9600 / 1016 ≈ 9.45 for centimeters and
      // 96 / 4 = 24 for inches; any other unit uses the default spacing.
      int beginSizeUnit = isVertical ? imageHSize.Height : imageHSize.Width;

      switch (unitSplit) {
      case ValueSplit.Centimeter:
        return beginSizeUnit * 100.0F / (ConstFullSize * ConstIncrease);
      case ValueSplit.Inche:
        return beginSizeUnit / (float)(ConstIncrease);
      }
      return defaultSize;
    }

    /// <summary>
    /// Обновить данные
    /// </summary>
    private void UpdateData() {
      // Sets only the cross-axis size to TitleHeight; the length along the axis stays as it is.
      if (isVertical)
        Width = Defaults.TitleHeight;
      else
        Height = Defaults.TitleHeight;
      UpdateSplitControl();
      Invalidate();
    }
    /// <summary>
    /// Метод который обновляет положение маркеров
    /// </summary>
    private void UpdateSplitControl() {
      // Uses the same formulas as the constructor; SetOffset turns any negative result into zero.
      lieBeforeTotalSize.SetOffset(allocatedSizeLine - sizeControl);
      lieBeforeTotalSize2.SetOffset(bufferSize - totalSize - (allocatedSizeLine - sizeControl));
    }

    /// <summary>
    /// Завершает перетаскивание маркеров, если оно идёт
    /// </summary>
    public virtual void EndDrag() {
      // Cancels an active drag: the marker goes back to its offset at drag start, the sizes are
      // recomputed with the formulas from MoveMouseSplitEvent, and the guide line is erased and
      // forgotten.
      if (lieBeforeTotalSize.GetIsDragging()) {
        lieBeforeTotalSize.EndDrag();
        // The content end stays fixed while the content start follows the restored offset.
        totalSize = totalSize + allocatedSizeLine - sizeControl - lieBeforeTotalSize.GetOffset();
        allocatedSizeLine = sizeControl + lieBeforeTotalSize.GetOffset();
        if (dragLinePosition != -1)
          StartMouseSplitEvent(dragLinePosition, true);
        dragLinePosition = -1;
        Invalidate();
      }
      if (lieBeforeTotalSize2.GetIsDragging()) {
        lieBeforeTotalSize2.EndDrag();
        // The content start stays fixed while the length absorbs the restored Bottom offset.
        totalSize = bufferSize - lieBeforeTotalSize2.GetOffset() - (allocatedSizeLine - sizeControl);
        if (dragLinePosition != -1)
          StartMouseSplitEvent(dragLinePosition, true);
        dragLinePosition = -1;
        Invalidate();
      }
    }

    public void ResetOptions() {
      SetOptions(Defaults.DefaultFillFlags);
    }

    public void ResetUnit() {
      SetUnit(Defaults.DefaultPrintMode);
    }

    public void ResetRulerColor() {
      SetRulerColor(Defaults.BlueTintColor);
    }

    #region Индексаторы-свойства
    /// <summary>
    /// Get шаг шкалы по умолчанию
    /// </summary>
    public int GetDefaultSpacing() {
      return defaultSize;
    }

    public void SetDefaultSpacing(int defaultSize) {
      // Repaints only when the value changes; the spacing is used only for units other than
      // centimeter and inch.
      if (this.defaultSize != defaultSize) {
        this.defaultSize = defaultSize;
        Invalidate();
      }
    }

    /// <summary>
    /// Get начало содержимого
    /// </summary>
    public int GetContentStart() {
      return allocatedSizeLine;
    }

    public void SetContentStart(int value) {
      // Each geometry setter recomputes both marker offsets before repainting; setting the same
      // value does nothing.
      if (allocatedSizeLine != value) {
        allocatedSizeLine = value;
        UpdateSplitControl();
        Invalidate();
      }
    }
    /// <summary>
    /// Get длина содержимого
    /// </summary>
    public int GetContentLength() {
      return totalSize;
    }

    public void SetContentLength(int value) {
      if (totalSize != value) {
        totalSize = value;
        UpdateSplitControl();
        Invalidate();
      }
    }
    /// <summary>
    /// Get начальное смещение шкалы
    /// </summary>
    public int GetStartOffset() {
      return sizeControl;
    }

    public void SetStartOffset(int value) {
      if (sizeControl != value) {
        sizeControl = value;
        UpdateSplitControl();
        Invalidate();
      }
    }
    /// <summary>
    /// Get полная длина шкалы
    /// </summary>
    public int GetTotalLength() {
      return bufferSize;
    }

    public void SetTotalLength(int value) {
      if (bufferSize != value) {
        bufferSize = value;
        UpdateSplitControl();
        Invalidate();
      }
    }
    /// <summary>
    /// Get параметры линейки
    /// </summary>
    public ControlSplit GetOptions() {
      return controlSplit;
    }

    public void SetOptions(ControlSplit value) {
      // The options control dragging (Resize), the guide line (Update) and snapping (Approach).
      if (controlSplit != value) {
        controlSplit = value;
        Invalidate();
      }
    }
    /// <summary>
    /// Get единица измерения
    /// </summary>
    public ValueSplit GetUnit() {
      return unitSplit;
    }

    public void SetUnit(ValueSplit value) {
      if (unitSplit != value) {
        unitSplit = value;
        Invalidate();
      }
    }
    /// <summary>
    /// Get цвет маркеров
    /// </summary>
    public Color GetRulerColor() {
      return newBackColor;
    }

    public void SetRulerColor(Color value) {
      if (newBackColor != value) {
        newBackColor = value;
        Invalidate();
      }
    }
    /// <summary>
    /// Get признак вертикальной линейки
    /// </summary>
    public bool GetIsVertical() {
      return isVertical;
    }

    public void SetIsVertical(bool value) {
      // A change of orientation resizes the cross axis and recomputes the offsets through
      // UpdateData.
      if (isVertical != value) {
        isVertical = value;
        UpdateData();
      }
    }
    /// <summary>
    /// Get признак перетаскивания маркера
    /// </summary>
    public bool IsDragging() {
      // True while either marker is being dragged.
      return lieBeforeTotalSize.GetIsDragging() || lieBeforeTotalSize2.GetIsDragging();
    }

    #region Индексаторы-свойства событий
    /// <summary>
    /// Handlers receive the ruler as sender and a ValueEventArgs holding the marker whose drag just
    /// ended.
    /// </summary>
    public void AddActivated(EventHandler value) {
      EventRedrawContent += value;
    }

    public void RemoveActivated(EventHandler value) {
      EventRedrawContent -= value;
    }
    #endregion
#endregion

    #region Методы PaintSurface
    /// <summary>
    /// The explicit PaintSurface members pass through to the matching Control members.
    /// </summary>
    void PaintSurface.Invalidate() {
      this.Invalidate();
    }

    void PaintSurface.Invalidate(Rectangle pos) {
      this.Invalidate(pos);
    }

    void PaintSurface.Update() {
      this.Update();
    }

    Point PaintSurface.PointToClient(Point posCursor) {
      return this.PointToClient(posCursor);
    }

    Point PaintSurface.PointToScreen(Point posCursor) {
      return this.PointToScreen(posCursor);
    }

    bool PaintSurface.Focus() {
      return this.Focus();
    }
    #endregion

    bool PaintSurface.CanFocus {
      get { return this.CanFocus; }
    }

    bool PaintSurface.Visible {
      get { return this.Visible; }
      set { this.Visible = value; }
    }

    Point PaintSurface.Location {
      get { return this.Location; }
      set { this.Location = value; }
    }

    int PaintSurface.Left {
      get { return this.Left; }
      set { this.Left = value; }
    }

    int PaintSurface.Top {
      get { return this.Top; }
      set { this.Top = value; }
    }

    int PaintSurface.Width {
      get { return this.Width; }
      set { this.Width = value; }
    }

    int PaintSurface.Height {
      get { return this.Height; }
      set { this.Height = value; }
    }

    /// <summary>
    /// Through PaintSurface, Bounds can only be set.
    /// </summary>
    Rectangle PaintSurface.Bounds {
      set { this.Bounds = value; }
    }

    Rectangle PaintSurface.ClientRectangle {
      get { return this.ClientRectangle; }
    }

    Control PaintSurface.Parent {
      get { return this.Parent; }
      set { this.Parent = value; }
    }

    bool PaintSurface.Enabled {
      get { return Enabled; }
    }

    bool PaintSurface.IsHandleCreated {
      get { return IsHandleCreated; }
    }

    event EventHandler PaintSurface.Click {
      add { this.Click += value; }
      remove { this.Click -= value; }
    }
  }
}
