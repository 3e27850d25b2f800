using System;
using TextSpan = Devart.Shell.TextSpan;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.Highlighting
{
    /// <summary>
    /// Represents a light-weight text highlighter which renders markers on the text surface.
    /// </summary>
    internal class TextMarkerHighlighter : TextHighlighterBase
    {
        /// <summary>
        /// Raster operation code passed to BitBlt for a straight copy of the source pixels.
        /// </summary>
        private const int SrcCopy = 0x00CC0020;

        private ICodeEditor ce;
        private Control textSurface;
        private ITextEditorEx textEditorEx;
        private bool wordWrap;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextMarkerHighlighter"/> class.
        /// </summary>
        /// <param name="host">Host of the automatically displayed windows.</param>
        /// <param name="codeEditor">The code editor.</param>
        /// <param name="textSurface">The text surface control.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TextMarkerHighlighter(IZalbeLiaWindowHost host, ICodeEditor codeEditor, Control textSurface)
            : base(host, 64)
        {
            ce = codeEditor;
            this.textSurface = textSurface;
            // The code editor must also implement ITextEditorEx; the cast throws otherwise.
            textEditorEx = (ITextEditorEx)codeEditor;

            AttachEvents(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AttachEvents(bool attach)
        {
            if (attach)
                ce.TextPainted += OnTextView_Paint;
            else
                ce.TextPainted -= OnTextView_Paint;
        }

        /// <summary>
        /// When overriden in a derived class, this method should update the UI after correctly filling the Markers collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void UpdateUI()
        {
            // Redraw is skipped while updates are suppressed; the paint handler draws markers on
            // the next repaint.
            if (CanUpdateUI)
                textEditorEx.Redraw(false);
        }

        /// <summary>
        /// Transforms the specified point from text coordinates to client coordinates.
        /// </summary>
        /// <param name="realPt">The point in text coordinates.</param>
        /// <param name="windowPt">The resulting point in client coordinates.</param>
        /// <returns>
        /// Always true.
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool TextToWindow(Point realPt, out Point windowPt)
        {
            // Text points hold column in X and line in Y, while PosToClient takes line first.
            windowPt = ce.PosToClient(realPt.Y, realPt.X);
            return true;
        }

        /// <summary>
        /// Determines whether the passed marker is visible.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="currentView">The current view range.</param>
        /// <returns>
        /// True if the specified marker is visible; otherwise, false.
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool IsMarkerVisible(IHighlightTextMarker marker, Rectangle currentView)
        {
            TextSpan span = marker.Span;
            // Without word wrap a marker must overlap the view both by line and by column.
            if (!wordWrap)
            {
                return span.Bottom >= currentView.Top && span.Right >= currentView.Left &&
                    span.Top <= currentView.Bottom && span.Left <= currentView.Right;
            }
            // With word wrap long lines fold into view, so only the line range is tested.
            return span.Bottom >= currentView.Top && span.Top <= currentView.Bottom;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Rectangle GetIntervalBounds()
        {
            int width3, height4, max1, min2, min1, max2, page1, page2;
            // Vertical scroll position and page size give the first visible line and the number of
            // visible lines.
            ce.GetScrollInfo(true, out width3, out height4, out min1, out page1);
            ce.GetScrollInfo(false, out width3, out height4, out min2, out page2);

            // Despite its name this is the top-left corner: horizontal offset paired with first
            // visible line.
            Point bottomRight = new Point(min2, min1);
            Point topLeft = new Point(min2 + page2, min1 + page1);

            bottomRight = textEditorEx.DisplayPointToRealPoint(bottomRight);
            topLeft = textEditorEx.DisplayPointToRealPoint(topLeft);

            // Rectangle of the visible text area in text coordinates; for example lines 10 to 40
            // and columns 0 to 80 give a 80 by 30 rectangle.
            Rectangle intervalA = Rectangle.FromLTRB(bottomRight.X, bottomRight.Y, topLeft.X, topLeft.Y);

            return intervalA;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnTextView_Paint(object sender, TextPaintEventArgs e)
        {
            // The editor raises TextPainted for several surfaces; markers belong only to this one.
            if (e.Source != textSurface)
                return;

            if (markers.Count == 0)
            {
                // Clearing the visible set stops stale markers being hit tested after all markers
                // are removed.
                visibleMarkers = null;
                return;
            }

            wordWrap = (bool)ce.GetProperty("WordWrap");
            int gutterWidth = (int)ce.GetProperty("GutterWidth");
            Size clientSize = (Size)ce.GetProperty("ClientSize");

            Rectangle clientRect = new Rectangle(0, 0, clientSize.Width, clientSize.Height);
            // The clip starts right of the gutter so markers never draw over line numbers.
            Rectangle clipRect = Rectangle.FromLTRB(gutterWidth, clientRect.Top, clientRect.Right, clientRect.Bottom);

            using (BufferedGraphics buffer = BufferedGraphicsManager.Current.Allocate(e.Graphics, clientRect))
            {
                Graphics g = buffer.Graphics;
                try
                {
                    try
                    {
                        // The already painted text is copied into the back buffer so markers are
                        // drawn on top of it and shown in one render without flicker.
                        IntPtr hdc = g.GetHdc();
                        IntPtr hdc2 = e.Graphics.GetHdc();
                        UnsafeNativeMethods.BitBlt(hdc, clientRect.X, clientRect.Y, clientRect.Width, clientRect.Height,
                            hdc2, clientRect.X, clientRect.Y, SrcCopy);
                    }
                    finally
                    {
                        // Both device contexts must be released before the Graphics objects are
                        // used again, even if BitBlt fails.
                        g.ReleaseHdc();
                        e.Graphics.ReleaseHdc();
                    }

                    Rectangle intervalBounds = GetIntervalBounds();
                    DrawMarkers(g, clipRect, intervalBounds);
                }
                finally
                {
                    // Rendered in finally so the copied text is shown even if drawing markers
                    // throws.
                    buffer.Render();
                }
            }
        }

        /// <summary>
        /// Detaches the highlighter from the editor and disposes it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Detach()
        {
            AttachEvents(false);
            // Events are detached before disposing so no paint callback reaches a disposed
            // highlighter.
            Dispose();
        }
    }
}
