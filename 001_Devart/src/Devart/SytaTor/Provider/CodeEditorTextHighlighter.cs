/*
 * Draws highlight markers on top of a code editor control. The constructor subscribes to the
 * editor's TextPainted event. On each paint of its own control, the handler reads word wrap,
 * gutter width and client size, and works out the drawing area to the right of the gutter and the
 * visible text range. It then hands these to the base DrawMarkers. Opaque four-point markers are
 * redrawn as text on the brace background colour, and other markers are drawn by the base class.
 * Detach must be called to unhook the event and dispose.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using VelneNo.Editor;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.Provider
{
	internal class CodeEditorTextHighlighter : TextHighlighterBase
	{
		private readonly ICodeEditor codeEditor;

		private readonly Control editorControl;

		private readonly ITextEditorEx textEditorEx;

		/// <summary>
		/// Cached from the editor on each paint; when true, IsMarkerVisible compares only lines,
		/// not columns.
		/// </summary>
		private bool wordWrap;

		public CodeEditorTextHighlighter(IZalbeLiaWindowHost host, ICodeEditor editor, Control control) : base(host)
		{
			codeEditor = editor;
			editorControl = control;
			textEditorEx = (ITextEditorEx)editor;
			HookTextPainted(attach: true);
		}

		private void HookTextPainted(bool attach)
		{
			if (attach)
			{
				codeEditor.TextPainted += new EventHandler<TextPaintEventArgs>(OnTextPainted);
			}
			else
			{
				codeEditor.TextPainted -= new EventHandler<TextPaintEventArgs>(OnTextPainted);
			}
		}

		protected override void UpdateUI()
		{
			if (base.CanUpdateUI)
			{
				textEditorEx.Redraw(false);
			}
		}

		protected override bool TextToWindow(Point position, out Point clientPoint)
		{
			// PosToClient takes the line (Y) and then the column (X); for example, position (10,
			// 5) in an 8-line editor gives false.
			clientPoint = codeEditor.PosToClient(position.Y, position.X);
			return codeEditor.LinesCount > position.Y;
		}

		protected override bool IsMarkerVisible(IHighlightTextMarker marker, Rectangle bounds)
		{
			Devart.Shell.TextSpan span = marker.Span;
			return wordWrap ? (span.Bottom >= bounds.Top && span.Top <= bounds.Bottom) : (span.Bottom >= bounds.Top && span.Right >= bounds.Left && span.Top <= bounds.Bottom && span.Left <= bounds.Right);
		}

		private System.Drawing.Rectangle GetVisibleTextRange()
		{
			// The vertical call gives the first visible line and line count; the horizontal call
			// reuses min and max only as discarded outputs.
			codeEditor.GetScrollInfo(true, out var min, out var max, out var firstLine, out var visibleLines);
			codeEditor.GetScrollInfo(false, out max, out min, out var firstColumn, out var visibleColumns);
			// The visible corners are converted from display to real text positions before they
			// form the range.
			Point point = textEditorEx.DisplayPointToRealPoint(new Point(firstColumn, firstLine));
			Point point2 = textEditorEx.DisplayPointToRealPoint(new Point(firstColumn + visibleColumns, firstLine + visibleLines));
			return System.Drawing.Rectangle.FromLTRB(point.X, point.Y, point2.X, point2.Y);
		}

		protected override void DrawMarker(Graphics graphics, IHighlightTextMarker marker, System.Drawing.Point[] points)
		{
			// points[0] and points[2] are opposite corners of the marker, and the text rectangle
			// is built from them.
			if (marker.Intensity == HighlightIntensity.Opaque && points.Length == 4)
			{
				SyntaxEdit syntaxEdit = (SyntaxEdit)editorControl;
				// A marker that overlaps a non-empty selection is drawn by neither branch.
				if (syntaxEdit.Selection.IsEmpty || !marker.Span.IntersectWith(Devart.Shell.TextSpan.FromRectangle(syntaxEdit.Selection.SelectionRect), true))
				{
					syntaxEdit.Painter.BeginPaint(graphics);
					try
					{
						string spanText = codeEditor.GetSpanText(marker.Span);
						syntaxEdit.Painter.TextColor = syntaxEdit.ForeColor;
						syntaxEdit.Painter.BackColor = syntaxEdit.Braces.BackColor;
						System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(points[0].X, points[0].Y, points[2].X - points[0].X, points[2].Y - points[0].Y);
						syntaxEdit.Painter.TextOut(spanText, -1, rectangle, rectangle.Left, rectangle.Top, true, false, -1);
					}
					finally
					{
						// EndPaint runs even if TextOut throws, so each BeginPaint stays paired.
						syntaxEdit.Painter.EndPaint();
					}
				}
			}
			else
			{
				base.DrawMarker(graphics, marker, points);
			}
		}

		private void OnTextPainted(object sender, TextPaintEventArgs e)
		{
			// Paints that come from other sources are ignored.
			if (e.Source == editorControl)
			{
				if (markers.Count == 0)
				{
					// With no markers, the cached visible set is cleared and no editor properties
					// are read.
					visibleMarkers = null;
					return;
				}
				wordWrap = (bool)((IPropertyProvider)codeEditor).GetProperty("WordWrap");
				int gutterWidth = (int)((IPropertyProvider)codeEditor).GetProperty("GutterWidth");
				Size size = (Size)((IPropertyProvider)codeEditor).GetProperty("ClientSize");
				System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
				// This drops the gutter; for example, an 800x600 client with a 40-pixel gutter
				// gives the area (40,0)-(800,600).
				System.Drawing.Rectangle rectangle2 = System.Drawing.Rectangle.FromLTRB(gutterWidth, rectangle.Top, rectangle.Right, rectangle.Bottom);
				DrawMarkers(e.Graphics, rectangle2, GetVisibleTextRange());
			}
		}

		public void Detach()
		{
			// The handler is removed before Dispose, so later paints no longer reach this
			// instance.
			HookTextPainted(attach: false);
			Dispose();
		}
	}
}
