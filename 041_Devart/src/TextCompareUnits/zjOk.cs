/*
 * Adds a hover preview to a text compare unit's difference map. The host lazily builds one
 * embedded code editor and turns each of its paints into a Render event. When the mouse moves over
 * the map panel, the unit takes a screenshot of the editor, draws the changed blocks from both
 * result containers onto it, crops a band of lines matching the cursor position and shows that
 * band as a fixed tooltip beside the vertical scroll bar. The screenshot and crop are cached in a
 * shared preview state and dropped when the text, the "Text" options or the colors change, so the
 * next hover rebuilds them. While the cursor is over the map, its paint handler draws a
 * translucent indicator over the previewed band.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.SytaTor;
using Devart.SytaTor.TextComparer;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.IoC;
using Devart.Shell.TextCompare;

namespace TextCompareUnits
{
    /// <summary>
    /// Supplies the editor to the compare unit and raises Render with a renderer bound to each
    /// paint's graphics.
    /// </summary>
    internal class TextComparableHost : IComparableHost, IDisposable
    {
        private ILanguageService languageService;

        /// <summary>
        /// Created on the first GetEditor call and reused afterwards; Dispose releases it and sets
        /// it back to null, so a later call would build a new one.
        /// </summary>
        private ICodeEditor editor;

        public TextComparableHost(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        public ITextEditorEx GetEditor()
        {
            if (editor == null)
            {
                // The editor is set up as a plain embedded view with no gutter, outlining, split
                // or border, and it takes its popup menu from the "TextComparePopup" command bar.
                editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Code);
                ((IPropertyProvider)editor).SetProperty("GutterVisible", (object)false);
                ((IPropertyProvider)editor).SetProperty("AllowOutlining", (object)false);
                ((IPropertyProvider)editor).SetProperty("DrawLineModifiers", (object)false);
                ((IPropertyProvider)editor).SetProperty("DrawStatementContours", (object)false);
                ((IPropertyProvider)editor).SetProperty("Inplaced", (object)true);
                ((IPropertyProvider)editor).SetProperty("AllowSplit", (object)false);
                ((IPropertyProvider)editor).SetProperty("BorderVisible", (object)false);
                ((IPropertyProvider)editor).SetProperty("EolSymbol", (object)'n');
                ((IPropertyProvider)editor).SetProperty("HighlightCurrentLine", (object)false);
                // Without a language service the editor keeps the source it was created with.
                if (languageService != null)
                {
                    editor.Source = languageService.CreateSource();
                }

                ICommandBar popupBar = ServiceManager.CommandBars["TextComparePopup"];
                ((IPropertyProvider)editor).SetProperty("PopupMenuBar", (object)popupBar);
            }

            return (ITextEditorEx)editor;
        }

        public event RenderEventHandler Render;

        /// <summary>
        /// A null parent only detaches the editor from its current parent. Otherwise the editor
        /// fills the parent, and the parent's own parent gets 1-pixel padding, so a non-null parent
        /// is expected to sit inside another control. The paint handler is removed before it is
        /// added, so repeated calls leave a single subscription.
        /// </summary>
        public void SetParent(IServiceProvider serviceProvider, System.Windows.Forms.Control parent)
        {
            System.Windows.Forms.Control control = GetEditor() as System.Windows.Forms.Control;
            if (parent == null)
            {
                if (control.Parent != null)
                {
                    control.Parent.Controls.Remove(control);
                }

                return;
            }

            parent.Parent.Padding = new System.Windows.Forms.Padding(1);
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            control.Parent = parent;
            ((ITextEditor)editor).TextPainted -= OnTextPainted;
            ((ITextEditor)editor).TextPainted += OnTextPainted;
        }

        /// <summary>
        /// Builds a new renderer from the editor and this paint's Graphics each time, so
        /// subscribers draw on the current paint surface. Nothing is built when there are no
        /// subscribers.
        /// </summary>
        private void OnTextPainted(object sender, TextPaintEventArgs e)
        {
            if (Render != null)
            {
                Render(this, new RenderEventArgs((IDiffEditorRenderer)new GdiPlusEditorRenderer(editor, ((System.Windows.Forms.PaintEventArgs)e).Graphics)));
            }
        }

        private void OnRender(object sender, RenderEventArgs e)
        {
            if (Render != null)
            {
                Render(this, e);
            }
        }

        /// <summary>
        /// Repeated calls do nothing once the editor has been released.
        /// </summary>
        public void Dispose()
        {
            if (editor != null)
            {
                ((IDisposable)editor).Dispose();
                editor = null;
            }
        }
    }
    
    
    
    /// <summary>
    /// The unit creates its host once and reuses it, and it owns the tooltip controller and preview
    /// state that the map panel handlers share.
    /// </summary>
    internal class SqlTextCompareUnit : CompareUnit
    {
        /// <summary>
        /// Groups the colors, the located scroll bar and the cached bitmaps. Dispose releases only
        /// the two bitmaps; the scroll bar reference is left in place.
        /// </summary>
        private class MapPreviewState : IDisposable
        {
            private Color backgroundColor;

            private Color borderColor;

            private Color indicatorColor;

            private System.Windows.Forms.Control scrollBar;

            /// <summary>
            /// Image of the editor content with changed blocks drawn on it. It is built on the
            /// first qualifying hover and reused until ClearImages.
            /// </summary>
            private Bitmap screenshot;

            /// <summary>
            /// Band of Screenshot currently shown as the tooltip image.
            /// </summary>
            private Bitmap preview;

            private int padding;

            private int lineCount;

            /// <summary>
            /// Height in map pixels of one editor line, computed in CreateScreenshot and used to
            /// place the indicator and the tooltip.
            /// </summary>
            private int mapLineHeight;

            public Color BackgroundColor
            {
                get { return backgroundColor; }
                set { backgroundColor = value; }
            }

            public Color BorderColor
            {
                get { return borderColor; }
                set { borderColor = value; }
            }

            public Color IndicatorColor
            {
                get { return indicatorColor; }
                set { indicatorColor = value; }
            }

            public System.Windows.Forms.Control ScrollBar
            {
                get { return scrollBar; }
                set { scrollBar = value; }
            }

            public Bitmap Screenshot
            {
                get { return screenshot; }
                set { screenshot = value; }
            }

            public Bitmap Preview
            {
                get { return preview; }
                set { preview = value; }
            }

            public int Padding
            {
                get { return padding; }
                set { padding = value; }
            }

            public int LineCount
            {
                get { return lineCount; }
                set { lineCount = value; }
            }

            public int MapLineHeight
            {
                get { return mapLineHeight; }
                set { mapLineHeight = value; }
            }

            public void Dispose()
            {
                ClearImages();
            }

            /// <summary>
            /// Disposes each bitmap and sets it to null. A bitmap that is already null is skipped,
            /// so calling this again has no effect.
            /// </summary>
            public void ClearImages()
            {
                if (Screenshot != null)
                {
                    Screenshot.Dispose();
                    Screenshot = null;
                }

                if (Preview != null)
                {
                    Preview.Dispose();
                    Preview = null;
                }
            }
        }
        
        

        private TextComparableHost comparableHost;
        

        private ILanguageService languageService;
        
        public event EventHandler EditorChanged;

        private ToolTipController toolTipController;

        /// <summary>
        /// Pixels of padding on each side of the tooltip image; it is also copied into
        /// previewState.Padding.
        /// </summary>
        private readonly int toolTipPadding = 4;

        /// <summary>
        /// Number of editor lines shown in the preview and covered by the map indicator.
        /// </summary>
        private readonly int previewLineCount = 5;

        /// <summary>
        /// Screenshot offset of the last crop, -1 before any. A new crop is made only when the
        /// offset changes or no preview exists.
        /// </summary>
        private int lastPreviewOffset = -1;

        private MapPreviewState previewState;

        public override int InitialLine
        {
            get
            {
                return 0;
            }
        }

        public SqlTextCompareUnit(IocServiceProvider serviceProvider, TextCompareControl compareControl, HostPanel hostPanel, ILanguageService languageService)
            : base(serviceProvider, compareControl, hostPanel)
        {
            this.languageService = languageService;
            NavigateHelper.ImageList = ServiceManager.Images.ImageList;
            NavigateHelper.NextDifferenceImageIndex = ServiceManager.Images.GetImageIndex(4401);
            NavigateHelper.PreviousDifferenceImageIndex = ServiceManager.Images.GetImageIndex(4400);
            previewState = new MapPreviewState();
            previewState.Padding = toolTipPadding;
            previewState.LineCount = previewLineCount;
            // The tooltip sizes and draws itself through CalcSize and CustomDraw. AutoPopDelay at
            // int.MaxValue keeps the hint visible until the mouse leaves the map or a new ShowHint
            // replaces it.
            toolTipController = new ToolTipController();
            toolTipController.CalcSize += OnToolTipCalcSize;
            toolTipController.CustomDraw += OnToolTipCustomDraw;
            toolTipController.ShowShadow = true;
            toolTipController.AutoPopDelay = int.MaxValue;
            ((System.Windows.Forms.Control)MapPanel).MouseMove += OnMapPanelMouseMove;
            ((System.Windows.Forms.Control)MapPanel).MouseLeave += OnMapPanelMouseLeave;
            ((System.Windows.Forms.Control)MapPanel).Paint += OnMapPanelPaint;
            // Any text change makes the cached screenshot stale.
            TextChanged += OnTextChanged;
            ServiceManager.Options.OptionsChanged += OnOptionsChanged;
        }

        /// <summary>
        /// The option service is checked before ServiceManager.Options is touched. Only then is the
        /// options handler removed.
        /// </summary>
        public override void Dispose()
        {
            if (toolTipController != null)
            {
                ((System.ComponentModel.Component)toolTipController).Dispose();
                toolTipController = null;
            }

            if (previewState != null)
            {
                previewState.Dispose();
                previewState = null;
            }

            if (ServiceManager.IsServiceLoaded<IOptionService>())
            {
                ServiceManager.Options.OptionsChanged -= OnOptionsChanged;
            }

            base.Dispose();
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            previewState.ClearImages();
        }

        /// <summary>
        /// Depth-first search in child order. Each child is tested before its descendants, the
        /// first vertical IScrollBar found wins, and the result is null when there is none.
        /// </summary>
        private System.Windows.Forms.Control FindVerticalScrollBar(System.Windows.Forms.Control parent)
        {
            foreach (System.Windows.Forms.Control control in parent.Controls)
            {
                IScrollBar scrollBar2 = control as IScrollBar;
                if (scrollBar2 != null && scrollBar2.ScrollBarType == ScrollBarType.Vertical)
                {
                    return control;
                }

                System.Windows.Forms.Control verticalScrollBar = FindVerticalScrollBar(control);
                if (verticalScrollBar != null)
                {
                    return verticalScrollBar;
                }
            }

            return null;
        }

        private void CreateScreenshot()
        {
            previewState.Screenshot = Editor.GetScreenshot();
            using (Graphics graphics = Graphics.FromImage(previewState.Screenshot))
            {
                List<BlockBound> list = new List<BlockBound>();
                GdiPlusEditorRenderer renderer = new GdiPlusEditorRenderer(Editor, graphics);
                CollectBlockBounds(renderer, RightResultsContainer.Results, list);
                CollectBlockBounds(renderer, LeftResultsContainer.Results, list);
                DrawChangedBlocks(renderer, list);
            }

            previewState.MapLineHeight = MapParams.MapHeight * (int)Editor.GetLineHeight() / previewState.Screenshot.Height;
            if (previewState.ScrollBar == null)
            {
                previewState.ScrollBar = FindVerticalScrollBar(HostPanel);
            }
        }

        /// <summary>
        /// Converts the map y to a screenshot pixel offset, snaps it down to a line boundary, moves
        /// it one line further when positive, then clamps it so a full preview fits. For example,
        /// TopPoint 10, y 110, imageHeight 1600, MapHeight 400 and lineHeight 16 give 100*4 = 400,
        /// snapped to 400, plus 16 = 416. With a preview height of 80, an offset of 1584 would be
        /// clamped to 1520.
        /// </summary>
        private int GetPreviewOffset(System.Drawing.Point location, int imageHeight, int width, int previewHeight, int lineHeight)
        {
            double offsetOnMap = location.Y - MapParams.TopPoint;
            double scale = (double)imageHeight / (double)MapParams.MapHeight;
            int offset = (int)(offsetOnMap * scale);
            offset = offset / lineHeight * lineHeight;
            if (offset > 0)
            {
                offset += lineHeight;
            }

            if (imageHeight - offset < previewHeight)
            {
                offset = imageHeight - previewHeight;
            }
            else if (offset < 0)
            {
                offset = 0;
            }

            return offset;
        }

        /// <summary>
        /// Copies the rows from top to top+height of the first width columns at 1:1 scale into a
        /// new bitmap, which the caller owns and must dispose.
        /// </summary>
        private Bitmap CropImage(Bitmap source, int top, int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawImage(source, new Rectangle(0, 0, width, height), new Rectangle(0, top, width, height),
                    GraphicsUnit.Pixel);
            }

            return bitmap;
        }

        /// <summary>
        /// Each visible non-equal block adds a Start and an End bound at its pixel coordinates. The
        /// list is re-sorted by coordinate only when it already held bounds and this call added
        /// more, which merges the right and left bounds into one order on the second call.
        /// </summary>
        private void CollectBlockBounds(IDiffEditorRenderer renderer, IComparedBlocks blocks, List<BlockBound> bounds)
        {
            int oldListCount = bounds.Count;
            VisitVisibleBlocks(blocks, delegate(IComparedBlock block, BlockCoords coords)
            {
                ComparisonState state = block.Result.State;
                bounds.Add(new BlockBound(coords.Y1, state, false, false, BlockBoundType.Start));
                bounds.Add(new BlockBound(coords.Y2, state, false, false, BlockBoundType.End));
            });
            if (oldListCount > 0 && bounds.Count > oldListCount)
            {
                bounds.Sort(delegate(BlockBound block1, BlockBound block2)
                {
                    return block1.Coord.CompareTo(block2.Coord);
                });
            }
        }

        private void VisitVisibleBlocks(IComparedBlocks blocks, BlockVisitMethod visit)
        {
            if (!CompareControl.ShowDifferences || !CompareControl.IsCompareAllowed(this))
            {
                return;
            }

            if (blocks.Count == 0)
            {
                return;
            }

            _ = previewState.Screenshot.Width;
            double lineHeight = Editor.GetLineHeight();
            // The visit stops at the first block that starts at or below the screenshot height
            // plus one line.
            double bottom = previewState.Screenshot.Height;
            bottom += lineHeight;
            int startIndex = blocks.GetBlockIndexByLine(GetLineIndexByYCoordinate(0));
            if (startIndex < 0)
            {
                startIndex = 0;
            }

            if (startIndex > 0 && blocks[startIndex - 1].Scope.EndLine == blocks[startIndex].Scope.StartLine)
            {
                startIndex--;
            }

            // -2 lies below any real coordinate, so the first non-equal block is never treated as
            // overlapping.
            int lastBottom = -2;
            for (int i = startIndex; i < blocks.Count; i++)
            {
                IComparedBlock comparedBlock = blocks[i];
                BlockCoords coords = new BlockCoords(comparedBlock.Scope.StartLine * (int)lineHeight,
                    comparedBlock.Scope.EndLine * (int)lineHeight);
                if (coords.Y1 >= bottom)
                {
                    break;
                }

                if (comparedBlock.Result.State != ComparisonState.Equal)
                {
                    // The block starts above the previously visited block's bottom.
                    if (coords.Y1 < lastBottom)
                    {
                        // The block lies wholly inside the area already covered. The loop jumps to
                        // the block that holds lastBottom's line, and it stops when that would not
                        // move forward, which prevents an endless loop.
                        if (coords.Y2 <= lastBottom)
                        {
                            int blockIndexByLine = blocks.GetBlockIndexByLine(GetLineIndexByYCoordinate(lastBottom));
                            if (blockIndexByLine <= i)
                            {
                                break;
                            }

                            i = blockIndexByLine - 1;
                            continue;
                        }

                        // A block that reaches past the covered area is clipped to start at
                        // lastBottom, so the visited ranges do not overlap.
                        if (lastBottom >= 0)
                        {
                            coords = new BlockCoords(lastBottom, coords.Y2);
                        }
                    }

                    lastBottom = coords.Y2;
                    visit(comparedBlock, coords);
                }
            }
        }

        /// <summary>
        /// Tooltip size is the image size plus padding on both sides, e.g. a 300x80 image gives
        /// 308x88.
        /// </summary>
        private void OnToolTipCalcSize(object sender, ToolTipControllerCalcSizeEventArgs e)
        {
            e.Size = new Size(e.ShowInfo.ToolTipImage.Size.Width + toolTipPadding * 2,
                e.ShowInfo.ToolTipImage.Size.Height + toolTipPadding * 2);
        }

        /// <summary>
        /// The border rectangle is shrunk by one pixel so its right and bottom edges stay inside
        /// the bounds. Setting Handled stops the default tooltip drawing.
        /// </summary>
        private void OnToolTipCustomDraw(object sender, ToolTipControllerCustomDrawEventArgs e)
        {
            Image toolTipImage = e.ShowInfo.ToolTipImage;
            e.Cache.Graphics.Clear(previewState.BackgroundColor);
            e.Cache.Graphics.DrawRectangle(e.Cache.GetPen(previewState.BorderColor),
                new Rectangle(e.Bounds.Location, new Size(e.Bounds.Width - 1, e.Bounds.Height - 1)));
            e.Cache.Graphics.DrawImage(toolTipImage, new System.Drawing.Point(toolTipPadding, toolTipPadding));
            e.Handled = true;
        }

        /// <summary>
        /// Draws only when a screenshot exists and the cursor is inside the panel. The band starts
        /// one map line above the cursor and is MapLineHeight*LineCount tall, e.g. 4*5 = 20 pixels
        /// from y 46 for a cursor at y 50. It is clamped to the map bottom and then kept from
        /// rising above TopPoint.
        /// </summary>
        private void OnMapPanelPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (previewState.Screenshot == null)
            {
                return;
            }

            System.Drawing.Point point =
                ((System.Windows.Forms.Control)MapPanel).PointToClient(System.Windows.Forms.Cursor.Position);
            if (point.X < 0 || point.Y < 0 || point.X > ((System.Windows.Forms.Control)MapPanel).Width ||
                point.Y > ((System.Windows.Forms.Control)MapPanel).Height)
            {
                return;
            }

            using (SolidBrush brush = new SolidBrush(Color.FromArgb(150, previewState.IndicatorColor)))
            {
                using (Pen pen = new Pen(previewState.BorderColor))
                {
                    int top = ((System.Windows.Forms.Control)MapPanel)
                        .PointToClient(System.Windows.Forms.Cursor.Position).Y - previewState.MapLineHeight;
                    int height = previewState.MapLineHeight * previewState.LineCount;
                    if (top < 0)
                    {
                        top = 0;
                    }
                    else if (top + height > MapParams.MapHeight)
                    {
                        top = MapParams.MapHeight - height;
                    }

                    if (top < MapParams.TopPoint)
                    {
                        top = MapParams.TopPoint;
                    }

                    Rectangle rect = new Rectangle(0, top, ((System.Windows.Forms.Control)MapPanel).Width - 1,
                        height - 1);
                    e.Graphics.FillRectangle(brush, rect);
                    e.Graphics.DrawRectangle(pen, rect);
                }
            }
        }

        /// <summary>
        /// The repaint erases the indicator, because the paint handler draws nothing once the
        /// cursor is outside the panel.
        /// </summary>
        private void OnMapPanelMouseLeave(object sender, EventArgs e)
        {
            toolTipController.HideHint();
            ((System.Windows.Forms.Control)MapPanel).Invalidate();
        }

        /// <summary>
        /// The preview appears only when the map is valid, the editor has no vertical scroll (page
        /// not below max), there is at least one difference, and the preview height fits the host.
        /// The preview is 75% of the host width rounded up, e.g. 801 gives 601.
        /// </summary>
        private void OnMapPanelMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            bool noDifferences = RightResultsContainer.Results.Count == 0 && LeftResultsContainer.Results.Count == 0;
            ((ITextEditor)Editor).GetScrollInfo(true, out var _, out var nPage, out var _, out var nMax);
            bool hasScroll = nPage < nMax;
            int previewHeight = (int)Editor.GetLineHeight() * previewState.LineCount;
            int width = (int)Math.Ceiling((double)((System.Windows.Forms.Control)HostPanel).Width * 0.75);
            if (!MapParams.IsValid | hasScroll | noDifferences || previewHeight > ((System.Windows.Forms.Control)HostPanel).Height)
            {
                return;
            }

            if (previewState.Screenshot == null)
            {
                CreateScreenshot();
            }

            int offset = GetPreviewOffset(new System.Drawing.Point(e.X, e.Y), previewState.Screenshot.Height, width, previewHeight,
                (int)Editor.GetLineHeight());
            if (offset != lastPreviewOffset || previewState.Preview == null)
            {
                previewState.Preview?.Dispose();
                previewState.Preview = CropImage(previewState.Screenshot, offset, width, previewHeight);
            }

            ToolTipControllerShowEventArgs toolTipControllerShowEventArgs = new ToolTipControllerShowEventArgs();
            toolTipControllerShowEventArgs.Rounded = false;
            toolTipControllerShowEventArgs.ToolTipLocation = ToolTipLocation.Fixed;
            toolTipControllerShowEventArgs.ToolTipType = ToolTipType.Standard;
            toolTipControllerShowEventArgs.ToolTipImage = previewState.Preview;
            // The tooltip text is taken from the current preview bitmap's hash code, and the
            // bitmap itself is set as the selected object.
            toolTipControllerShowEventArgs.ToolTip = previewState.Preview.GetHashCode().ToString();
            ((ToolTipControllerEventArgsBase)toolTipControllerShowEventArgs).SelectedObject = previewState.Preview;
            System.Drawing.Point position = System.Windows.Forms.Cursor.Position;
            // The vertical position starts one map line above the cursor, offset by TopPoint.
            int y = System.Windows.Forms.Cursor.Position.Y - MapParams.TopPoint - previewState.MapLineHeight;
            int doublePadding = toolTipPadding * 2;
            System.Drawing.Point hostOrigin = ((System.Windows.Forms.Control)HostPanel).PointToScreen(System.Drawing.Point.Empty);
            // When the scroll bar is on the left, the tooltip goes just right of the map and the
            // scroll bar. Otherwise it is right-aligned so that its padded width ends before them.
            // Without a scroll bar, the plain cursor position is used.
            if (previewState.ScrollBar != null)
            {
                position = IsVerticalScrollBarInLeft
                    ? new System.Drawing.Point(hostOrigin.X + ((System.Windows.Forms.Control)MapPanel).Width + previewState.ScrollBar.Width, y)
                    : new System.Drawing.Point(hostOrigin.X + ((System.Windows.Forms.Control)HostPanel).Width - (((System.Windows.Forms.Control)MapPanel).Width + previewState.ScrollBar.Width + previewState.Preview.Width + doublePadding), y);
            }

            // Keeps the padded tooltip within the host panel's vertical screen bounds.
            if (position.Y < hostOrigin.Y)
            {
                position.Y = hostOrigin.Y;
            }
            else if (position.Y + previewState.Preview.Height + doublePadding > hostOrigin.Y + ((System.Windows.Forms.Control)HostPanel).Height)
            {
                position.Y = hostOrigin.Y + ((System.Windows.Forms.Control)HostPanel).Height - previewState.Preview.Height - doublePadding;
            }

            lastPreviewOffset = offset;
            toolTipController.ShowHint(toolTipControllerShowEventArgs, position);
            ((System.Windows.Forms.Control)MapPanel).Invalidate();
        }

        /// <summary>
        /// Only changes in the "Text" option group invalidate the cached images.
        /// </summary>
        private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == "Text")
            {
                previewState.ClearImages();
            }
        }

        /// <summary>
        /// Does nothing when no ColorProvider can be resolved. Otherwise it stores the three
        /// preview colors and drops the cached images so they are rebuilt on the next hover.
        /// </summary>
        public void UpdateColors()
        {
            if (((IocContainer)ServiceProvider).CanResolve(typeof(ColorProvider)))
            {
                ColorProvider colorProvider = ((IocContainer)ServiceProvider).Resolve<ColorProvider>();
                previewState.BackgroundColor = colorProvider.GetColor(ColorIndex.DifferentBackground);
                previewState.BorderColor = colorProvider.GetColor(ColorIndex.DifferentScrollMap);
                previewState.IndicatorColor = colorProvider.GetColor(ColorIndex.DifferentIndicator);
                previewState.ClearImages();
            }
        }

        /// <summary>
        /// Returns the same host on every call, created with the unit's language service.
        /// </summary>
        protected override IComparableHost CreateComparableHost()
        {
            if (comparableHost == null)
            {
                comparableHost = new TextComparableHost(languageService);
            }

            return comparableHost;
        }

        /// <summary>
        /// Subscribers are notified before the base class handles the change.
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
