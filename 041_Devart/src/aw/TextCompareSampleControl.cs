/*
 * Paints a fixed preview of a text comparison in three panes: source text on the left, target text
 * on the right, and a 48-pixel middle strip with a marker per change and a line joining each
 * source marker to its target. Lines and change lists come from the sample object built in the
 * constructor and are read on every paint. Each color property swaps one brush and repaints all
 * panes. Rows form a grid: row n sits at indent plus n times the height of a space in the
 * control's font.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Text;
using Devart.Shell;
using Devart.Shell.Controls;

namespace aw;

internal class TextCompareSampleControl : ScalableControl
{
    private SolidBrush removedBlockBrush;

    private SolidBrush addedBlockBrush;

    private SolidBrush removedLineBrush;

    private SolidBrush addedLineBrush;

    private SolidBrush selectedLineBrush;

    private SolidBrush backgroundBrush;

    private SolidBrush differenceBrush;

    private Pen borderPen;

    private Font sampleFont;

    private x4D sample;

    private TableLayoutPanel tlpSample;

    private NoEraseControl pnSource;

    private NoEraseControl pnTarget;

    private Control pnDifference;

    private IContainer components;

    /// <summary>
    /// Pixel gap between a pane's edge and its text, and the top offset of row zero.
    /// </summary>
    private int indent = 4;

    private int markerWidth = 6;

    [Browsable(false)]
    public Color RemovedLineColor
    {
        get { return removedLineBrush.Color; }
        set
        {
            // The old brush is disposed before it is replaced; all three panes repaint because
            // this color is used both in the text panes and in the middle-strip markers.
            removedLineBrush?.Dispose();
            removedLineBrush = new SolidBrush(value);
            pnSource.Invalidate();
            pnTarget.Invalidate();
            pnDifference.Invalidate();
        }
    }

    [Browsable(false)]
    public Color AddedLineColor
    {
        get { return addedLineBrush.Color; }
        set
        {
            addedLineBrush?.Dispose();
            addedLineBrush = new SolidBrush(value);
            pnSource.Invalidate();
            pnTarget.Invalidate();
            pnDifference.Invalidate();
        }
    }

    [Browsable(false)]
    public Color RemovedBlockHighlightColor
    {
        get { return removedBlockBrush.Color; }
        set
        {
            removedBlockBrush?.Dispose();
            removedBlockBrush = new SolidBrush(value);
            pnSource.Invalidate();
            pnTarget.Invalidate();
            pnDifference.Invalidate();
        }
    }

    [Browsable(false)]
    public Color AddedBlockHighlightColor
    {
        get { return addedBlockBrush.Color; }
        set
        {
            addedBlockBrush?.Dispose();
            addedBlockBrush = new SolidBrush(value);
            pnSource.Invalidate();
            pnTarget.Invalidate();
            pnDifference.Invalidate();
        }
    }

    [Browsable(false)]
    public Color SelectedLineColor
    {
        get { return selectedLineBrush.Color; }
        set
        {
            selectedLineBrush?.Dispose();
            selectedLineBrush = new SolidBrush(value);
            pnSource.Invalidate();
            pnTarget.Invalidate();
            pnDifference.Invalidate();
        }
    }

    public TextCompareSampleControl()
    {
        InitializeComponent();
        // Change highlights place columns by multiplying by the width of one space, which lines up
        // with the drawn text only because this font is fixed-width.
        base.Font = sampleFont = new Font(VisualStyleConstants.FontMonotype.FontFamily.Name, 10f);
        // Both pixel sizes are scaled once here; painting uses the scaled values directly.
        indent = Devart.Shell.Common.Utils.WinUtils.Scale(indent);
        markerWidth = Devart.Shell.Common.Utils.WinUtils.Scale(markerWidth);
        sample = new x4D(this);
        // Color brushes start transparent, so nothing is highlighted until the owner sets the
        // color properties.
        removedLineBrush = new SolidBrush(Color.Transparent);
        addedLineBrush = new SolidBrush(Color.Transparent);
        removedBlockBrush = new SolidBrush(Color.Transparent);
        addedBlockBrush = new SolidBrush(Color.Transparent);
        selectedLineBrush = new SolidBrush(Color.Transparent);
        // Border and background come from the visual style when one is registered, otherwise gray
        // and white; they are read only here, so a later style change is not picked up.
        borderPen = new Pen(ServiceManager.VisualStyle?.GetColor(Devart.Shell.SkinColors.ColumnSeparator) ?? Color.Gray);
        backgroundBrush = new SolidBrush(ServiceManager.VisualStyle?.GetColor(Devart.Shell.SkinColors.Window) ?? Color.White);
        differenceBrush = new SolidBrush(ServiceManager.VisualStyle?.GetColor(Devart.Shell.SkinColors.Window) ?? Color.Gray);
    }

    protected override void Dispose(bool disposing)
    {
        // Resources are released only on an explicit dispose; each field is nulled so a repeated
        // call finds nothing to dispose.
        if (disposing)
        {
            components?.Dispose();
            components = null;
            removedLineBrush?.Dispose();
            removedLineBrush = null;
            addedLineBrush?.Dispose();
            addedLineBrush = null;
            removedBlockBrush?.Dispose();
            removedBlockBrush = null;
            addedBlockBrush?.Dispose();
            addedBlockBrush = null;
            selectedLineBrush?.Dispose();
            selectedLineBrush = null;
            borderPen?.Dispose();
            borderPen = null;
            backgroundBrush?.Dispose();
            backgroundBrush = null;
            differenceBrush?.Dispose();
            differenceBrush = null;
            sampleFont?.Dispose();
            sampleFont = null;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a one-row table with two 50% text panes around a fixed 48-pixel middle column; the
    /// text panes suppress background erasing, while the middle strip is a plain Control.
    /// </summary>
    private void InitializeComponent()
    {
        tlpSample = new TableLayoutPanel();
        pnSource = new NoEraseControl();
        pnTarget = new NoEraseControl();
        pnDifference = new Control();
        tlpSample.SuspendLayout();
        SuspendLayout();
        tlpSample.ColumnCount = 3;
        tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
        tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48f));
        tlpSample.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
        tlpSample.Controls.Add(pnSource, 0, 0);
        tlpSample.Controls.Add(pnTarget, 2, 0);
        tlpSample.Controls.Add(pnDifference, 1, 0);
        tlpSample.Dock = DockStyle.Fill;
        tlpSample.Location = new Point(0, 0);
        tlpSample.Margin = new Padding(0, 8, 0, 0);
        tlpSample.Name = "tlpSample";
        tlpSample.RowCount = 1;
        tlpSample.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        tlpSample.Size = new Size(271, 129);
        tlpSample.TabIndex = 9;
        tlpSample.SizeChanged += OnSampleSizeChanged;
        pnSource.Dock = DockStyle.Fill;
        pnSource.Location = new Point(0, 0);
        pnSource.Margin = new Padding(0);
        pnSource.Name = "pnSource";
        pnSource.Size = new Size(111, 129);
        pnSource.TabIndex = 10;
        pnSource.Paint += OnSourcePaint;
        pnTarget.Dock = DockStyle.Fill;
        pnTarget.Location = new Point(159, 0);
        pnTarget.Margin = new Padding(0);
        pnTarget.Name = "pnTarget";
        pnTarget.Size = new Size(112, 129);
        pnTarget.TabIndex = 11;
        pnTarget.Paint += OnTargetPaint;
        pnDifference.Dock = DockStyle.Fill;
        pnDifference.Location = new Point(111, 0);
        pnDifference.Margin = new Padding(0);
        pnDifference.Name = "pnDifference";
        pnDifference.Size = new Size(48, 129);
        pnDifference.TabIndex = 12;
        pnDifference.Paint += OnDifferencePaint;
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.AutoScroll = true;
        base.Controls.Add(tlpSample);
        base.Margin = new Padding(0);
        base.Name = "TextCompareSampleControl";
        base.Size = new Size(271, 129);
        tlpSample.ResumeLayout(false);
        ResumeLayout(false);
    }

    private void OnSampleSizeChanged(object sender, EventArgs e)
    {
        pnSource.Invalidate();
        pnTarget.Invalidate();
        pnDifference.Invalidate();
    }

    /// <summary>
    /// Background and border come first, then change highlights, then text, so text stays visible
    /// over the fills. With border width 1, indent 4 and a 111x129 pane, text gets (4, 4, 107, 125)
    /// and highlights (1, 4, 110, 124).
    /// </summary>
    private void OnSourcePaint(object sender, PaintEventArgs e)
    {
        Graphics graphics = e.Graphics;
        int num = (int)borderPen.Width;
        Rectangle rectangle = new(indent, indent, pnSource.Width - indent, pnSource.Height - indent);
        Rectangle rectangle2 = new(num, indent, pnSource.Width - num, pnSource.Height - indent - num);
        Rectangle rect = new(0, 0, pnSource.Width, pnSource.Height);
        graphics.FillRectangle(backgroundBrush, rect);
        graphics.DrawRectangle(borderPen, new Rectangle(0, 0, pnSource.Width - 1, pnSource.Height - 1));
        PaintChanges(e, sample.E4p(), sample.P4e(), rectangle2, isSource: true);
        PaintText(e, sample.E4p(), rectangle, isSource: true);
    }

    private void OnDifferencePaint(object sender, PaintEventArgs e)
    {
        // Nothing, not even the background, is drawn while there are no source changes.
        if (sample.P4e() is null)
        {
            return;
        }

        Graphics graphics = e.Graphics;
        Size stringSize = TextUtils.GetStringSize(e.Graphics, " ", Font, new StringFormat(StringFormatFlags.MeasureTrailingSpaces));
        List<x4D.CYf> list = sample.P4e();
        List<x4D.CYf> list2 = sample.L4C();
        graphics.FillRectangle(differenceBrush, new Rectangle(0, 0, pnDifference.Width, pnDifference.Height));
        DrawSelectedMarkers(e.Graphics, stringSize);
        for (int i = 0; i < list.Count; i++)
        {
            x4D.CYf sourceChange = list[i];
            x4D.CYf targetChange = list2[i];
            Rectangle rectangle = new(0, indent + stringSize.Height * sourceChange.fYU(), markerWidth, stringSize.Height);
            Rectangle rectangle2 = new(pnDifference.Width - markerWidth, indent + stringSize.Height * targetChange.fYU(), markerWidth, stringSize.Height);
            FillMarker(e.Graphics, sourceChange.bYi(), rectangle, isSource: true);
            FillMarker(e.Graphics, targetChange.bYi(), rectangle2, isSource: false);
            // Antialiasing is turned on only for the connector and then restored, so the
            // rectangular markers stay crisp.
            SmoothingMode smoothingMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            DrawConnector(e.Graphics, sourceChange, targetChange, rectangle, rectangle2);
            graphics.SmoothingMode = smoothingMode;
        }
    }

    private void OnTargetPaint(object sender, PaintEventArgs e)
    {
        Graphics graphics = e.Graphics;
        int num = (int)borderPen.Width;
        Rectangle rectangle = new(indent, indent, pnTarget.Width - indent, pnTarget.Height - indent);
        // Mirrors the source pane: highlights start at the left edge, beside the middle strip, and
        // stop one border width short of the right edge.
        Rectangle rectangle2 = new(0, indent, pnTarget.Width - num, pnTarget.Height - indent - num);
        Rectangle rect = new(0, 0, pnTarget.Width, pnTarget.Height);
        graphics.FillRectangle(backgroundBrush, rect);
        graphics.DrawRectangle(borderPen, new Rectangle(0, 0, pnTarget.Width - 1, pnTarget.Height - 1));
        PaintChanges(e, sample.G4J(), sample.L4C(), rectangle2, isSource: false);
        PaintText(e, sample.G4J(), rectangle, isSource: false);
    }

    private void DrawConnector(Graphics graphics, x4D.CYf sourceChange, x4D.CYf targetChange, Rectangle sourceBounds, Rectangle targetBounds)
    {
        Point pt = GetConnectorPoint(sourceBounds, isSource: true);
        Point pt2 = GetConnectorPoint(targetBounds, isSource: false);
        graphics.DrawLine(borderPen, pt, pt2);
    }

    /// <summary>
    /// A source point uses x = Width, which is the marker's right edge only because source markers
    /// start at x 0; a target point sits one pixel left of its marker. With markerWidth 6 in a
    /// 48-pixel strip, a connector runs from x 6 to x 41.
    /// </summary>
    private Point GetConnectorPoint(Rectangle bounds, bool isSource)
    {
        int x = ((!isSource) ? (bounds.Left - 1) : bounds.Width);
        int y = bounds.Top + bounds.Height / 2;
        return new Point(x, y);
    }

    private PointF GetConnectorPointF(RectangleF bounds, bool isSource)
    {
        float x = ((!isSource) ? (bounds.Left - 1f) : bounds.Width);
        float y = bounds.Top + bounds.Height / 2f;
        return new PointF(x, y);
    }

    /// <summary>
    /// Added lines are solid on the source side and hatched on the target; removed lines are the
    /// reverse. A hatch pairs the line color with the background's RGB at the line color's alpha.
    /// Changed lines take the block brushes, and other kinds draw nothing.
    /// </summary>
    private void FillLineBackground(Graphics graphics, x4D.HYK kind, Rectangle bounds, bool isSource)
    {
        if (kind == x4D.HYK.Added)
        {
            if (isSource)
            {
                graphics.FillRectangle(addedLineBrush, bounds);
            }
            else
            {
                using HatchBrush brush = new(HatchStyle.LightDownwardDiagonal, addedLineBrush.Color,
                    Color.FromArgb(addedLineBrush.Color.A, backgroundBrush.Color.R, backgroundBrush.Color.G, backgroundBrush.Color.B));
                graphics.FillRectangle(brush, bounds);
            }
        }
        else if (kind == x4D.HYK.Removed)
        {
            if (isSource)
            {
                using HatchBrush brush2 = new(HatchStyle.LightDownwardDiagonal, removedLineBrush.Color,
                    Color.FromArgb(removedLineBrush.Color.A, backgroundBrush.Color.R, backgroundBrush.Color.G, backgroundBrush.Color.B));
                graphics.FillRectangle(brush2, bounds);
            }
            else
            {
                graphics.FillRectangle(removedLineBrush, bounds);
            }
        }
        else if (kind == x4D.HYK.Changed)
        {
            graphics.FillRectangle(isSource ? addedBlockBrush : removedBlockBrush, bounds);
        }
    }

    /// <summary>
    /// Same side rules as FillLineBackground, except hatches use the control's BackColor and
    /// changed markers use the line brushes instead of the block brushes.
    /// </summary>
    private void FillMarker(Graphics graphics, x4D.HYK kind, Rectangle bounds, bool isSource)
    {
        if (kind == x4D.HYK.Added)
        {
            if (isSource)
            {
                graphics.FillRectangle(addedLineBrush, bounds);
                return;
            }

            using HatchBrush brush = new(HatchStyle.LightDownwardDiagonal, addedLineBrush.Color, BackColor);
            graphics.FillRectangle(brush, bounds);
        }
        else if (kind == x4D.HYK.Removed)
        {
            if (isSource)
            {
                using HatchBrush brush2 = new(HatchStyle.LightDownwardDiagonal, removedLineBrush.Color, BackColor);
                graphics.FillRectangle(brush2, bounds);
            }
            else
            {
                graphics.FillRectangle(removedLineBrush, bounds);
            }
        }
        else if (kind == x4D.HYK.Changed)
        {
            graphics.FillRectangle(isSource ? addedLineBrush : removedLineBrush, bounds);
        }
    }

    private void PaintChanges(PaintEventArgs e, List<x4D.rYE> lines, List<x4D.CYf> changes, Rectangle bounds, bool isSource)
    {
        if (changes == null)
        {
            return;
        }

        Point point = new(0, bounds.Top);
        Size stringSize = TextUtils.GetStringSize(e.Graphics, " ", Font, new StringFormat(StringFormatFlags.MeasureTrailingSpaces));
        // Y advances one row per line whether or not the line has a change, keeping highlights
        // level with PaintText's rows; only the first change found for a line is used.
        for (int i = 0; i < lines.Count; i++)
        {
            x4D.CYf change = changes.FirstOrDefault(item => item.fYU() == i);
            if (change != null)
            {
                if (change.bYi() == x4D.HYK.Added)
                {
                    FillLineBackground(e.Graphics, change.bYi(), new Rectangle(bounds.Left, point.Y, bounds.Width, stringSize.Height), isSource);
                }
                else if (change.bYi() == x4D.HYK.Removed)
                {
                    FillLineBackground(e.Graphics, change.bYi(), new Rectangle(bounds.Left, point.Y, bounds.Width, stringSize.Height), isSource);
                }
                else if (change.bYi() == x4D.HYK.Changed)
                {
                    // A changed line gets a full-row line color, then its changed span in the
                    // block color: with a space 8 wide, cYR() of (3, 5) and indent 4, the span
                    // starts at x 28 and is 40 pixels wide.
                    e.Graphics.FillRectangle(isSource ? addedLineBrush : removedLineBrush,
                        new Rectangle(bounds.Left, point.Y, bounds.Width, stringSize.Height));
                    FillLineBackground(e.Graphics, change.bYi(),
                        new Rectangle(change.cYR().X * stringSize.Width + indent, point.Y, change.cYR().Y * stringSize.Width,
                            stringSize.Height), isSource);
                }
            }

            point.Y += stringSize.Height;
        }
    }

    private void PaintText(PaintEventArgs e, List<x4D.rYE> lines, Rectangle bounds, bool isSource)
    {
        if (lines == null)
        {
            return;
        }

        int left = bounds.Left;
        Point point = new(left, left);
        Size stringSize = TextUtils.GetStringSize(e.Graphics, " ", Font, new StringFormat(StringFormatFlags.MeasureTrailingSpaces));
        DrawSelectedLine(e.Graphics, bounds, stringSize, isSource);
        using StringFormat runFormat = new(StringFormatFlags.MeasureTrailingSpaces);
        for (int i = 0; i < lines.Count; i++)
        {
            // Each run is drawn with its own lYq() value and moves x on by its measured width; x
            // then returns to the left edge and y steps down one space height per line.
            foreach (x4D.lYO item in lines[i])
            {
                Size stringSize2 = TextUtils.GetStringSize(e.Graphics, item.Text, Font, runFormat);
                TextUtils.DrawString(e.Graphics, item.Text, Font, item.lYq(), point);
                point.X += stringSize2.Width;
            }

            point.X = left;
            point.Y += stringSize.Height;
        }
    }

    /// <summary>
    /// Marks only the first row, at bounds.Top, with lines above and below it that span the whole
    /// pane, since bounds.Width plus indent equals the pane width; it has no vertical sides.
    /// </summary>
    private void DrawSelectedLine(Graphics graphics, Rectangle bounds, Size charSize, bool isSource)
    {
        using Pen pen = new(selectedLineBrush, 1.5f);
        RectangleF rectangleF = isSource
            ? new RectangleF(1f, bounds.Top, bounds.Width + indent, charSize.Height + 1.5f)
            : new RectangleF(0f, bounds.Top, bounds.Width + indent - 1, charSize.Height + 1.5f);
        graphics.DrawLine(pen, rectangleF.X, rectangleF.Y, isSource ? rectangleF.Width : rectangleF.Width - 1f, rectangleF.Y);
        graphics.DrawLine(pen, rectangleF.X, rectangleF.Bottom, rectangleF.Width, rectangleF.Bottom);
    }

    /// <summary>
    /// Outlines the first-row marker on each side of the strip and joins them; the source box
    /// starts at x -1 so its left side lies against the strip's left edge.
    /// </summary>
    private void DrawSelectedMarkers(Graphics graphics, Size charSize)
    {
        using Pen pen = new(selectedLineBrush, 1.5f);
        float x = -1f;
        int y = indent;
        RectangleF rect = new(x, y + 0, markerWidth, charSize.Height + 1.5f);
        graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        PointF pt = GetConnectorPointF(rect, isSource: true);
        float x2 = pnDifference.Width - markerWidth;
        int y2 = indent;
        rect = new RectangleF(x2, y2 + 0, markerWidth, charSize.Height + 1.5f);
        graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        PointF pt2 = GetConnectorPointF(rect, isSource: false);
        graphics.DrawLine(pen, pt, pt2);
    }

    /// <summary>
    /// Window message 20 is WM_ERASEBKGND; returning nonzero reports the background as erased, so
    /// Windows skips its own fill and the paint handlers, which cover the whole pane, draw without
    /// a flash of the default background.
    /// </summary>
    private class NoEraseControl : Control
    {
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 20)
            {
                m.Result = new IntPtr(-1);
                return;
            }

            base.WndProc(ref m);
        }
    }
}
