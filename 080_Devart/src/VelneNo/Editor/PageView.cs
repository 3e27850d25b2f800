/*
 * Models one page of a print preview list and draws it. At construction it copies paper size,
 * margins, paper kind and orientation from the owning PrintPreviewPageList, and keeps the margins
 * twice: as Margins values and as pixels scaled by a resolution. The page rectangles (client,
 * content, print, header and footer areas) are computed from origin, paper size, margins and page
 * index, then shifted by offsets read from the editor host. Paint uses those rectangles to draw
 * the border, frame fills, corner marks and header/footer bands. Layout-changing setters call
 * Invalidate(true), which asks the owning list to relayout from this page; band and
 * header-visibility changes call NotifyChanged instead.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using VelneNo.Common;

namespace VelneNo.Editor
{
    internal partial class PageView : PageItem
    {
        private PrintPreviewPageList document;
        /// <summary>
        /// These two initial values must stay equal to the constants that HeaderHeightChanged and
        /// FooterHeightChanged compare against; otherwise a fresh page reports a change.
        /// </summary>
        private int headerHeight = Defaults.MinPageWidth;
        private int footerHeight = Defaults.RowHeight;
        /// <summary>
        /// This is a private instance built in the constructor. The Margins setter writes into its
        /// fields in place, so sharing the document's object would change the document too.
        /// </summary>
        private Margins margins;
        private Size paperSize;
        private PaperKind paperKind;
        private bool landscape;
        private PageBand headerBand;
        private PageBand footerBand;
        private bool showHeader = true;
        /// <summary>
        /// While this is false, PaperSizeChanged always returns true. Setting it back to true pulls
        /// the settings from the document again.
        /// </summary>
        private bool syncWithDocument = true;
        private Point origin;
        /// <summary>
        /// Page 0 gets an extra 4-pixel top extension in ComputeBounds when bands are included in
        /// the gap-free layout.
        /// </summary>
        private int pageIndex;
        private int gap;
        private int scale;
        /// <summary>
        /// These pixel margins mirror margins scaled by resolution. UpdateMarginPixels and the four
        /// margin setters keep the two forms in step.
        /// </summary>
        private int leftMargin;
        private int rightMargin;
        private int topMargin;
        private int bottomMargin;
        /// <summary>
        /// The margin setters divide by Width and Height, so a zero component throws
        /// DivideByZeroException when a pixel margin is assigned.
        /// </summary>
        private Size resolution;

        public PageView(PrintPreviewPageList owner)
        {
            this.document = owner;
            this.headerBand = new PageBand(this);
            this.footerBand = new PageBand(this);
            this.origin = new Point(0, 0);
            this.paperSize = owner.PageSize();
            // The four values are copied into a new Margins rather than keeping the owner's
            // instance, because this page later mutates its own margins field by field.
            this.margins = new Margins(owner.PageMargins().Left, owner.PageMargins().Right, owner.PageMargins().Top, owner.PageMargins().Bottom);
            this.paperKind = owner.PaperKindSetting();
            this.landscape = owner.Landscape();
            // This reads through the Document property, so it depends on document having been
            // assigned first.
            this.resolution = this.Document.DefaultSize();
            // This must run after resolution is set, because the pixel margins are scaled by it.
            this.UpdateMarginPixels();
        }

        /// <summary>
        /// Each pixel margin is the Margins value times the matching resolution component, divided
        /// by 100 with integer truncation. For example, Left 30 with width 96 gives 2880/100 = 28.
        /// </summary>
        private void UpdateMarginPixels()
        {
            this.leftMargin = this.margins.Left * this.resolution.Width / 100;
            this.rightMargin = this.margins.Right * this.resolution.Width / 100;
            this.topMargin = this.margins.Top * this.resolution.Height / 100;
            this.bottomMargin = this.margins.Bottom * this.resolution.Height / 100;
        }

        /// <summary>
        /// The bounds parameter is passed by ref and grown to cover what was drawn. Width always
        /// gains 1. Height gains 1 when gaps are shown or this is the last page. With gaps both
        /// gain 1 more, so 100x50 becomes 102x52. The colors read from y() and aa() at entry are
        /// handed back to ab and z in the finally block, even if a drawing call throws.
        /// </summary>
        private void DrawPageBorder(Canvas canvas, ref Rectangle bounds, Color borderColor, Color paperColor, bool showGaps)
        {
            Color color = canvas.y();
            Color color2 = canvas.aa();
            canvas.z(borderColor);
            canvas.ab(borderColor);
            try
            {
                // The rectangle is one pixel smaller than bounds in each direction, so its right
                // and bottom edges fall one pixel inside.
                canvas.oz(new Rectangle(bounds.Location, new Size(bounds.Width - 1, bounds.Height - 1)));
                // The right edge is drawn from Top+1 in the border color, and its top pixel is
                // then redrawn in the paper color.
                canvas.o7(bounds.Right, bounds.Top + 1, bounds.Right, bounds.Bottom);
                canvas.ab(paperColor);
                canvas.o7(bounds.Right, bounds.Top, bounds.Right, bounds.Top + 1);
                // The bottom edge appears only between separated pages or under the last page;
                // otherwise the next page continues directly below.
                if (showGaps || this.IsLastPage)
                {
                    canvas.ab(borderColor);
                    canvas.o7(bounds.Left + 1, bounds.Bottom, bounds.Right - 1, bounds.Bottom);
                    canvas.ab(paperColor);
                    canvas.o7(bounds.Left, bounds.Bottom, bounds.Left + 1, bounds.Bottom);
                }
                // With gaps, a second line sits one pixel outside the right and bottom edges. Its
                // starting pixels are painted in the paper color, leaving the corners open.
                if (showGaps)
                {
                    canvas.ab(borderColor);
                    canvas.o7(bounds.Right + 1, bounds.Top + 1, bounds.Right + 1, bounds.Bottom + 1);
                    canvas.o7(bounds.Left + 1, bounds.Bottom + 1, bounds.Right + 1, bounds.Bottom + 1);
                    canvas.ab(paperColor);
                    canvas.o7(bounds.Right + 1, bounds.Top, bounds.Right + 1, bounds.Top + 1);
                    canvas.o7(bounds.Left, bounds.Bottom + 1, bounds.Left, bounds.Bottom + 2);
                }
                bounds.Width++;
                if (showGaps || this.IsLastPage)
                    bounds.Height++;
                if (showGaps)
                {
                    bounds.Width++;
                    bounds.Height++;
                }
            }
            finally
            {
                canvas.ab(color2);
                canvas.z(color);
            }
        }

        /// <summary>
        /// Rectangle.Intersect returns an empty rectangle when nothing overlaps, so strips that
        /// fall outside clip are skipped rather than drawn.
        /// </summary>
        private void FillIntersection(Canvas canvas, Rectangle clip, Rectangle area)
        {
            Rectangle rectangle = Rectangle.Intersect(clip, area);
            if (!rectangle.IsEmpty)
                canvas.or(rectangle);
        }

        /// <summary>
        /// In LayoutMode.c the two apx values are subtracted as-is. In every other mode they are
        /// first multiplied by the apd values aj and ak. With no document, bounds is left
        /// unchanged.
        /// </summary>
        private void ApplyScrollOffset(ref Rectangle bounds)
        {
            if (this.document != null)
            {
                EditorHost2 host = this.document.Host();
                if (this.document.LayoutMode() == LayoutMode.c)
                    bounds.Offset(-host.apx().a0g(), -host.apx().a0e());
                else
                    bounds.Offset(-host.apx().a0g() * host.apd().aj(), -host.apx().a0e() * host.apd().ak());
            }
        }

        /// <summary>
        /// Fills the part of outer not covered by inner as four strips. The left and right strips
        /// span outer's full height; the top and bottom strips span only inner's width, so corners
        /// are not filled twice. For example, outer (0,0,100,100) and inner (10,20,80,60) give
        /// (0,0,10,100), (90,0,10,100), (10,0,80,20) and (10,80,80,20).
        /// </summary>
        protected internal void DrawFrame(Canvas canvas, Rectangle outer, Rectangle inner, Color fillColor, bool skip)
        {
            if (!skip && !inner.IsEmpty && !outer.IsEmpty)
            {
                Color color = canvas.y();
                canvas.z(fillColor);
                try
                {
                    this.FillIntersection(canvas, outer, new Rectangle(outer.Left, outer.Top, inner.Left - outer.Left, outer.Height));
                    this.FillIntersection(canvas, outer, new Rectangle(inner.Right, outer.Top, outer.Right - inner.Right, outer.Height));
                    this.FillIntersection(canvas, outer, new Rectangle(inner.Left, outer.Top, inner.Width, inner.Top - outer.Top));
                    this.FillIntersection(canvas, outer, new Rectangle(inner.Left, inner.Bottom, inner.Width, outer.Bottom - inner.Bottom));
                }
                finally
                {
                    canvas.z(color);
                }
            }
        }

        /// <summary>
        /// Draws two lines from each corner of area, each Defaults.ToolbarHeight long, pointing
        /// away from area horizontally and vertically. They are clamped to bounds, with Right-1 and
        /// Bottom-1 used as the last pixels.
        /// </summary>
        protected void DrawCorners(Canvas canvas, Rectangle bounds, Rectangle area, Color lineColor)
        {
            if (!area.IsEmpty)
            {
                Color color = canvas.aa();
                canvas.ab(lineColor);
                try
                {
                    int num = Defaults.ToolbarHeight;
                    canvas.o7(area.Left, area.Top, Math.Max(area.Left - num, bounds.Left), area.Top);
                    canvas.o7(area.Left, area.Top, area.Left, Math.Max(area.Top - num, bounds.Top));
                    canvas.o7(area.Right, area.Top, Math.Min(area.Right + num, bounds.Right - 1), area.Top);
                    canvas.o7(area.Right, area.Top, area.Right, Math.Max(area.Top - num, bounds.Top));
                    canvas.o7(area.Left, area.Bottom, Math.Max(area.Left - num, bounds.Left), area.Bottom);
                    canvas.o7(area.Left, area.Bottom, area.Left, Math.Min(area.Bottom + num, bounds.Bottom - 1));
                    canvas.o7(area.Right, area.Bottom, Math.Min(area.Right + num, bounds.Right - 1), area.Bottom);
                    canvas.o7(area.Right, area.Bottom, area.Right, Math.Min(area.Bottom + num, bounds.Bottom - 1));
                }
                finally
                {
                    canvas.ab(color);
                }
            }
        }

        public void Paint(Canvas canvas)
        {
            // Nothing is drawn without a document or in LayoutMode.a.
            if (this.document != null && this.document.LayoutMode() != LayoutMode.a)
            {
                SyntaxEditor editor = (SyntaxEditor)this.document.Host();
                Rectangle rectangle = this.ContentArea;
                ParseState state = default(ParseState);
                // In LayoutMode.b the content rectangle starts after the gutter and runs to the
                // text bounds' right edge. Only pages before the last get a dotted bottom line,
                // and only when the Begin2 decoration pass returns false. End2 still runs for
                // those pages.
                if (this.document.LayoutMode() == LayoutMode.b)
                {
                    Rectangle textBounds = editor.GetTextBounds();
                    rectangle.X = textBounds.Left + ((Gutter)editor.ao9()).GetTotalWidth();
                    rectangle.Width = textBounds.Right - rectangle.Left;
                    if (!this.IsLastPage)
                    {
                        state.Reset();
                        // The page index is handed to the decoration passes through
                        // state.ColumnIndex, both here and in the other branch.
                        state.ColumnIndex = this.PageIndex;
                        if (!editor.PaintDecorations(canvas, rectangle, DrawPhase.Begin2, DrawFlags.x, state))
                        {
                            canvas.o8(rectangle.Left, rectangle.Bottom - 1, rectangle.Right - 1, rectangle.Bottom - 1, this.document.BorderColor(), 1, System.Drawing.Drawing2D.DashStyle.Dot);
                        }
                        editor.PaintDecorations(canvas, rectangle, DrawPhase.End2, DrawFlags.x, state);
                    }
                }
                else
                {
                    Rectangle rectangle2 = this.ClientArea;
                    state.Reset();
                    state.ColumnIndex = this.PageIndex;
                    // When Begin2 returns true, all built-in drawing below is skipped. End2 and
                    // the final editor call still run.
                    if (!editor.PaintDecorations(canvas, rectangle2, DrawPhase.Begin2, DrawFlags.x, state))
                    {
                        bool flag = this.document.ShowGaps();
                        int num = editor.apd().ak();
                        // Content height is rounded down to a multiple of ak; for example, 205
                        // with ak 16 becomes 12*16 = 192. The zero check avoids a division by
                        // zero.
                        if (num != 0)
                            rectangle.Height = rectangle.Height / num * num;
                        Rectangle rectangle3 = this.HeaderArea;
                        // Inflating by one pixel puts the border just outside the client area.
                        rectangle2.Inflate(1, 1);
                        this.DrawPageBorder(canvas, ref rectangle2, this.document.BorderColor(), this.document.PaperColor(), flag);
                        // When CanDraw(true) is false, the header area outside the grown border
                        // rectangle is filled with the paper color.
                        if (!this.document.CanDraw(true))
                            this.DrawFrame(canvas, rectangle3, rectangle2, this.document.PaperColor(), false);
                        // DrawPageBorder enlarged rectangle2 through ref, so it is reset before
                        // being used as the outer bound of the content frame.
                        rectangle2 = this.ClientArea;
                        this.DrawFrame(canvas, rectangle2, rectangle, editor.BackColor, this.document.CanDraw(false));
                        this.DrawCorners(canvas, rectangle2, rectangle, this.document.PaperColor());
                        if (this.document == null || this.document.ShowGaps())
                        {
                            // The header band rectangle extends av9().X beyond the content on each
                            // side, clamped to the client area. It sits av9().Y plus its own
                            // height above the content top, clamped to the client top.
                            int left = rectangle.Left;
                            Point point = this.headerBand.av9();
                            int num2 = Math.Max(left - point.X, rectangle2.Left);
                            int right = rectangle.Left + rectangle.Width;
                            Point point2 = this.headerBand.av9();
                            int num3 = Math.Min(right + point2.X, rectangle2.Right);
                            Rectangle rectangle4 = new Rectangle(num2, Math.Max(rectangle.Top - (this.headerBand.av9().Y + this.headerBand.av7().Height), this.ClientArea.Top), num3 - num2, this.headerBand.av7().Height);
                            this.headerBand.avt(canvas, rectangle4, this.PageIndex, this.document.PageCount(), false);
                            // The footer band is placed av9().Y below the content bottom, but no
                            // lower than the client bottom minus the band height, so it stays
                            // inside the page.
                            num2 = Math.Max(rectangle.Left - this.footerBand.av9().X, rectangle2.Left);
                            num3 = Math.Min(rectangle.Left + rectangle.Width + this.footerBand.av9().X, rectangle2.Right);
                            rectangle4 = new Rectangle(num2, Math.Min(rectangle.Bottom + this.footerBand.av9().Y, rectangle2.Bottom - this.footerBand.av7().Height), num3 - num2, this.footerBand.av7().Height);
                            // Only the footer band's call receives showHeader; the header band's
                            // call always gets false.
                            this.footerBand.avt(canvas, rectangle4, this.PageIndex, this.document.PageCount(), this.showHeader);
                        }
                    }
                    editor.PaintDecorations(canvas, rectangle2, DrawPhase.End2, DrawFlags.x, state);
                    // This editor call runs last in this branch, after End2, with the gap and the
                    // content rectangle's size at the content location.
                    editor.a(canvas, this.gap, new Rectangle(0, 0, rectangle.Width, rectangle.Height), rectangle.Location, 1f, 1f, true, false);
                }
            }
        }

        /// <summary>
        /// Repaints without asking for relayout; layout-changing setters call Invalidate(true)
        /// instead.
        /// </summary>
        public void Refresh()
        {
            this.Invalidate(false);
        }

        /// <summary>
        /// The flag is forwarded to the owning list, which relayouts starting from this page. With
        /// no document this does nothing.
        /// </summary>
        public void Invalidate(bool relayout)
        {
            if (this.document != null)
                this.document.RelayoutFromPage(this, relayout);
        }

        public void NotifyChanged()
        {
            if (this.document != null)
                this.document.InvalidatePageRegion(this);
        }

        /// <summary>
        /// Returns 0 with no document; otherwise returns the list's own BeginUpdate result.
        /// </summary>
        public int BeginUpdate()
        {
            if (this.document == null)
                return 0;
            return this.document.BeginUpdate();
        }

        public int EndUpdate()
        {
            if (this.document == null)
                return 0;
            return this.document.EndUpdate();
        }

        /// <summary>
        /// The finally block makes EndUpdate run even if a setter throws, keeping the document's
        /// begin/end calls paired. PaperKind is copied before PaperSize because the PaperKind
        /// setter looks up a size through FindPaperSize, and that lookup would otherwise overwrite
        /// the copied size.
        /// </summary>
        public void CopyFrom(PageItem source)
        {
            this.BeginUpdate();
            try
            {
                this.PaperKind = source.PaperKind;
                this.PaperSize = source.PaperSize;
                this.Landscape = source.Landscape;
                this.Margins = source.Margins;
                this.HeaderHeight = source.HeaderHeight;
                this.FooterHeight = source.FooterHeight;
                this.HeaderBand = source.HeaderBand;
                this.FooterBand = source.FooterBand;
                this.ShowHeader = source.ShowHeader;
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Landscape swaps paper width and height. In LayoutMode.c without gaps, height loses both
        /// vertical pixel margins, is rounded down to a multiple of ak, and gains 8. For example,
        /// 1100 with margins 96+96 and ak 16 gives 908, then 896, then 904. Including bands extends
        /// left by headerHeight and adds 1 to the height; page 0 also extends 4 upward. With gaps,
        /// bands extend left by headerHeight and up by footerHeight, and the height adds
        /// footerHeight+3. Other modes only round the height.
        /// </summary>
        public Rectangle ComputeBounds(bool withBands)
        {
            Rectangle result = (!this.landscape) ? new Rectangle(this.origin.X, this.origin.Y, this.paperSize.Width, this.paperSize.Height) : new Rectangle(this.origin.X, this.origin.Y, this.paperSize.Height, this.paperSize.Width);
            if (this.document != null)
            {
                EditorHost2 host = this.document.Host();
                int num = host.apd().ak();
                if (this.document.LayoutMode() == LayoutMode.c)
                {
                    if (!this.document.ShowGaps())
                    {
                        result.Height -= this.bottomMargin + this.topMargin;
                        if (num != 0)
                            result.Height = result.Height / num * num;
                        // These 8 pixels match ContentArea's gap-free inset (4 at the top, 8 in
                        // total), so the content height is exactly the rounded multiple of ak.
                        result.Height += 8;
                        if (withBands)
                        {
                            int num2 = (this.pageIndex != 0) ? 0 : 4;
                            result = new Rectangle(result.Left - this.headerHeight, result.Top - num2, result.Width + this.headerHeight, result.Height + num2 + 1);
                        }
                    }
                    else if (withBands)
                        result = new Rectangle(result.Left - this.headerHeight, result.Top - this.footerHeight, result.Width + this.headerHeight, result.Height + this.footerHeight + 3);
                }
                else if (num != 0)
                {
                    result.Height = result.Height / num * num;
                }
            }
            return result;
        }

        /// <summary>
        /// This and the following Changed checks return true when there is no document, so every
        /// setting counts as changed.
        /// </summary>
        public bool LandscapeChanged()
        {
            return this.document == null || this.landscape != this.document.Landscape();
        }

        public bool MarginsChanged()
        {
            return this.document == null || this.margins.Left != this.document.PageMargins().Left || this.margins.Right != this.document.PageMargins().Right || this.margins.Top != this.document.PageMargins().Top || this.margins.Bottom != this.document.PageMargins().Bottom;
        }

        public bool PaperKindChanged()
        {
            return this.document == null || this.paperKind != this.document.PaperKindSetting();
        }

        public bool PaperSizeChanged()
        {
            // While syncWithDocument is off, the paper size always reports as changed, whatever
            // its value.
            return this.document == null || (!this.syncWithDocument || (this.paperSize.Width != this.document.PageSize().Width || this.paperSize.Height != this.document.PageSize().Height));
        }

        public bool HeaderHeightChanged()
        {
            return this.headerHeight != Defaults.MinPageWidth;
        }

        public bool FooterHeightChanged()
        {
            return this.footerHeight != Defaults.RowHeight;
        }

        /// <summary>
        /// Setting a pixel margin converts it back as value*100/resolution, which can differ from
        /// the original. Margin 30 at width 96 gives 28 pixels, and 28 back gives 29. Unlike the
        /// Margins setter, these setters do not invalidate.
        /// </summary>
        protected internal int LeftMargin
        {
            get
            {
                return this.leftMargin;
            }
            set
            {
                if (this.leftMargin != value)
                {
                    this.leftMargin = value;
                    this.margins.Left = value * 100 / this.resolution.Width;
                }
            }
        }

        protected internal int RightMargin
        {
            get
            {
                return this.rightMargin;
            }
            set
            {
                if (this.rightMargin != value)
                {
                    this.rightMargin = value;
                    this.margins.Right = value * 100 / this.resolution.Width;
                }
            }
        }

        protected internal int TopMargin
        {
            get
            {
                return this.topMargin;
            }
            set
            {
                if (this.topMargin != value)
                {
                    this.topMargin = value;
                    this.margins.Top = value * 100 / this.resolution.Height;
                }
            }
        }

        protected internal int BottomMargin
        {
            get
            {
                return this.bottomMargin;
            }
            set
            {
                if (this.bottomMargin != value)
                {
                    this.bottomMargin = value;
                    this.margins.Bottom = value * 100 / this.resolution.Height;
                }
            }
        }

        protected internal PrintPreviewPageList Document
        {
            get
            {
                return this.document;
            }
            set
            {
                this.document = value;
            }
        }

        /// <summary>
        /// Outside LayoutMode.a this is the paper's horizontal extent (height when landscape) minus
        /// both pixel margins; in LayoutMode.a it starts from the content area width. Either way
        /// the gutter width is then subtracted. With no document it is the plain content area
        /// width.
        /// </summary>
        protected internal int ContentWidth
        {
            get
            {
                Rectangle rectangle = this.ContentArea;
                int result = rectangle.Width;
                if (this.document != null)
                {
                    if (this.document.LayoutMode() != LayoutMode.a)
                        result = ((!this.landscape) ? this.paperSize.Width : this.paperSize.Height) - (this.leftMargin + this.rightMargin);
                    result -= ((Gutter)this.document.Host().ao9()).GetTotalWidth();
                }
                return result;
            }
        }

        public int Gap
        {
            get
            {
                return this.gap;
            }
            set
            {
                this.gap = value;
            }
        }

        public int Scale
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
            }
        }

        public int PageIndex
        {
            get
            {
                return this.pageIndex;
            }
            set
            {
                this.pageIndex = value;
            }
        }

        public Size PaperSize
        {
            get
            {
                return this.paperSize;
            }
            set
            {
                // Size equality avoids a relayout when the same size is assigned again.
                if (!this.paperSize.Equals(value))
                {
                    this.paperSize = value;
                    this.Invalidate(true);
                }
            }
        }

        public Margins Margins
        {
            get
            {
                return this.margins;
            }
            set
            {
                // The reference comparison skips assigning this page's own instance, and null is
                // ignored. Values are copied field by field into the private instance, then pixels
                // are recomputed before the relayout.
                if (this.margins != value && value != null)
                {
                    this.margins.Left = value.Left;
                    this.margins.Top = value.Top;
                    this.margins.Right = value.Right;
                    this.margins.Bottom = value.Bottom;
                    this.UpdateMarginPixels();
                    this.Invalidate(true);
                }
            }
        }

        public PaperKind PaperKind
        {
            get
            {
                return this.paperKind;
            }
            set
            {
                if (this.paperKind != value)
                {
                    this.paperKind = value;
                    // FindPaperSize writes into the paperSize field by ref, bypassing the
                    // PaperSize setter, so only the single Invalidate(true) below follows.
                    if (this.document != null)
                        this.document.FindPaperSize(this.PaperKind, ref this.paperSize);
                    this.Invalidate(true);
                }
            }
        }

        public bool Landscape
        {
            get
            {
                return this.landscape;
            }
            set
            {
                if (this.landscape != value)
                {
                    this.landscape = value;
                    this.Invalidate(true);
                }
            }
        }

        public int HeaderHeight
        {
            get
            {
                return this.headerHeight;
            }
            set
            {
                // Header and footer height changes only refresh; they do not request relayout.
                if (this.HeaderHeight != value)
                {
                    this.headerHeight = value;
                    this.Refresh();
                }
            }
        }

        public int FooterHeight
        {
            get
            {
                return this.footerHeight;
            }
            set
            {
                if (this.footerHeight != value)
                {
                    this.footerHeight = value;
                    this.Refresh();
                }
            }
        }

        public bool IsFirstPage
        {
            get
            {
                return this.pageIndex == 0;
            }
        }

        public bool IsLastPage
        {
            get
            {
                // Without a document no page is last, so DrawPageBorder draws no bottom edge
                // unless gaps are requested.
                return this.document != null && this.pageIndex == this.document.PageCount() - 1;
            }
        }

        public PageItem PreviousPage
        {
            get
            {
                // Returns null on the first page or without a document.
                if (this.pageIndex > 0 && this.document != null)
                    return this.document.GetPage(this.pageIndex - 1);
                return null;
            }
        }

        public PageItem NextPage
        {
            get
            {
                // Returns null on the last page or without a document.
                if (this.document != null && this.pageIndex < this.document.PageCount() - 1)
                    return this.document.GetPage(this.pageIndex + 1);
                return null;
            }
        }

        public Point Origin
        {
            get
            {
                return this.origin;
            }
            set
            {
                this.origin = value;
            }
        }

        /// <summary>
        /// The page rectangle without bands, shifted by ApplyScrollOffset.
        /// </summary>
        public Rectangle ClientArea
        {
            get
            {
                Rectangle result = this.ComputeBounds(false);
                this.ApplyScrollOffset(ref result);
                return result;
            }
        }

        public Rectangle ContentArea
        {
            get
            {
                Rectangle result = this.ClientArea;
                if (this.document != null && this.document.LayoutMode() == LayoutMode.c)
                {
                    bool flag = this.document.ShowGaps();
                    // In LayoutMode.c the horizontal insets are the pixel margins. Vertically, the
                    // insets are the top and bottom margins with gaps, and a fixed 4 top and 8
                    // total without gaps. Other modes return the client area unchanged.
                    result = new Rectangle(result.X + this.leftMargin, result.Y + ((!flag) ? 4 : this.topMargin), result.Width - (this.leftMargin + this.rightMargin), result.Height - ((!flag) ? 8 : (this.topMargin + this.bottomMargin)));
                }
                return result;
            }
        }

        public Rectangle PrintArea
        {
            get
            {
                Rectangle result = this.ComputeBounds(true);
                this.ApplyScrollOffset(ref result);
                return result;
            }
        }

        public Rectangle HeaderArea
        {
            get
            {
                Rectangle rectangle = this.PrintArea;
                if (this.document != null)
                {
                    rectangle.X = 0;
                    // The left edge is moved to 0 and the width is taken from the editor's l(true)
                    // rectangle; the vertical extent comes from PrintArea.
                    rectangle.Width = ((SyntaxEditor)this.document.Host()).l(true).Width;
                }
                return rectangle;
            }
        }

        public Rectangle FooterArea
        {
            get
            {
                Rectangle result = this.ClientArea;
                if (this.document != null)
                {
                    if (this.document.LayoutMode() == LayoutMode.c)
                    {
                        bool showGaps = this.document.ShowGaps();
                        // This strip lies directly above the client area, not below it. It is
                        // footerHeight tall with gaps and half that without. Outside LayoutMode.c
                        // an empty rectangle is returned.
                        result = new Rectangle(result.Left, result.Top - ((!showGaps) ? (this.footerHeight / 2) : this.footerHeight), result.Width, (!showGaps) ? (this.footerHeight / 2) : this.footerHeight);
                    }
                    else
                        result = new Rectangle(0, 0, 0, 0);
                }
                return result;
            }
        }

        public Rectangle PageFooterArea
        {
            get
            {
                Rectangle result = this.ClientArea;
                if (this.document != null)
                {
                    if (this.document.LayoutMode() == LayoutMode.c)
                    {
                        bool showGaps = this.document.ShowGaps();
                        // This strip starts at the client area's bottom edge and has the same
                        // height rule as FooterArea.
                        result = new Rectangle(result.Left, result.Bottom, result.Width, (!showGaps) ? (this.footerHeight / 2) : this.footerHeight);
                    }
                    else
                        result = new Rectangle(0, 0, 0, 0);
                }
                return result;
            }
        }

        public HeaderFooterInfo HeaderBand
        {
            get
            {
                return this.headerBand;
            }
            set
            {
                // The existing band object stays in place and receives value through avu.
                // NotifyChanged follows without a relayout request.
                this.headerBand.avu(value);
                this.NotifyChanged();
            }
        }

        public HeaderFooterInfo FooterBand
        {
            get
            {
                return this.footerBand;
            }
            set
            {
                this.footerBand.avu(value);
                this.NotifyChanged();
            }
        }

        public bool ShowHeader
        {
            get
            {
                return this.showHeader;
            }
            set
            {
                // This flag reaches Paint only as the last argument to the footer band's avt call.
                if (this.showHeader != value)
                {
                    this.showHeader = value;
                    this.NotifyChanged();
                }
            }
        }

        public bool SyncWithDocument
        {
            get
            {
                return this.syncWithDocument;
            }
            set
            {
                if (this.syncWithDocument != value)
                {
                    this.syncWithDocument = value;
                    // Turning sync on pulls margins, paper kind, size and orientation from the
                    // document in that order; setting PaperSize after PaperKind lets the
                    // document's size replace the one found by FindPaperSize. Turning it off
                    // changes no settings.
                    if (value && this.document != null)
                    {
                        this.Margins = this.document.PageMargins();
                        this.PaperKind = this.document.PaperKindSetting();
                        this.PaperSize = this.document.PageSize();
                        this.Landscape = this.document.Landscape();
                    }
                }
            }
        }

        public object State
        {
            get
            {
                // Each read creates a new PrintSettingsBinder for this page.
                return new PrintSettingsBinder(this);
            }
            // The value is cast directly, so anything other than a PrintSettingsBinder throws
            // InvalidCastException, and null fails when Attach is called.
            set
            {
                ((PrintSettingsBinder)value).Attach(this);
            }
        }
    }
}
