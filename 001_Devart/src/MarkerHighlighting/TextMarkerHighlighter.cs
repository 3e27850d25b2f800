/*
 * Draws highlight markers over a code editor's text after the editor has painted it. The
 * constructor subscribes to TextPainted, and Detach unsubscribes and disposes. On each paint from
 * its own editor control, the handler reads word wrap, gutter width and client size. It copies the
 * painted client area into an off-screen buffer, draws the markers into it to the right of the
 * gutter, and renders the result back. IsMarkerVisible uses the word-wrap flag stored during that
 * paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace MarkerHighlighting
{
	internal class TextMarkerHighlighter : TextHighlighterBase
	{
		private const int Srccopy = 0x00CC0020;

		private ICodeEditor codeEditor;
		private Control editorControl;
		private ITextEditorEx textEditor;
		private bool wordWrap;

		public TextMarkerHighlighter(IZalbeLiaWindowHost host, ICodeEditor codeEditor, Control editorControl)
			: base(host, 64)
		{
			this.codeEditor = codeEditor;
			this.editorControl = editorControl;
			textEditor = (ITextEditorEx)codeEditor;
			SubscribeEvents(true);
		}

		private void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
				((ITextEditor)codeEditor).TextPainted += OnTextPainted;
			else
				((ITextEditor)codeEditor).TextPainted -= OnTextPainted;
		}

		protected override void UpdateUI()
		{
			if (CanUpdateUI)
				textEditor.Redraw(false);
		}

		protected override bool TextToWindow(Point textPoint, out Point windowPoint)
		{
			// PosToClient takes the line first, so the point's Y is passed before its X; the
			// conversion is always reported as successful.
			windowPoint = ((ITextEditor)codeEditor).PosToClient(textPoint.Y, textPoint.X);
			return true;
		}

		protected override bool IsMarkerVisible(IHighlightTextMarker marker, Rectangle visibleRect)
		{
			TextSpan span = marker.Span;
			if (wordWrap)
				return span.Bottom >= visibleRect.Top && span.Top <= visibleRect.Bottom;

			return span.Bottom >= visibleRect.Top && span.Right >= visibleRect.Left
				&& span.Top <= visibleRect.Bottom && span.Left <= visibleRect.Right;
		}

		private Rectangle GetVisibleTextRect()
		{
			int min, max, topLine, visibleLines;
			((ITextEditor)codeEditor).GetScrollInfo(true, out min, out max, out topLine, out visibleLines);
			int leftColumn, visibleColumns;
			((ITextEditor)codeEditor).GetScrollInfo(false, out min, out max, out leftColumn, out visibleColumns);

			Point topLeft = new Point(leftColumn, topLine);
			Point bottomRight = new Point(leftColumn + visibleColumns, topLine + visibleLines);
			topLeft = textEditor.DisplayPointToRealPoint(topLeft);
			bottomRight = textEditor.DisplayPointToRealPoint(bottomRight);
			return Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
		}

		private void OnTextPainted(object sender, TextPaintEventArgs e)
		{
			// Paints raised for any other source are ignored.
			if (e.Source != editorControl)
				return;

			if (markers.Count == 0)
			{
				visibleMarkers = null;
				return;
			}

			IPropertyProvider properties = (IPropertyProvider)codeEditor;
			wordWrap = (bool)properties.GetProperty("WordWrap");
			int gutterWidth = (int)properties.GetProperty("GutterWidth");
			Size clientSize = (Size)properties.GetProperty("ClientSize");
			Rectangle clientRect = new Rectangle(0, 0, clientSize.Width, clientSize.Height);
			Rectangle textRect = Rectangle.FromLTRB(gutterWidth, clientRect.Top, clientRect.Right, clientRect.Bottom);

			using (BufferedGraphics buffer = BufferedGraphicsManager.Current.Allocate(e.Graphics, clientRect))
			{
				Graphics graphics = buffer.Graphics;
				try
				{
					IntPtr targetDc, sourceDc;
					// Both device contexts are released in the finally block before markers are
					// drawn on the buffer's Graphics.
					try
					{
						targetDc = graphics.GetHdc();
						sourceDc = e.Graphics.GetHdc();
						UnsafeNativeMethods.BitBlt(targetDc, clientRect.X, clientRect.Y, clientRect.Width, clientRect.Height,
							sourceDc, clientRect.X, clientRect.Y, Srccopy);
					}
					finally
					{
						graphics.ReleaseHdc();
						e.Graphics.ReleaseHdc();
					}

					Rectangle visibleRect = GetVisibleTextRect();
					DrawMarkers(graphics, textRect, visibleRect);
				}
				finally
				{
					// Rendering in finally writes the buffer back even if marker drawing throws.
					buffer.Render();
				}
			}
		}

		public void Detach()
		{
			SubscribeEvents(false);
			base.Dispose();
		}
	}
}
