/*
 * Draws highlight markers over a code editor by hooking its TextPainted event. After the editor
 * has painted a given window, the finished screen image is copied into an off-screen buffer, the
 * markers are drawn on top, and the buffer is rendered back in one step. Marker storage and
 * drawing come from the base class, while this subclass supplies editor-specific coordinate
 * mapping, visibility testing and redraw. Detach unhooks the event and then disposes the
 * highlighter.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Controls;
using App.Highlighting;
 
namespace App.Highlighting
{
    internal class MarkerHighlighter : TextHighlighterBase
    {
        #region Fields

        /// <summary>
        /// Raster operation code passed to BitBlt so that the source pixels are copied unchanged
        /// into the buffer.
        /// </summary>
        private const int SrcCopy = 0x00CC0020;

        private ICodeEditor codeEditor = null;

        private Control window = null;

        private ITextEditorEx textEditor = null;

        /// <summary>
        /// Refreshed from the editor's WordWrap property on each paint that has markers, so it
        /// stays false until the first such paint; IsMarkerVisible depends on it.
        /// </summary>
        private bool wordWrap = false;

        #endregion

        #region Construction

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MarkerHighlighter(IZalbeLiaWindowHost h, ICodeEditor c, Control w)
            : base(h, 64)
        {
            this.window = w;
            this.codeEditor = c;
            // The editor passed in must also implement ITextEditorEx, or this cast throws before
            // the paint event is hooked.
            textEditor = (ITextEditorEx)c;
            HookEditorEvents(true);
        }

        #endregion


        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HookEditorEvents(bool attach)
        {
            if (attach)
            {
                this.codeEditor.TextPainted += new EventHandler<TextPaintEventArgs>(OnTextPainted);
            }
            else
            {
                this.codeEditor.TextPainted -= new EventHandler<TextPaintEventArgs>(OnTextPainted);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UpdateUI()
        {
            if (CanUpdateUI)
                textEditor.Redraw(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool TextToWindow(Point textPoint, out Point clientPoint)
        {
            // Text points hold the column in X and the line in Y, so the line is passed to
            // PosToClient first.
            clientPoint = codeEditor.PosToClient(textPoint.Y, textPoint.X);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool IsMarkerVisible(IHighlightTextMarker marker, Rectangle bounds)
        {
            Devart.Shell.TextSpan ts = marker.Span;
            // Without word wrap a marker must overlap the bounds both vertically and horizontally;
            // with word wrap only the line range is tested and the horizontal position is ignored.
            if (!wordWrap)
                return ts.Bottom >= bounds.Top && ts.Right >= bounds.Left &&
                    ts.Top <= bounds.Bottom && ts.Left <= bounds.Right;
            else
                return ts.Bottom >= bounds.Top &&
                    ts.Top <= bounds.Bottom;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Rectangle GetVisibleTextRect()
        {
            int scrollMin, scrollMax, vertBarWidth, vertPageSize;
            // The first call fills the vertical values and the second fills the horizontal ones;
            // the scroll range outputs are overwritten and not used.
            codeEditor.GetScrollInfo(true, out scrollMin, out scrollMax, out vertBarWidth, out vertPageSize);

            int gutterWidth, textAreaWidth;
            codeEditor.GetScrollInfo(false, out scrollMin, out scrollMax, out gutterWidth, out textAreaWidth);

            Point topLeft = new Point(gutterWidth, vertBarWidth);
            Point bottomRight = new Point(gutterWidth + textAreaWidth, vertBarWidth + vertPageSize);

            // Both corners are converted separately from display to real coordinates, so the
            // rectangle describes the visible text area in the editor's real coordinate space.
            topLeft = textEditor.DisplayPointToRealPoint(topLeft);
            bottomRight = textEditor.DisplayPointToRealPoint(bottomRight);

            return Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
        }

        #endregion

        #region Callbacks

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTextPainted(object o, TextPaintEventArgs args)
        {
            // Paint notifications for any other window of the same editor are ignored.
            if (args.Source != window)
                return;

            if (markers.Count == 0)
            {
                // With no markers, visibleMarkers is cleared and all buffering work is skipped.
                visibleMarkers = null;
                return;
            }

            wordWrap = (bool)codeEditor.GetProperty("WordWrap");
            int gutterWidth = (int)codeEditor.GetProperty("GutterWidth");

            Size s = (Size)codeEditor.GetProperty("ClientSize");
            Rectangle clientRect = new Rectangle(0, 0, s.Width, s.Height);
            // Marker drawing is limited to the area to the right of the gutter.
            Rectangle textRect = Rectangle.FromLTRB(gutterWidth, clientRect.Top, clientRect.Right, clientRect.Bottom);

            using (BufferedGraphics buffer = BufferedGraphicsManager.Current.Allocate(args.Graphics, clientRect))
            {
                Graphics bufG = buffer.Graphics;

                try
                {
                    try
                    {
                        // Copying the image the editor just painted into the buffer lets markers
                        // be layered over the current text; both device contexts are released
                        // before any GDI+ drawing happens.
                        IntPtr dc1 = bufG.GetHdc();
                        IntPtr dc2 = args.Graphics.GetHdc();
                        Devart.Common.UnsafeNativeMethods.BitBlt(dc1, clientRect.X, clientRect.Y, clientRect.Width,
                            clientRect.Height, dc2, clientRect.X, clientRect.Y, SrcCopy);
                    }
                    finally { bufG.ReleaseHdc(); args.Graphics.ReleaseHdc(); }

                    Rectangle lineRect = GetVisibleTextRect();
                    DrawMarkers(bufG, textRect, lineRect);
                }
                finally
                {
                    // Render runs even if marker drawing throws, so the window always receives the
                    // buffered image.
                    buffer.Render();
                }
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Detach()
        {
            // The event is unhooked before Dispose so the editor stops calling into a disposed
            // highlighter.
            HookEditorEvents(false);
            Dispose();
        }
    }
}
