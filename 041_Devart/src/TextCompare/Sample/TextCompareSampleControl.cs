/*
 * Draws a three-pane preview of a text comparison: source text on the left, target text on the
 * right and a narrow middle strip of connector lines between them. Three paint handlers pull row
 * and line lists from the shared TextComparer. DrawTable colours changed rows, DrawText draws the
 * text segments over them, and the middle pane links each pair of lines at the same index with a
 * cell and a line. Every pane uses one row height and one column width, both measured from a
 * single space in the control font. The public colour properties swap the shared brushes and
 * repaint all three panes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Text;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

using mFGUTuwVfhoNTd06NFK;

namespace TextCompare.Sample
{
  internal class TextCompareSampleControl : ScalableControl
  {

    /// <summary>
    /// Like the other highlight brushes it starts transparent, so nothing is highlighted until a
    /// colour property is set; the setters replace and dispose these brushes.
    /// </summary>
    private SolidBrush addedBrush; //добавленные
    private SolidBrush removedBrush, //удаленные
            newBrush,//переходной блок
            conflictBrush, //разница строк
            markerBrush,
      lineBackBrush,
      differenceBackBrush;//фон разницы строк
    private Pen borderPen; //кайма
    /// <summary>
    /// Holds a scaled value once the constructor runs; the default is replaced there.
    /// </summary>
    private int offset = 4; //отступ от левого края
    private int differenceOffset = 6; //отступ от левого края при изображении разницы построчно
    /// <summary>
    /// Shared data source for all three paint handlers, created with this control passed in.
    /// </summary>
    private TextComparer comparer; //TextComparer
    private TableLayoutPanel tlpSample;
    private NonErasingPanel  pnSource; //pnSource
    private NonErasingPanel pnTarget; //pnTarget
    private Control pnDifference; //pnDifference
    private System.ComponentModel.IContainer  components;
    private Font sampleFont;

    public TextCompareSampleControl()
    {
      this.InitializeComponent();
      // The font, left padding and connector cell width are all scaled with WinUtils.Scale, so
      // layout stays consistent at higher DPI.
      this.Font = this.sampleFont = new Font(VisualStyleConstants.FontMonotype.FontFamily.Name, WinUtils.Scale(10));
      this.offset = WinUtils.Scale(4);
      this.differenceOffset = WinUtils.Scale(6);
      this.comparer = new TextComparer(this);
      this.newBrush = new SolidBrush(Color.Transparent);
      this.conflictBrush = new SolidBrush(Color.Transparent);
      this.addedBrush = new SolidBrush(Color.Transparent);
      this.removedBrush = new SolidBrush(Color.Transparent);
      this.markerBrush = new SolidBrush(Color.Transparent);
      // Falls back to fixed colours when no visual style service is available.
      this.borderPen = new Pen(ServiceManager.VisualStyle != null ? ServiceManager.VisualStyle.GetColor(SkinColors.Border_Color) : Color.Gray);
      this.lineBackBrush = new SolidBrush(ServiceManager.VisualStyle != null ? ServiceManager.VisualStyle.GetColor(SkinColors.Line_Back) : Color.White);
      this.differenceBackBrush = new SolidBrush(ServiceManager.VisualStyle != null ? ServiceManager.VisualStyle.GetColor(SkinColors.Diagnostics_BackgroundNoSel) : Color.Gray);
    }
    //new
    [System.ComponentModel.Browsable(false)]
    public Color NewColor
    {
      // Swaps in a new brush, disposing the old one, then repaints every pane because all three
      // can use this brush.
      set
      {
        this.newBrush?.Dispose();
        this.newBrush = new SolidBrush(value);
        this.pnSource.Invalidate();
        this.pnTarget.Invalidate();
        this.pnDifference.Invalidate();
      }
      get
      {
        return this.newBrush.Color;
      }
    }
    //conflict
    [System.ComponentModel.Browsable(false)]
    public Color ConflictColor
    {
      set
      {
        this.conflictBrush?.Dispose();
        this.conflictBrush = new SolidBrush(value);
        this.pnSource.Invalidate();
        this.pnTarget.Invalidate();
        this.pnDifference.Invalidate();
      }
      get
      {
        return this.conflictBrush.Color;
      }
    }
    //added
    [System.ComponentModel.Browsable(false)]
    public Color AddedColor
    {
      set
      {
        this.addedBrush?.Dispose();
        this.addedBrush = new SolidBrush(value);
        this.pnSource.Invalidate();
        this.pnTarget.Invalidate();
        this.pnDifference.Invalidate();
      }
      get
      {
        return this.addedBrush.Color;
      }
    }
    //removed
    [System.ComponentModel.Browsable(false)]
    public Color RemovedColor
    {
      set
      {
        this.removedBrush?.Dispose();
        this.removedBrush = new SolidBrush(value);
        this.pnSource.Invalidate();
        this.pnTarget.Invalidate();
        this.pnDifference.Invalidate();
      }
      get
      {
        return this.removedBrush.Color;
      }
    }
    //plus/minus and arrow
    [System.ComponentModel.Browsable(false)]
    public Color MarkerColor
    {
      set
      {
        this.markerBrush?.Dispose();
        this.markerBrush = new SolidBrush(value);
        this.pnSource.Invalidate();
        this.pnTarget.Invalidate();
        this.pnDifference.Invalidate();
      }
      get
      {
        return this.markerBrush.Color;
      }
    }
    /// <summary>
    /// Releases every GDI brush, pen and font the control created and nulls each field. The
    /// null-conditional calls make a second call harmless.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        components?.Dispose();
        this.components = null;
        this.newBrush?.Dispose();
        this.newBrush = null;
        this.conflictBrush?.Dispose();
        this.conflictBrush = null;
        this.addedBrush?.Dispose();
        this.addedBrush = null;
        this.removedBrush?.Dispose();
        this.removedBrush = null;
        this.markerBrush?.Dispose();
        this.markerBrush = null;
        this.borderPen?.Dispose();
        this.borderPen = null;
        this.lineBackBrush?.Dispose();
        this.lineBackBrush = null;
        this.differenceBackBrush?.Dispose();
        this.differenceBackBrush = null;
        this.sampleFont?.Dispose();
        this.sampleFont = null;
      }
      base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
      this.tlpSample = new TableLayoutPanel();
      this.pnSource = new NonErasingPanel();
      this.pnTarget = new NonErasingPanel();
      this.pnDifference = new Control();
      this.tlpSample.SuspendLayout();
      this.SuspendLayout();
      this.tlpSample.ColumnCount = 3;
      this.tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      this.tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48F));
      this.tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      this.tlpSample.Controls.Add(this.pnSource, 0, 0);
      this.tlpSample.Controls.Add(this.pnTarget, 2, 0);
      this.tlpSample.Controls.Add(this.pnDifference, 1, 0);
      this.tlpSample.Dock = DockStyle.Fill;
      this.tlpSample.Location = new Point(0, 0);
      this.tlpSample.Margin = new Padding(0, 8, 0, 0);
      this.tlpSample.Name = "tlpSample";
      this.tlpSample.RowCount = 1;
      this.tlpSample.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      this.tlpSample.Size = new Size(271, 129);
      this.tlpSample.TabIndex = 9;
      this.tlpSample.SizeChanged += new System.EventHandler(this.tlpSample_SizeChanged);
      this.pnSource.Dock = DockStyle.Fill;
      this.pnSource.Location = new Point(0, 0);
      this.pnSource.Margin = new Padding(0);
      this.pnSource.Name = "pnSource";
      this.pnSource.Size = new Size(111, 129);
      this.pnSource.TabIndex = 10;
      this.pnSource.Paint += new PaintEventHandler(this.pnSource_Paint);
      this.pnTarget.Dock = DockStyle.Fill;
      this.pnTarget.Location = new Point(159, 0);
      this.pnTarget.Margin = new Padding(0);
      this.pnTarget.Name = "pnTarget";
      this.pnTarget.Size = new Size(112, 129);
      this.pnTarget.TabIndex = 11;
      this.pnTarget.Paint += new PaintEventHandler(this.pnTarget_Paint);
      this.pnDifference.Dock = DockStyle.Fill;
      this.pnDifference.Location = new Point(111, 0);
      this.pnDifference.Margin = new Padding(0);
      this.pnDifference.Name = "pnDifference";
      this.pnDifference.Size = new Size(48, 129);
      this.pnDifference.TabIndex = 12;
      this.pnDifference.Paint += new PaintEventHandler(this.pnDifference_Paint);
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoScroll = true;
      this.Controls.Add(this.tlpSample);
      this.Margin = new Padding(0);
      this.Name = "TextCompareSampleControl";
      this.Size = new Size(271, 129);
      this.tlpSample.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    /// <summary>
    /// Every pane's geometry is derived from its current width and height, so any resize of the
    /// layout must trigger a full repaint of all three.
    /// </summary>
    private void tlpSample_SizeChanged(object sender, System.EventArgs e)
    {
      this.pnSource.Invalidate();
      this.pnTarget.Invalidate();
      this.pnDifference.Invalidate();
    }
    //source
    private void pnSource_Paint(object sender, PaintEventArgs e)
    {
      // Draws the source side in a fixed order: background, border, row highlights, then text on
      // top. Reordering would hide text under the fills.
      var g = e.Graphics;
      var lineWidth = (int)this.borderPen.Width;
      var rectText = new Rectangle(this.offset, this.offset,
              this.pnSource.Width - this.offset, this.pnSource.Height - this.offset);//область для тектовой строки
      // Starts at the border's pen width so row fills do not paint over the left border. It is
      // also shortened by that width at the bottom to keep the lower border visible.
      var rectTable = new Rectangle(lineWidth, this.offset,
              this.pnSource.Width - lineWidth, this.pnSource.Height - lineWidth - this.offset);//область для таблицы
      Rectangle rectTotal = new Rectangle(0, 0, this.pnSource.Width, this.pnSource.Height);
      g.FillRectangle(this.lineBackBrush, rectTotal);
      g.DrawRectangle(this.borderPen, new Rectangle(0, 0, this.pnSource.Width - 1, this.pnSource.Height - 1));
      this.DrawTable(e, this.comparer.sqKEvo3Ugk(), this.comparer.PRIEZ0WwHD(),
              rectTable, true); //Таблица
      this.DrawText(e, this.comparer.sqKEvo3Ugk(), rectText, true);//Текст
    }
    //разность
    private void pnDifference_Paint(object sender, PaintEventArgs e)
    {
      // Without a line list from PRIEZ0WwHD there is nothing to connect, so the pane is left
      // unpainted.
      if (this.comparer.PRIEZ0WwHD() == null)
      { return; }
      var g = e.Graphics;
      var formatFlags = StringFormatFlags.MeasureTrailingSpaces;
      // The row height comes from measuring one space with trailing spaces included; a zero-width
      // measurement would be wrong for a bare space.
      var sizeString = TextUtils.GetStringSize(e.Graphics, " ", this.Font, new StringFormat(formatFlags));
      List<TextComparer.DiffLine> addP = this.comparer.PRIEZ0WwHD();
      List<TextComparer.DiffLine> removeP = this.comparer.TyHEubJywq();

      g.FillRectangle(this.differenceBackBrush, new Rectangle(0, 0, this.pnDifference.Width, this.pnDifference.Height));
      this.DrawDifferenceBorder(e.Graphics, sizeString);

      // The list from TyHEubJywq is indexed in step with the list from PRIEZ0WwHD, so it must hold
      // at least as many entries. Entry i of each forms one connected pair.
      for (var i = 0; i < addP.Count; i++)
      {
        var add = addP[i];
        var rp = removeP[i];
        // The cell's top is offset plus the row index from zsbJhxdDIi times the row height. With
        // offset 4 and height 16, index 2 starts at y=36.
        var sourceAct = new Rectangle(0,
                this.offset + sizeString.Height * add.zsbJhxdDIi(),
                this.differenceOffset, sizeString.Height);//служит для определения начальной точки для линии разности
        var sourceRemove = new Rectangle(this.pnDifference.Width - this.differenceOffset,
                this.offset + sizeString.Height * rp.zsbJhxdDIi(),
                this.differenceOffset, sizeString.Height);//служит для определения конечной точки для линии разности
        this.FillCell(e.Graphics, add.ly8JQ8pdHB(), sourceAct, true);
        this.FillCell(e.Graphics, rp.ly8JQ8pdHB(), sourceRemove, false);
        // Anti-aliasing is switched on only for the connector line and the previous mode is put
        // back. The filled cells of later pairs are therefore drawn with the caller's mode.
        SmoothingMode tmpSimothinigMode = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.HighQuality;
        this.DrawConnector(e.Graphics, add, rp, sourceAct, sourceRemove);
        g.SmoothingMode = tmpSimothinigMode;

      }
    }
    //target
    private void pnTarget_Paint(object sender, PaintEventArgs e)
    {
      var g = e.Graphics;
      var lineWidth = (int)this.borderPen.Width;
      var rectText = new Rectangle(this.offset, this.offset,
               this.pnTarget.Width - this.offset, this.pnTarget.Height - this.offset);//область для тектовой строки
      // Unlike the source pane, this area starts at x=0 and is narrowed by the pen width, so fills
      // stop short of the right border instead of the left.
      var rectTable = new Rectangle(0, this.offset,
              this.pnTarget.Width - lineWidth, this.pnTarget.Height - this.offset - lineWidth);//область для таблицы
      Rectangle rectTotal = new Rectangle(0, 0, this.pnTarget.Width, this.pnTarget.Height);
      g.FillRectangle(this.lineBackBrush, rectTotal);
      g.DrawRectangle(this.borderPen, new Rectangle(0, 0, this.pnTarget.Width - 1, this.pnTarget.Height - 1));

      this.DrawTable(e, this.comparer.kboEp5mEvZ(), this.comparer.TyHEubJywq(),
             rectTable, false);//Таблица
      this.DrawText(e, this.comparer.kboEp5mEvZ(), rectText, false);
    }
    /// <summary>
    /// Joins the middle of the left cell's right edge to just left of the right cell. With offset
    /// 4, height 16 and indices 2 and 3, it runs from y=44 to y=60.
    /// </summary>
    private void DrawConnector(Graphics graphics, TextComparer.DiffLine addP, TextComparer.DiffLine removeP,
            Rectangle sourceAct, Rectangle sourceRemove)
    {
      var pointAct = this.GetAnchorPoint(sourceAct, true);
      var pointRemove = this.GetAnchorPoint(sourceRemove, false);
      graphics.DrawLine(this.borderPen, pointAct, pointRemove);
    }
    private Point GetAnchorPoint(Rectangle _rect, bool isSource)
    {
      var height = _rect.Height;
      var widht = _rect.Width;
      // For the source side the rectangle's width is used as the x value. This equals its right
      // edge only because the left cells in this control start at x=0. The other side takes one
      // pixel left of the rectangle.
      var x = isSource ? widht : _rect.Left - 1;
      var y = _rect.Top + (height / 2);
      return new Point(x, y);
    }
    private PointF GetAnchorPointF(RectangleF rect, bool isSource)
    {
      var height = rect.Height;
      var widht = rect.Width;
      var x = isSource ? widht : rect.Left - 1;
      var y = rect.Top + (height / 2);
      return new PointF(x, y);
    }
    // Определяем как будем закрашивать строку
    private void FillRow(Graphics graphics, TextComparer.DiffKind diffType, Rectangle rect, bool isSource)
    {
      if (diffType == TextComparer.DiffKind.Add)
      {
        if (isSource)
        {
          graphics.FillRectangle(this.conflictBrush, rect);
        }
        else
        {
          // The hatch background is the line background colour given the conflict colour's alpha,
          // so the stripes blend the same way as a solid fill would.
          using (var hatch = new HatchBrush(HatchStyle.LightDownwardDiagonal, this.conflictBrush.Color,
                  Color.FromArgb(this.conflictBrush.Color.A, this.lineBackBrush.Color.R,
                          this.lineBackBrush.Color.G, this.lineBackBrush.Color.B)))
          {
            graphics.FillRectangle(hatch, rect);
          }
        }
      }
      else if (diffType == TextComparer.DiffKind.Remove)
      {
        if (isSource)
        {
          using (var hatch = new HatchBrush(HatchStyle.LightDownwardDiagonal, this.newBrush.Color,
                  Color.FromArgb(this.newBrush.Color.A, this.lineBackBrush.Color.R,
                          this.lineBackBrush.Color.G, this.lineBackBrush.Color.B)))
          {
            graphics.FillRectangle(hatch, rect);
          }
        }
        else
        {
          graphics.FillRectangle(this.newBrush, rect);
        }
      }
      else if (diffType == TextComparer.DiffKind.Modified)
      {
        graphics.FillRectangle(isSource ? this.removedBrush : this.addedBrush, rect);
      }
    }
    // Определяем как будем закрашивать ячейку
    private void FillCell(Graphics graphics, TextComparer.DiffKind diffType, Rectangle rect, bool isSource)
    {
      if (diffType == TextComparer.DiffKind.Add)
      {
        if (isSource)
        {
          graphics.FillRectangle(this.conflictBrush, rect);
        }
        else
        {
          using (var hatch = new HatchBrush(HatchStyle.LightDownwardDiagonal, this.conflictBrush.Color,
                  this.BackColor))
          {
            graphics.FillRectangle(hatch, rect);
          }
        }
      }
      else if (diffType == TextComparer.DiffKind.Remove)
      {
        if (isSource)
        {
          using (var hatch = new HatchBrush(HatchStyle.LightDownwardDiagonal, this.newBrush.Color,
                  this.BackColor))
          {
            graphics.FillRectangle(hatch, rect);
          }
        }
        else
        {
          graphics.FillRectangle(this.newBrush, rect);
        }
      }
      else if (diffType == TextComparer.DiffKind.Modified)
      {
        graphics.FillRectangle(isSource ? this.conflictBrush : this.newBrush, rect);
      }
    }
    /// <summary>
    /// Walks the rows of pic and, for each index, looks up the first line in pic2 whose zsbJhxdDIi
    /// equals that index. Rows without a match get no fill but still advance y by one row height.
    /// </summary>
    private void DrawTable(PaintEventArgs e, List<TextComparer.DiffRow> pic, List<TextComparer.DiffLine> pic2, Rectangle rect, bool isSource)
    {
      if (pic2 == null) { return; }
      var point = new Point(0, rect.Top);
      var formatFlags = StringFormatFlags.MeasureTrailingSpaces;
      var sizeString = TextUtils.GetStringSize(e.Graphics, " ", this.Font, new StringFormat(formatFlags));

      for (var i = 0; i < pic.Count; i++)
      {
        // A linear search per row, so only the first entry per index has any effect; later
        // duplicates are ignored.
        var row = pic2.FirstOrDefault(y => y.zsbJhxdDIi() == i);
        if (row != null)
        {
          if (row.ly8JQ8pdHB() == TextComparer.DiffKind.Add)
          {
            this.FillRow(e.Graphics, row.ly8JQ8pdHB(), new Rectangle(rect.Left, point.Y, rect.Width, sizeString.Height), isSource);
          }
          else if (row.ly8JQ8pdHB() == TextComparer.DiffKind.Remove)
          {
            this.FillRow(e.Graphics, row.ly8JQ8pdHB(), new Rectangle(rect.Left, point.Y, rect.Width, sizeString.Height), isSource);
          }
          else if (row.ly8JQ8pdHB() == TextComparer.DiffKind.Modified)
          {
            // A modified row is first filled across the full width, then FillRow overlays the
            // changed span. From DcDJoZp7Su, X is the start column and Y the column count, each
            // multiplied by the space width. With width 8 and offset 4, X=3 and Y=5 give x=28 and
            // width 40.
            e.Graphics.FillRectangle(isSource ? this.conflictBrush : this.newBrush,
                    new Rectangle(rect.Left, point.Y, rect.Width, sizeString.Height));
            this.FillRow(e.Graphics, row.ly8JQ8pdHB(), new Rectangle(row.DcDJoZp7Su().X * sizeString.Width + this.offset,
                    point.Y, row.DcDJoZp7Su().Y * sizeString.Width, sizeString.Height), isSource);
          }
        }
        point.Y += sizeString.Height;
      }
    }
    /// <summary>
    /// Draws each row segment by segment. Each segment is measured and x moves right by that width,
    /// so a segment's colour from gOPJDM9J1C changes mid-row without gaps.
    /// </summary>
    private void DrawText(PaintEventArgs e, List<TextComparer.DiffRow> cur, Rectangle rect, bool isSource)
    {
      if (cur == null) { return; }
      var offset = rect.Left;
      // Left padding is used for both x and y, which matches the text area because both panes
      // build it at (offset, offset).
      var pointText = new Point(offset, offset);
      var formatFlags = StringFormatFlags.MeasureTrailingSpaces;
      var sizeString = TextUtils.GetStringSize(e.Graphics, " ", this.Font, new StringFormat(formatFlags));

      this.DrawTextBorder(e.Graphics, rect, sizeString, isSource);
      for (var i = 0; i < cur.Count; i++)
      {
        foreach (var activeSub in cur[i])
        {
          Size subSizeString;
          using (var subFormat = new StringFormat(formatFlags))
          {
            subSizeString = TextUtils.GetStringSize(e.Graphics, activeSub.Text, this.Font, subFormat);
          }
          TextUtils.DrawString(e.Graphics, activeSub.Text, this.Font, activeSub.gOPJDM9J1C(), pointText);
          pointText.X += subSizeString.Width;
        }

        // Each row starts again at the left padding, one row height lower; the row index alone
        // fixes its vertical position, matching DrawTable's rows.
        pointText.X = offset;
        pointText.Y += sizeString.Height;
      }
    }
    // рисуем границы текста в ячейках
    private void DrawTextBorder(Graphics g, Rectangle rec, Size strSize, bool isSource)
    {
      using (var linePen = new Pen(this.markerBrush, 1.5f))
      {
        RectangleF sourceActLeft;

        if (isSource)
        {
          // rec.Width plus offset reaches the pane's full width because the text area is inset by
          // offset on the left; the extra 1.5 height clears the pen thickness.
          sourceActLeft = new RectangleF(1, rec.Top,
                  rec.Width + this.offset, strSize.Height + 1.5f);
          g.DrawLine(linePen, sourceActLeft.X, sourceActLeft.Y, sourceActLeft.Width, sourceActLeft.Y);
          g.DrawLine(linePen, sourceActLeft.X, sourceActLeft.Bottom, sourceActLeft.Width, sourceActLeft.Bottom);
        }
        else
        {
          sourceActLeft = new RectangleF(0, rec.Top, rec.Width + this.offset - 1,
                  strSize.Height + 1.5f);
          g.DrawLine(linePen, sourceActLeft.X, sourceActLeft.Y, sourceActLeft.Width - 1, sourceActLeft.Y);
          g.DrawLine(linePen, sourceActLeft.X, sourceActLeft.Bottom, sourceActLeft.Width,
                  sourceActLeft.Bottom);
        }
      }
    }
    // рисуем границы в разности
    private void DrawDifferenceBorder(Graphics g, Size strSize)
    {
      // Outlines a cell at each side of the middle pane for the first row, at the same height used
      // by DrawTextBorder, and draws a line joining the two.
      using (var linePen = new Pen(this.markerBrush, 1.5f))
      {
        // Starts at x=-1 so the left edge of the box falls just outside the pane and only its top,
        // bottom and right sides show.
        var rectLeft = new RectangleF(-1, this.offset + 0, this.differenceOffset, strSize.Height + 1.5f);
        g.DrawRectangle(linePen, rectLeft.X, rectLeft.Y, rectLeft.Width, rectLeft.Height);
        var pointLeft = this.GetAnchorPointF(rectLeft, true);

        //Правая граница
        var rectRight = new RectangleF(this.pnDifference.Width - this.differenceOffset,
                this.offset + 0, this.differenceOffset, strSize.Height + 1.5f);
        g.DrawRectangle(linePen, rectRight.X, rectRight.Y, rectRight.Width, rectRight.Height);
        var pointRight = this.GetAnchorPointF(rectRight, false);

        g.DrawLine(linePen, pointLeft, pointRight);
      }
    }
    /// <summary>
    /// Panel that skips the background erase step; its owner's paint handler must therefore fill
    /// the whole client area, as both text panes do first.
    /// </summary>
    private sealed class NonErasingPanel : Control
    {
      protected override void WndProc(ref Message m)
      {
        // Message 20 is the Windows background-erase request. Returning a nonzero result reports
        // it as handled, so the default erase is skipped and the panel does not flicker before
        // painting.
        if (m.Msg == 20) { m.Result = (System.IntPtr)(-1); }
        else { base.WndProc(ref m); }
      }
    }
  }
}
