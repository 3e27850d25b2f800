using System;
using TextSpan = Devart.Shell.TextSpan;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using Devart.Shell;
using Devart.Common;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor {
  /// <summary>
  /// Represents object for highlighting selected markers.
  /// </summary>
  internal class ZalbeLiaTextHighlighter : TextHighlighterBase {
    /// <summary>
    /// Alpha passed to the base class for drawing markers.
    /// </summary>
    private const int Alpha = 64;

    ICodeEditor editor;
    Control nativeEditor;
    ITextEditorEx textEditor;
    bool isWordWrap;

    /// <summary>
    /// Initializes a new instance of the <see cref="ZalbeLiaTextHighlighter"/>.
    /// </summary>
    /// <param name="host"><see cref="IZalbeLiaWindowHost"/></param>
    public ZalbeLiaTextHighlighter(IZalbeLiaWindowHost host, ICodeEditor codeEditor, Control nativeEditor) : base(host, Alpha) {
      this.editor = codeEditor;
      this.nativeEditor = nativeEditor;
      textEditor = (ITextEditorEx)codeEditor;
      SubscribeEvents(true);
    }

    private void SubscribeEvents(bool subscribe) {
      if (subscribe)
        editor.TextPainted += TextPaintedHandler;
      else
        editor.TextPainted -= TextPaintedHandler;
    }

    protected override void UpdateUI() {
      if (!CanUpdateUI)
        return;
      textEditor.Redraw(false);
    }

    protected override bool TextToWindow(Point textPosition, out Point windowPosition) {
      windowPosition = editor.PosToClient(textPosition.Y, textPosition.X);
      return true;
    }

    protected override bool IsMarkerVisible(IHighlightTextMarker marker, Rectangle textRect) {
      TextSpan span = marker.Span;
      // With word wrap on, a long line can wrap across the whole width, so only the vertical
      // overlap is tested.
      if (!isWordWrap)
        return span.Bottom >= textRect.Top && span.Right >= textRect.Left && span.Top <= textRect.Bottom && span.Left <= textRect.Right;
      return span.Bottom >= textRect.Top && span.Top <= textRect.Bottom;
    }

    private Rectangle GetTextRect() {
      int nMin, nMax, nPos, nPage;
      // The vertical scroll range (true) gives the visible lines, and the horizontal range gives
      // the visible columns. Both are converted from display to real text positions.
      editor.GetScrollInfo(true, out nMin, out nMax, out nPos, out nPage);
      int rMin, rMax, rPos, rPage;
      editor.GetScrollInfo(false, out rMin, out rMax, out rPos, out rPage);
      Point rtSrc = new Point(rPos, nPos);
      Point rbSrc = new Point(rPos + rPage, nPos + nPage);
      rtSrc = textEditor.DisplayPointToRealPoint(rtSrc);
      rbSrc = textEditor.DisplayPointToRealPoint(rbSrc);
      return Rectangle.FromLTRB(rtSrc.X, rtSrc.Y, rbSrc.X, rbSrc.Y);
    }

    private void TextPaintedHandler(object sender, TextPaintEventArgs e) {
      // The event may fire for other views, so only paints of our own editor (without one, the active view) are handled.
      if (e.Source != (nativeEditor ?? editor.ActiveEditor))
        return;
      if (markers.Count == 0) {
        // Cleared so no stale visible markers remain once the last marker is removed.
        visibleMarkers = null;
        return;
      }
      isWordWrap = (bool)editor.GetProperty("WordWrap");
      int gutterWidth = (int)editor.GetProperty("GutterWidth");
      Size clientSize = (Size)editor.GetProperty("ClientSize");
      Rectangle bounds = new Rectangle(0, 0, clientSize.Width, clientSize.Height);
      Rectangle textRect = Rectangle.FromLTRB(gutterWidth, bounds.Top, bounds.Right, bounds.Bottom);
      BufferedGraphicsContext context = BufferedGraphicsManager.Current;
      using (BufferedGraphics buffer = context.Allocate(e.Graphics, bounds)) {
        Graphics graphics = buffer.Graphics;
        try {
          // The editor's painted text is copied into the back buffer so markers blend over it, and
          // the whole result reaches the screen in a single render.
          IntPtr dstHdc = graphics.GetHdc();
          IntPtr srcHdc = e.Graphics.GetHdc();
          // Copy the on-screen image into the back buffer

          bool res = UnsafeNativeMethods.BitBlt(dstHdc, bounds.X, bounds.Y, bounds.Width, bounds.Height, srcHdc, bounds.X, bounds.Y,
                                                (int)SafeNativeMethods.TernaryRasterOperations.SRCCOPY);
        }
        finally {
          // Always make sure the necessary handles are released
          graphics.ReleaseHdc();
          // Both device contexts must be released before the Graphics objects are drawn on again.
          e.Graphics.ReleaseHdc();
        }
        Rectangle rc = GetTextRect();
        // Draws the markers in the bitmap we've built up
        DrawMarkers(graphics, textRect, rc);
        // Copy the image from the back buffer to the screen
        buffer.Render();
      }
    }

    public override void Dispose() {
      SubscribeEvents(false);
      base.Dispose();
    }
  }
}
