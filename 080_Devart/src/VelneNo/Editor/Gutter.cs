/*
 * Lays out and paints the left-hand band of a syntax editor and answers mouse hit tests against
 * that same layout. The band holds an image column for bookmark and line-style icons, a
 * line-number column, an annotation column, a modification bar and outline buttons. Every position
 * comes from a chain of width helpers (GetTotalWidth, GetImagesWidth, GetLineNumbersLeft,
 * GetOutlineLeft and others) driven by the options flags, so painting and hit testing agree as
 * long as both use them. DrawWithOffset first lets the owner's decorations take over; otherwise
 * PaintLines draws each row and excludes it from the clip, and the remaining column backgrounds
 * are filled afterwards. Property setters change one field and then repaint through RefreshIfIdle,
 * which is held back while BeginUpdate calls are outstanding, and paintState and markers are
 * scratch objects reused by every drawing call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using VelneNo.Common;
using VelneNo.Syntax;
using System.Collections;

namespace VelneNo.Editor
{
	/// <summary>
	/// Implements an editor gutter, for the SyntaxEdit control.
	/// </summary>
	internal partial class Gutter : CaretMarkerStyle
	{
		/// <summary>
		/// Sets up the brush, pen, colors and default image list; owner stays null here, so the
		/// helpers that check it return zero widths, false or do nothing until the other
		/// constructor supplies an editor.
		/// </summary>
		public Gutter()
		{
		    // One shared state object: each draw helper resets it and fills in the line before
		    // passing it to PaintDecorations, so whatever one helper stored is overwritten by the
		    // next.
		    paintState = new ParseState();

			// Initialize Theme
			this.backBrush = new SolidBrush(Defaults.ControlFaceColor);
			this.borderPen = new Pen(Defaults.DimColor, 1);

			// Initialize Bitmaps

			this.defaultImages = new ImageList();
			this.defaultImages.ImageSize = new Size(15, 15);

			markers = new System.Collections.ArrayList();

			options			 = Defaults.DefaultMarkFlags;

			foldLineColor			 = Defaults.LinkColor;
			foldBackColor			 = Defaults.PanelBackColor;

			lineNumberColor			= Defaults.HighlightBackColor;
			activeLineNumberColor			= Defaults.OkColor;

			numberTextColor			= Defaults.CanvasTextColor;
			numberBandColor			= Defaults.CanvasColor;

			try
			{
				// Loading the stock images is best effort: any failure in the resource lookup or
				// the cast is swallowed and defaultImages stays empty, after which
				// IsValidImageIndex rejects every index and no icons are drawn.
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ComponentHost));
				this.defaultImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SyntaxEdit.Gutter.Images.ImageStream")));
			}
			catch
			{
			}
			this.defaultImages.TransparentColor = Defaults.KeywordColor;
		}

		/// <summary>
		/// Construct an instance of a gutter, with a reference to the parent editor.
		/// </summary>
		/// <param name="editor"></param>
		public Gutter(EditorHost2 editor) : this()
		{
			// Every layout query that reaches into the editor (line height, marker settings,
			// scrolling, pages) goes through this reference.
			owner = editor;
		}

		/// <summary>
		/// Runs on the finalizer thread and releases the brush, pen and default image list created
		/// in the constructor.
		/// </summary>
		~Gutter()
		{
			markers.Clear();
			backBrush.Dispose();
			borderPen.Dispose();
			defaultImages.ImageStream = null;
			defaultImages.Dispose();
		}

		//#############################################################
		// Helper methods
		//#############################################################
        private int GetLineNumbersWidth()
        {
            // Width of the number column including both paddings, or zero when numbers are off;
            // numbersColumnWidth is only refreshed by UpdateWidths, so it keeps its old value
            // until that runs.
            if ((options & GutterOptions.PaintLineNumbers) == 0)
                return 0;

            return numbersColumnWidth;
        }

		/// <summary>
		/// Snaps the top of a repaint rectangle down to a line boundary while keeping its bottom,
		/// so painting starts on a whole row: with a line height of 16, a rectangle from 25 to 70
		/// becomes Y 16 with height 54. It returns true whenever there is an owner and a non-empty
		/// rectangle, even if the line height is zero and nothing was snapped.
		/// </summary>
		private bool AlignToLines(ref Rectangle rect)
		{
			if (owner != null && !rect.IsEmpty)
			{
				int lineHeight = owner.GetPainter().GetLineHeight();

				if (lineHeight > 0)
				{
					int bottom = rect.Bottom;

					rect.Y = (rect.Top / lineHeight) * lineHeight;
					rect.Height = bottom - rect.Y;
				}
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Moves a point right and down by half the space a button of size Defaults.ScrollStep
		/// leaves in a row, centring the button; the shift binds after the subtraction, so a line
		/// height of 16 and a size of 10 give an offset of 3. When the row is not taller than the
		/// button nothing moves.
		/// </summary>
		private void CenterInLine(ref int x, ref int y, int lineHeight)
		{
			int size = Defaults.ScrollStep;
			int offset = lineHeight - size >> 1;
			if (offset > 0)
			{
				x += offset;
				y += offset;
			}
		}

		/// <summary>
		/// Draws a one-pixel guide line and, on screen, removes it from the clip so the background
		/// fills done later in DrawWithOffset do not paint over it. Only vertical (x1 == x2) and
		/// horizontal lines are handled: the excluded strip is y2 - y1 tall or x2 - x1 wide.
		/// </summary>
		private void DrawOutlineLine(Canvas painter, int x1, int y1, int x2, int y2)
		{
			painter.DrawLine(x1, y1, x2, y2);
			if (!IsPrinting())
			{
				if (x1 == x2)
				{
					painter.ExcludeClipRect(x1, y1, 1, y2 - y1);
					return;
				}
				painter.ExcludeClipRect(x1, y1, x2 - x1, 1);
			}
		}

		/// <summary>
		/// Draws an outline button as a square with a minus stroke, adding a vertical stroke to
		/// make a plus when collapsed. On screen the interior is first filled with the gutter color
		/// when the outline sits inside the gutter (showLineNumbers and ShowInGutter both set),
		/// otherwise with the editor background, and the previous back color is restored even if
		/// painting throws.
		/// </summary>
		private void DrawOutlineButton(Canvas painter, Rectangle rect, bool collapsed)
		{
			Rectangle inner = new Rectangle(rect.Left + 1, rect.Top + 1, rect.Width - 1, rect.Height - 1);
			if (!IsPrinting())
			{
				Color color = painter.GetBackColor();
				try
				{
					painter.SetBackColor((showLineNumbers && (owner.GetMarkerSettings().GetLineStyle() & LineStyle2.ShowInGutter) != 0) ? BackColor() : ((SyntaxEditor)owner).GetBackgroundColor(false));
					painter.FillRectangle(inner);
				}
				finally
				{
					painter.SetBackColor(color);
				}
			}
			int size = Defaults.ScrollStep;
			painter.DrawRectangle(rect.Left, rect.Top, rect.Width, rect.Height);
			// The strokes stop 2 pixels inside the edges and cross at size >> 1, using the same
			// Defaults.ScrollStep size that callers give the rectangle.
			painter.DrawLine(rect.Left + 2, rect.Top + (size >> 1), rect.Left + size - 2, rect.Top + (size >> 1));
			if (collapsed)
			{
				painter.DrawLine(rect.Left + (size >> 1), rect.Top + 2, rect.Left + (size >> 1), rect.Top + size - 2);
			}
			if (!IsPrinting())
			{
				// The excluded area is one pixel wider and taller than rect, so later background
				// fills leave the whole drawn box alone.
				painter.ExcludeClipRect(rect.Left, rect.Top, rect.Width + 1, rect.Height + 1);
			}
		}

		/// <summary>
		/// Paints the vertical guide for a row lying inside an outline region, with a short
		/// horizontal tick at the bottom of the row when a region ends on it. The owner gets a
		/// Begin2 call first; if it reports the drawing as handled the default lines are skipped,
		/// and End2 is sent in every case.
		/// </summary>
		private void DrawOutlineContinuation(Canvas painter, int line, int x, int y, int lineHeight, bool isEnd)
		{
			int size = Defaults.ScrollStep;
			int top = y;
			CenterInLine(ref x, ref y, lineHeight);
			Rectangle rect = new Rectangle(x, y, size, lineHeight);
			// EndOffset carries the source line to decoration handlers.
			paintState.Reset();
			paintState.EndOffset = line;
			Color color = painter.GetPenColor();
			try
			{
				painter.SetPenColor(owner.GetMarkerSettings().GetLineColor());
				if (!owner.PaintDecorations(painter, rect, DrawPhase.Begin2, DrawFlags.Gutter | DrawFlags.OutlineLine, paintState))
				{
					DrawOutlineLine(painter, x + (size >> 1), top, x + (size >> 1), top + lineHeight);
					if (isEnd)
					{
						DrawOutlineLine(painter, x + (size >> 1), top + lineHeight - 1, x + size + 1, top + lineHeight - 1);
					}
				}
			}
			finally
			{
				painter.SetPenColor(color);
			}
			owner.PaintDecorations(painter, rect, DrawPhase.End2, DrawFlags.Gutter | DrawFlags.OutlineLine, paintState);
		}

		/// <summary>
		/// Paints the outline button for a row on which a region starts. With drawLines a guide is
		/// added above the button when hasBefore (the first region on the line started earlier) and
		/// below it when hasAfter (that region continues past this row). Pen and back color are
		/// both set to the marker line color and restored in finally.
		/// </summary>
		private void DrawOutlineStart(Canvas painter, int line, int x, int y, int lineHeight, bool drawLines, bool expanded, bool hasBefore, bool hasAfter)
		{
			int size = Defaults.ScrollStep;
			int top = y;
			CenterInLine(ref x, ref y, lineHeight);
			Rectangle rect = new Rectangle(x, y, size, size);
			paintState.Reset();
			paintState.EndOffset = line;
			HoverMarkerSettings settings = owner.GetMarkerSettings();
			Color backColor = painter.GetBackColor();
			Color penColor = painter.GetPenColor();
			try
			{
				painter.SetBackColor(settings.GetLineColor());
				painter.SetPenColor(settings.GetLineColor());
				if (!owner.PaintDecorations(painter, rect, DrawPhase.Begin2, DrawFlags.Gutter | DrawFlags.OutlineButton, paintState))
				{
					DrawOutlineButton(painter, rect, !expanded);
					if (drawLines)
					{
						if (hasBefore)
						{
							// The upper guide runs from the top of the row to the top of the
							// centred button, the lower one from the button's bottom to the end of
							// the row.
							DrawOutlineLine(painter, x + (size >> 1), top, x + (size >> 1), y);
						}
						if (hasAfter)
						{
							DrawOutlineLine(painter, x + (size >> 1), y + size, x + (size >> 1), top + lineHeight);
						}
					}
				}
				owner.PaintDecorations(painter, rect, DrawPhase.End2, DrawFlags.Gutter | DrawFlags.OutlineButton, paintState);
			}
			finally
			{
				painter.SetBackColor(backColor);
				painter.SetPenColor(penColor);
			}
		}

		/// <summary>
		/// Classifies a position against the half-open range [start, end) of (column, line) points:
		/// 1 when it lies before start, -1 when at or after end, 0 inside. An end column of
		/// int.MaxValue means the end of that line, so no position on that line counts as past it.
		/// With start (0,5) and end (int.MaxValue,5), the point (3,5) gives 0 and (0,6) gives -1.
		/// </summary>
		private int ComparePosition(Point position, Point start, Point end)
		{
			if (position.Y < start.Y || (position.Y == start.Y && position.X < start.X))
			{
				return 1;
			}
			if (position.Y > end.Y || (position.Y == end.Y && position.X >= end.X && end.X != int.MaxValue))
			{
				return -1;
			}
			return 0;
		}

		private void DrawLineNumber(Canvas painter, int line, int x, int y, bool useBackColor)
		{
			if (owner != null)
			{
				// The width leaves out both paddings, since x already includes the left padding
				// from GetLineNumbersLeft(true).
				Rectangle rect = new Rectangle(x, y, numbersColumnWidth - (leftPadding + rightPadding), painter.GetLineHeight());
				paintState.Reset();
				paintState.EndOffset = line;
				Color textColor = painter.GetTextColor();
				Color backColor = painter.GetBackColor();
				bool printing = IsPrinting();
				try
				{
					painter.SetTextColor(foldLineColor);
					painter.SetBackColor(useBackColor ? BackColor() : foldBackColor);
					if (printing)
					{
						// While printing, background painting is turned off so only the digits are
						// drawn; finally turns it back on.
						painter.SetPaintBackground(false);
					}
					paintState.Text = (line + lineNumberStart).ToString();
					if (!owner.PaintDecorations(painter, rect, DrawPhase.Begin2, DrawFlags.Gutter | DrawFlags.LineNumber, paintState))
					{
						// Near draws at the rectangle's left edge; Center and Far measure the text
						// first. For a 40-pixel rectangle and 14-pixel text, Center starts at left
						// + 13 and Far at left + 26.
						switch (numberAlignment)
						{
							case StringAlignment.Near:
							{
								painter.DrawText(paintState.Text, -1, rect, false, !printing);
								break;
							}
							case StringAlignment.Center:
							{
								int textWidth = painter.MeasureText(paintState.Text);
								painter.DrawText(paintState.Text, -1, rect, rect.Left + ((rect.Width - textWidth) / 2), rect.Top, false, !printing);
								break;
							}
							case StringAlignment.Far:
							{
								int textWidth = painter.MeasureText(paintState.Text);
								painter.DrawText(paintState.Text, -1, rect, rect.Left + rect.Width - textWidth, rect.Top, false, !printing);
								break;
							}
						}
					}
					owner.PaintDecorations(painter, rect, DrawPhase.End2, DrawFlags.Gutter | DrawFlags.LineNumber, paintState);
				}
				finally
				{
					if (printing)
					{
						painter.SetPaintBackground(true);
					}
					painter.SetTextColor(textColor);
					painter.SetBackColor(backColor);
				}
			}
		}

		/// <summary>
		/// Expands the tokens of the annotation format. A token equal to Defaults.LinePlaceholder
		/// becomes the 1-based line number and one equal to Defaults.CharsPlaceholder the line
		/// length; other tokens go to OnLineNumberFormatting, which may replace them or leave them
		/// as they are.
		/// </summary>
		private string FormatAnnotation(string format, int line, int length)
		{
			System.Text.RegularExpressions.MatchCollection matches = TokenPattern().Matches(format);
			// Matches are replaced from last to first so each earlier match's Index still points
			// into unchanged text; going forward, replacing a 7-character token with "12" would
			// shift every later index by 5.
			for (int i = matches.Count - 1; i >= 0; i--)
			{
				System.Text.RegularExpressions.Match match = matches[i];
				if (match.Success)
				{
					string text = format.Substring(match.Index, match.Length);
					if (string.Compare(text, Defaults.LinePlaceholder) == 0)
					{
						// The substituted number then fails the Chars comparison, so the else
						// branch below also passes it to OnLineNumberFormatting.
						text = (line + 1).ToString();
					}
					if (string.Compare(text, Defaults.CharsPlaceholder) == 0)
					{
						text = length.ToString();
					}
                    else
                    {
                        OnLineNumberFormatting(ref text, line);
                    }
					format = format.Remove(match.Index, match.Length);
					format = format.Insert(match.Index, text);
				}
			}
			return format;
		}

		/// <summary>
		/// Paints the annotation cell of one row in numberTextColor on numberBandColor. Only the
		/// first segment of a wrapped line (wrapIndex 0) gets formatted text; continuation rows get
		/// an empty string, which still lets the cell background and decorations be painted.
		/// </summary>
		private void DrawAnnotation(Canvas painter, int wrapIndex, int line, int x, int y)
		{
			if (owner != null)
			{
				Rectangle rect = new Rectangle(x, y, annotationWidth, painter.GetLineHeight());
				paintState.Reset();
				paintState.EndOffset = line;
				Color textColor = painter.GetTextColor();
				Color backColor = painter.GetBackColor();
				bool printing = IsPrinting();
				try
				{
					painter.SetTextColor(numberTextColor);
					painter.SetBackColor(numberBandColor);
					if (printing)
					{
						painter.SetPaintBackground(false);
					}
					paintState.Text = ((wrapIndex == 0) ? FormatAnnotation(numberFormat, line, owner.GetBuffer().GetLineLength(line)) : string.Empty);
					if (!owner.PaintDecorations(painter, rect, DrawPhase.Begin2, DrawFlags.Gutter | DrawFlags.Annotation, paintState))
					{
						painter.DrawText(paintState.Text, -1, rect, true, !printing);
					}
					owner.PaintDecorations(painter, rect, DrawPhase.End2, DrawFlags.Gutter | DrawFlags.Annotation, paintState);
				}
				finally
				{
					if (printing)
					{
						painter.SetPaintBackground(true);
					}
					painter.SetTextColor(textColor);
					painter.SetBackColor(backColor);
				}
			}
		}

		/// <summary>
		/// Paints the modification bar for a source line. IsLineModified also reports whether the
		/// change has been saved: saved changes use ActiveLineNumberColor, unsaved ones
		/// LineNumberColor.
		/// </summary>
		private void DrawLineModification(Canvas painter, int line, int x, int y)
		{
			if (owner != null)
			{
				Rectangle rect = new Rectangle(x, y, GetModificationWidth(false), painter.GetLineHeight());
				paintState.Reset();
				paintState.EndOffset = line;
				Color color = painter.GetBackColor();
				try
				{
					bool saved;
				    bool modified = owner.GetDocument().IsLineModified(line, out saved);
					if (modified)
					{
						painter.SetBackColor(saved ? ActiveLineNumberColor() : LineNumberColor());
					}
					// The bar is filled only when the line is modified and no decoration handled
					// Begin2, so an unmodified line keeps the gutter background. The fill is then
					// excluded from the clip so DrawWithOffset's later column fill cannot cover
					// it.
					if (!(owner.PaintDecorations(painter, rect, DrawPhase.Begin2, DrawFlags.Gutter | DrawFlags.LineModification, paintState) || !modified))
					{
						painter.FillRectangle(rect);
						painter.ExcludeClipRect(rect.Left, rect.Top, rect.Width, rect.Height);
					}
					owner.PaintDecorations(painter, rect, DrawPhase.End2, DrawFlags.Gutter | DrawFlags.LineModification, paintState);
				}
				finally
				{
					painter.SetBackColor(color);
				}
			}
		}

		private bool IsLineNumbersVisible()
		{
			return (options & GutterOptions.PaintLineNumbers) != 0;
		}

		/// <summary>
		/// Left edge of the number column: after the full image band when showLineNumbers is set
		/// and PaintLinesOnGutter is clear, otherwise 0. withPadding adds leftPadding for placing
		/// the text.
		/// </summary>
		private int GetLineNumbersLeft(bool withPadding)
		{
			if (!IsLineNumbersVisible())
			{
				return 0;
			}
			return (((showLineNumbers && (options & GutterOptions.PaintLinesOnGutter) == 0) ? GetFullImagesWidth() : 0) + (withPadding ? leftPadding : 0));
		}

		/// <summary>
		/// Right edge is the left edge plus the column width, and with padding both paddings are
		/// taken off so the pair bounds the text area. For left 20, width 40 and paddings of 2:
		/// 20..60 without padding, 22..58 with it.
		/// </summary>
		private int GetLineNumbersRight(bool withPadding)
		{
			if (!IsLineNumbersVisible())
			{
				return 0;
			}
			return GetLineNumbersLeft(withPadding) + numbersColumnWidth - (withPadding ? (leftPadding + rightPadding) : 0);
		}

		/// <summary>
		/// Left edge of the outline column. With ShowInGutter and ShowLineNumbers the column sits
		/// inside the image band, just left of the annotation area; otherwise it takes the right
		/// end of the whole gutter. withMargin adds imageLeftMargin for placing the button itself.
		/// </summary>
		private int GetOutlineLeft(bool withMargin)
		{
			if (owner != null && (owner.GetMarkerSettings().GetLineStyle() & LineStyle2.ShowInGutter) != 0 && ShowLineNumbers())
			{
				return GetFullImagesWidth() - GetAnnotationAreaWidth() - GetOutlineWidth() + (withMargin ? imageLeftMargin : 0);
			}
			return GetTotalWidth() - GetOutlineWidth() + (withMargin ? imageLeftMargin : 0);
		}

		private int GetOutlineWidth()
		{
			if (!IsOutlining())
			{
				return 0;
			}
			// One line height plus both image margins; IsOutlining being true implies an owner.
			return owner.GetPainter().GetLineHeight() + imageLeftMargin + imageRightMargin;
		}

		private int GetAnnotationAreaWidth()
		{
			if ((options & GutterOptions.PaintAnnotations) == 0)
			{
				return 0;
			}
			return annotationWidth;
		}

		/// <summary>
		/// Modification bar width, Defaults.HalfDigitCount when PaintLineModificators is set. With
		/// checkOutline it is reported as zero when the outline column takes the right end of the
		/// gutter, because the bar is then drawn inside that column (see GetModificationLeft), and
		/// GetTotalWidth must not count it twice.
		/// </summary>
		private int GetModificationWidth(bool checkOutline)
		{
			int width = ((options & GutterOptions.PaintLineModificators) != 0) ? Defaults.HalfDigitCount : 0;
			if (width != 0)
			{
				if (checkOutline && IsOutlining() && owner != null && (!ShowLineNumbers() || (owner.GetMarkerSettings().GetLineStyle() & LineStyle2.ShowInGutter) == 0))
				{
					width = 0;
				}
			}
			return width;
		}

		/// <summary>
		/// Left edge of the modification bar: the gutter width minus the outline width when the
		/// outline is at the right end, so the bar shares the outline's left edge; otherwise minus
		/// the bar's own width, making the bar the rightmost strip.
		/// </summary>
		private int GetModificationLeft()
		{
			return GetTotalWidth() - ((IsOutlining() && owner != null && (!ShowLineNumbers() || (owner.GetMarkerSettings().GetLineStyle() & LineStyle2.ShowInGutter) == 0)) ? GetOutlineWidth() : GetModificationWidth(false));
		}

		private int GetFullImagesWidth()
		{
			return GetImagesWidth(true);
		}

		/// <summary>
		/// Width of the left band: the image column when showLineNumbers is set, widened to the
		/// number column when numbers are merged into it, plus the annotation area and, with
		/// includeOutline and ShowInGutter, the outline column. PaintLines uses the version without
		/// the outline as the right limit for icons.
		/// </summary>
		private int GetImagesWidth(bool includeOutline)
		{
			int width = showLineNumbers ? LineNumberWidth() : 0;
			if ((options & GutterOptions.PaintLinesOnGutter) != 0)
			{
				width = System.Math.Max(width, GetLineNumbersWidth());
			}
			width += GetAnnotationAreaWidth();
			if (includeOutline && owner != null && (owner.GetMarkerSettings().GetLineStyle() & LineStyle2.ShowInGutter) != 0)
			{
				width += GetOutlineWidth();
			}
			return width;
		}

		/// <summary>
		/// Draws one icon through the decoration hooks, skipping indexes outside the image list and
		/// icons whose right edge would pass maxWidth. The index reaches handlers in
		/// paintState.LineIndex, and active adds ActiveImage only to the flags of the Begin2 call.
		/// </summary>
		private void DrawImage(Canvas painter, int imageIndex, int line, int x, int y, int maxWidth, bool active)
		{
			if (CanFitImage(imageIndex, x, maxWidth))
			{
				paintState.Reset();
				paintState.EndOffset = line;
				paintState.LineIndex = imageIndex;
				Rectangle rect = new Rectangle(x, y, Images().ImageSize.Width, Images().ImageSize.Height);
				if (!owner.PaintDecorations(painter, rect, DrawPhase.Begin2, active ? DrawFlags.Gutter | DrawFlags.Image | DrawFlags.ActiveImage : DrawFlags.Gutter | DrawFlags.Image, paintState))
				{
					painter.DrawImage(Images(), imageIndex, rect);
				}
				owner.PaintDecorations(painter, rect, DrawPhase.End2, DrawFlags.Gutter | DrawFlags.Image, paintState);
			}
		}

		/// <summary>
		/// Sets digitCount to the number of decimal digits in the largest line number that can be
		/// shown. The base is the larger of the display and buffer line counts shifted by
		/// lineNumberStart, never below 0: 1234 lines starting at 1 give 1234, so 4 digits. With
		/// PaintLinesBeyondEof the last reachable row, from the last page or from the top line plus
		/// the rows that fit, is mapped to a source line and may raise the maximum.
		/// </summary>
		private void CalculateDigitCount()
		{
			if (owner != null)
			{
				int maxLine = System.Math.Max(System.Math.Max(owner.GetDisplayLines().GetLineCount(), owner.GetBuffer().Count) + lineNumberStart - 1, 0);
				if ((options & GutterOptions.PaintLinesBeyondEof) != 0)
				{
					int lastLine;
					if (owner.GetPages().GetLayoutMode() == LayoutMode.PageLayout)
					{
						PageItem page = (owner.GetPages().GetPageCount() > 0) ? owner.GetPages().GetPage(owner.GetPages().GetPageCount() - 1) : owner.GetPages().GetDefaultPage();
						lastLine = page.GetEndLine();
					}
					else
					{
						lastLine = owner.GetScrolling().GetTopLine();
						int lineHeight = owner.GetPainter().GetLineHeight();
						if (lineHeight != 0)
						{
							int height = ((SyntaxEditor)owner).GetTextAreaHeight();
							// A partial row counts as a full one: a height of 100 with rows of 16
							// adds 6 + 1 = 7 rows.
							lastLine += height / lineHeight + ((height % lineHeight == 0) ? 0 : 1);
						}
					}
					lastLine = owner.GetDisplayLines().GetPoint(0, lastLine).Y;
					maxLine = System.Math.Max(maxLine, lastLine);
				}
				digitCount = maxLine.ToString().Length;
			}
		}

		private void CalculateLineNumbersWidth()
		{
			if (owner != null)
			{
				// digitCount widths of "9" plus both paddings: 4 digits, a 7-pixel "9" and
				// paddings of 2 give 32. The result is cached for every number-column helper.
				numbersColumnWidth = digitCount * owner.GetPainter().MeasureText("9") + leftPadding + rightPadding;
			}
		}

		private bool IsOutlining()
		{
			if (owner != null)
			{
				return owner.GetMarkerSettings().GetEditingEnabled();
			}
			return false;
		}

		/// <summary>
		/// In page layout, converts a point into coordinates relative to the page containing it by
		/// subtracting that page's origin; in other layouts or without an owner the point is
		/// returned unchanged.
		/// </summary>
		private Point ToPageCoordinates(int x, int y)
		{
			if (owner != null && owner.GetPages().GetLayoutMode() == LayoutMode.PageLayout)
			{
				Rectangle bounds = owner.GetPages().GetPageAt(x, y).GetBounds();
				x -= bounds.Left;
				y -= bounds.Top;
			}
			return new Point(x, y);
		}

		private void DrawLines(Canvas painter, Rectangle rect, int line)
		{
			int imageIndex = -1;
			bool isBookmark = false;
			// Plain painting entry into PaintLines; the image index and bookmark outputs are only
			// filled in hit-test mode and are dropped here.
			PaintLines(painter, rect, false, line, 0, ref imageIndex, ref isBookmark);
		}

		private bool IsBookmarkIndex(int index)
		{
			// Indexes 0 through 9 and fallbackImageIndex count as bookmark images; anything else
			// counts as a non-bookmark image.
			if (index < 0 || index > 9)
			{
				return index == fallbackImageIndex;
			}
			return true;
		}

		/// <summary>
		/// Walks display lines from line downward, one row of lineHeight per step, painting each
		/// column; the same walk serves as the hit test. With hitTest the loop ignores rect's
		/// height, handles exactly one line, skips the drawing helpers but still builds the icon
		/// list, and stops at the first icon whose column holds hitX. GetPoint maps each display
		/// line to (wrap segment, source line), so point.X == 0 marks the first segment of a source
		/// line.
		/// </summary>
		private void PaintLines(Canvas painter, Rectangle rect, bool hitTest, int line, int hitX, ref int imageIndex, ref bool isBookmark)
		{
			int y = rect.Top;
			int lineHeight = painter.GetLineHeight();
			LineStyle2 lineStyle = owner.GetMarkerSettings().GetLineStyle();
			bool drawOutlineLines = (lineStyle & LineStyle2.DrawLines) != 0;
			bool outlining = owner.GetMarkerSettings().GetEditingEnabled();
			bool beyondEof = (options & GutterOptions.PaintLinesBeyondEof) != 0;
			bool lineNumbersVisible = IsLineNumbersVisible();
			bool paintBookMarks = (options & GutterOptions.PaintBookMarks) != 0;
			// Greater than 1, so an annotation area one pixel wide counts as off.
			bool paintAnnotations = GetAnnotationAreaWidth() > 1;
			bool numbersOnGutter = lineNumbersVisible && showLineNumbers && (options & GutterOptions.PaintLinesOnGutter) != 0;
			bool paintModifications = (options & GutterOptions.PaintLineModificators) != 0;
			int numbersLeft = GetLineNumbersLeft(true);
			int numbersRight = GetLineNumbersRight(true);
			int outlineLeft = GetOutlineLeft(true);
			int modificationLeft = GetModificationLeft();
			int imagesRight = rect.Left + GetImagesWidth(false);
			int annotationLeft = GetFullImagesWidth() - GetAnnotationAreaWidth();
			int lineCount = owner.GetDisplayLines().GetLineCount();
			System.Collections.ArrayList bookmarks = new System.Collections.ArrayList();
			System.Collections.ArrayList styleCells = new System.Collections.ArrayList();
			System.Collections.ArrayList lineImages = new System.Collections.ArrayList();
			while (y < rect.Bottom || hitTest)
			{
				Point point = owner.GetDisplayLines().GetPoint(0, line);
				// The walk ends past the last display line unless numbers are shown with
				// PaintLinesBeyondEof; then number and annotation cells continue down to rect's
				// bottom while icons and outline, guarded by line < lineCount, stop.
				if (line >= lineCount && (!lineNumbersVisible || !beyondEof))
				{
					break;
				}
				if (paintModifications && !hitTest)
				{
					DrawLineModification(painter, point.Y, modificationLeft, y);
				}
				if (lineNumbersVisible && !hitTest)
				{
					// Only the first segment of a wrapped line gets a number; continuation rows
					// get a plain fill of the number column background on screen.
					if (point.X == 0)
					{
						DrawLineNumber(painter, point.Y, numbersLeft, y, numbersOnGutter);
					}
					else if (!IsPrinting())
					{
						Color color = painter.GetBackColor();
						try
						{
							painter.SetBackColor(numbersOnGutter ? BackColor() : foldBackColor);
							painter.FillRectangle(numbersLeft, y, numbersRight - numbersLeft, lineHeight);
						}
						finally
						{
							painter.SetBackColor(color);
						}
					}
				}
				if (paintAnnotations && !hitTest)
				{
					DrawAnnotation(painter, point.X, point.Y, annotationLeft, y);
				}
				if (line < lineCount)
				{
					if (ShowLineNumbers())
					{
						lineImages.Clear();
						int activeImage = -1;
						// Continuation rows of a wrapped line show currentImageIndex, when valid,
						// as their first icon.
						if (owner.IsWordWrapEnabled() && point.X != 0 && currentImageIndex >= 0 && IsValidImageIndex(currentImageIndex))
						{
							lineImages.Add(currentImageIndex);
						}
						// Bookmarks are gathered from this row's start to its end; only the first
						// one that passes the marker check and has a valid image is used, and it
						// becomes the active image. An ImageIndex of int.MaxValue is replaced by
						// fallbackImageIndex.
						if (paintBookMarks)
						{
							Point bookmarkEnd = ((TextEditor)owner.GetDisplayLines()).ResolvePoint(int.MaxValue, line, true, false, false);
							owner.GetDocument().GetBookmarks().CollectInRange(point, bookmarkEnd, bookmarks);
							foreach (AnnotationBase bookmark in bookmarks)
							{
								// With outlining enabled a bookmark only counts if a marker exists
								// at its position.
								if (!owner.GetMarkerSettings().GetEditingEnabled() || owner.GetMarkerSettings().HasMarkerAt(new Point(bookmark.Column(), bookmark.Line())))
								{
									int index = bookmark.ImageIndex();
									if (index == int.MaxValue)
									{
										index = fallbackImageIndex;
									}
									if (IsValidImageIndex(index))
									{
										lineImages.Add(index);
										activeImage = index;
										break;
									}
								}
							}
						}
						// Line-style icons are read only for the first segment of a source line,
						// and with outlining enabled only when the line carries a marker. The
						// style cells are scanned from last to first, appending each found style's
						// valid image.
						if (y >= rect.Top - Images().ImageSize.Height && point.X == 0 && (!owner.GetMarkerSettings().GetEditingEnabled() || owner.GetMarkerSettings().HasMarkerOnLine(point.Y)))
						{
							((TrackedCellGrid)owner.GetDocument().GetLineStyleCells()).CollectCellsAtRow(point.Y, styleCells);
							if (styleCells.Count > 0)
							{
								for (int i = styleCells.Count - 1; i >= 0; i--)
								{
									BorderedDecoration style = ((StyleCollection)owner.GetLineStyles()).FindStyle(((LinkedSegment)styleCells[i]).StyleIndex());
									if (style != null)
									{
										int index = style.ImageIndex();
										if (IsValidImageIndex(index))
										{
											lineImages.Add(index);
										}
									}
								}
							}
						}
						// Icons start at x 0 and step right one width at a time only while another
						// full icon still fits before imagesRight; once the band is full the
						// remaining icons are drawn over the last slot. With 15-pixel icons and
						// imagesRight 40, icons sit at 0 and 15, and a third also at 15.
						if (lineImages.Count > 0)
						{
							int x = 0;
							Size imageSize = Images().ImageSize;
							Rectangle imagesRect = Rectangle.Empty;
							if (!IsPrinting() && imageSize.Width != 0)
							{
								// On screen the strip is cleared with the current back color, as
								// wide as the smaller of the icon count and the icons that fit,
								// and excluded from the clip after drawing.
								imagesRect = new Rectangle(x, y, System.Math.Min(lineImages.Count, imagesRight / imageSize.Width) * imageSize.Width, imageSize.Height);
								painter.FillRectangle(imagesRect);
							}
							foreach (int index in lineImages)
							{
								if (hitTest && hitX >= x && hitX < x + imageSize.Width)
								{
									imageIndex = index;
									isBookmark = IsBookmarkIndex(index);
									return;
								}
								if (!hitTest)
								{
									DrawImage(painter, index, point.Y, x, y, imagesRight, activeImage == index);
								}
								if (x <= imagesRight - imageSize.Width * 2)
								{
									x += imageSize.Width;
								}
							}
							if (!IsPrinting() && !imagesRect.IsEmpty)
							{
								painter.ExcludeClipRect(imagesRect.Left, imagesRect.Top, imagesRect.Width, imagesRect.Height);
							}
						}
					}
					if (outlining && !hitTest)
					{
						// The markers on this source line are collected; every marker whose start
						// lies within this row ([point, lineEnd) by ComparePosition) makes the row
						// a region start, and the button shows expanded only if all of them are
						// expanded.
						owner.GetMarkerSettings().CollectMarkersOnLine(markers, point.Y);
						TextEditor displayLines = (TextEditor)owner.GetDisplayLines();
						Point lineEnd = displayLines.ResolvePoint(int.MaxValue, line, true, false, false);
						bool startsHere = false;
						bool expanded = true;
						foreach (IMarker marker in markers)
						{
							if (ComparePosition(marker.GetStart(), point, lineEnd) == 0)
							{
								expanded &= marker.IsExpanded();
								startsHere = true;
							}
						}
						if (startsHere)
						{
							// The guide flags come from the first collected marker: a guide above
							// when it starts before this row, below when it ends after it.
							CellRange first = (CellRange)markers[0];
							DrawOutlineStart(painter, point.Y, outlineLeft, y, lineHeight, drawOutlineLines, expanded, ComparePosition(first.GetStart(), point, lineEnd) > 0, ComparePosition(first.GetEnd(), point, lineEnd) < 0);
						}
						// A row with no region start gets a vertical guide when some marker
						// started earlier and ends within or after it, plus an end tick if any
						// marker ends within the row.
						if (!startsHere && drawOutlineLines)
						{
							bool inside = false;
							bool endsHere = false;
							foreach (IMarker marker in markers)
							{
								int startCompare = ComparePosition(marker.GetStart(), point, lineEnd);
								int endCompare = ComparePosition(marker.GetEnd(), point, lineEnd);
								inside |= (startCompare > 0 && endCompare <= 0);
								endsHere |= (endCompare == 0);
							}
							if (inside)
							{
								DrawOutlineContinuation(painter, point.Y, outlineLeft, y, lineHeight, endsHere);
							}
						}
					}
				}
				if (hitTest)
				{
					break;
				}
				y += lineHeight;
				line++;
			}
			// The number and annotation strips of all painted rows are excluded from the clip, so
			// DrawWithOffset's column fills that follow only reach the area below the last row.
			if (!hitTest)
			{
				if (lineNumbersVisible && !IsPrinting() && y > rect.Top && numbersRight > numbersLeft)
				{
					painter.ExcludeClipRect(numbersLeft, rect.Top, numbersRight - numbersLeft, y - rect.Top);
				}
				if (paintAnnotations && !IsPrinting() && y > rect.Top)
				{
					painter.ExcludeClipRect(annotationLeft, rect.Top, GetAnnotationAreaWidth() - 1, y - rect.Top);
				}
			}
		}

		/// <summary>
		/// The width of the entire gutter.
		/// </summary>
		///
		protected internal int GetTotalWidth()
		{
			// Total width: the image column, with the number column added beside it or, when
			// PaintLinesOnGutter merges them, the wider of the two; then the modification bar
			// (zero when it lives in the outline column), outline column and annotation area. An
			// image column of 20 and numbers of 32 give 52 side by side or 32 merged.
			int width = showLineNumbers ? LineNumberWidth() : 0;
			int numbersWidth = GetLineNumbersWidth();
			if ((options & GutterOptions.PaintLinesOnGutter) == 0)
			{
				width += numbersWidth;
			}
			else
			{
				width = System.Math.Max(width, numbersWidth);
			}
			return width + GetModificationWidth(true) + GetOutlineWidth() + GetAnnotationAreaWidth();
		}

		/// <summary>
		/// Pass true to this method when the gutter should repaint itself.
		/// </summary>
		protected void RefreshIfIdle(bool update)
		{
			// Repaints only when update is true, no BeginUpdate is pending and there is an owner;
			// the layout is updated before the control is invalidated.
			if (updateCount == 0 && owner != null)
			{
				if (update)
				{
					((SyntaxEditor)owner).UpdateLayout();
					((PaintSurface)owner).Invalidate();
				}
			}
		}

		protected void BeginUpdate()
		{
			// BeginUpdate and EndUpdate nest through a counter: setters called between them skip
			// their repaints, and the EndUpdate that brings the count back to 0 repaints once.
			updateCount++;
		}

		protected void EndUpdate()
		{
			updateCount--;
			if (updateCount == 0)
			{
				InvalidateGutter();
			}
		}

		protected void InvalidateGutter()
		{
			RefreshIfIdle(true);
		}

		protected internal bool UpdateWidths()
		{
			// Recomputes digit count and column width when numbers are visible and reports whether
			// the width changed; with numbers hidden it returns false and leaves the cache alone.
			// A changed width clears any word wrap, then invalidates and re-lays out the owner
			// without consulting updateCount.
			bool changed = IsLineNumbersVisible();
			if (changed)
			{
				int oldWidth = numbersColumnWidth;
				CalculateDigitCount();
				CalculateLineNumbersWidth();
				changed = (oldWidth != numbersColumnWidth);
				if (changed && owner != null)
				{
					if (owner.IsWordWrapEnabled())
					{
						owner.ClearWordWrap();
					}
					((PaintSurface)owner).Invalidate();
					((SyntaxEditor)owner).UpdateLayout();
				}
			}
			return changed;
		}

		/// <param name="x">x, in global pixel coordinates</param>
		/// <param name="y">y, in global pixel coordinates</param>
		/// <param name="imagesOnly"></param>
		/// <returns></returns>
		protected internal bool IsInLeftArea(int x, int y, bool imagesOnly)
		{
			// Tests x only, after page conversion, from the gutter's left edge to the image band
			// or to the full gutter width; y is used only to find the page. Both edges are
			// inclusive.
			x = ToPageCoordinates(x, y).X;
			if (x >= GetGutterBounds().Left)
			{
				return x <= GetGutterBounds().Left + (imagesOnly ? GetFullImagesWidth() : GetTotalWidth());
			}
			return false;
		}

		/// <param name="x">x, in global pixel coordinates</param>
		/// <param name="y">y, in global pixel coordinates</param>
		/// <returns></returns>
		protected internal bool IsInImageArea(int x, int y)
		{
			// True when x lies in the outline column measured from the gutter's left edge, edges
			// inclusive; the left is taken without the image margin so the whole column counts.
			// Always false without outlining.
			if (IsOutlining())
			{
				x = ToPageCoordinates(x, y).X;
				int outlineLeft = GetOutlineLeft(false);
				Rectangle bounds = GetGutterBounds();
				int left = outlineLeft + bounds.Left;
				if (x >= left)
				{
					return x <= left + GetOutlineWidth();
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the image exists in the image list and fits
		/// within the given width.
		/// </summary>
		/// <param name="imageIndex">the image list index</param>
		/// <param name="x">the image position</param>
		/// <param name="maxWidth">the document area width</param>
		/// <returns></returns>
		protected internal bool CanFitImage(int imageIndex, int x, int maxWidth)
		{
			if (imageIndex >= 0 && imageIndex < Images().Images.Count)
			{
				// A 15-pixel icon at x 15 fits a limit of 30 exactly.
				return x + Images().ImageSize.Width <= maxWidth;
			}
			return false;
		}

		protected internal bool IsValidImageIndex(int index)
		{
			if (index >= 0)
			{
				return index < Images().Images.Count;
			}
			return false;
		}

		/// <param name="x">x, in global pixel coordinates</param>
		/// <param name="y">y, in global pixel coordinates</param>
		/// <returns></returns>
		protected internal bool IsInLineNumberArea(int x, int y)
		{
			// Tests x against the modification bar strip, edges inclusive; false when
			// PaintLineModificators is clear.
			if ((options & GutterOptions.PaintLineModificators) != 0)
			{
				x = ToPageCoordinates(x, y).X;
				int left = GetModificationLeft();
				if (x >= left)
				{
					return x <= left + GetModificationWidth(false);
				}
				return false;
			}
			return false;
		}

		/// <param name="x">x, in global pixel coordinates</param>
		/// <param name="y">y, in global pixel coordinates</param>
		/// <returns></returns>
		protected internal bool IsInFoldColumn(int x, int y)
		{
			// Tests x against the number column without paddings, edges inclusive; false when
			// PaintLineNumbers is clear.
			if ((options & GutterOptions.PaintLineNumbers) != 0)
			{
				x = ToPageCoordinates(x, y).X;
				if (x >= GetLineNumbersLeft(false))
				{
					return x <= GetLineNumbersRight(false);
				}
				return false;
			}
			return false;
		}

		/// <param name="x">x, in global pixel coordinates</param>
		/// <param name="y">y, in global pixel coordinates</param>
		/// <param name="imageIndex"></param>
		/// <param name="isBookmark"></param>
		/// <returns></returns>
		protected internal bool TryHitTestFold(int x, int y, out int imageIndex, out bool isBookmark)
		{
			// Outputs default to -1 and false. When showLineNumbers is set and x is in the image
			// band, PaintLines runs in hit-test mode on the line under the point with a
			// zero-height rectangle, since hit testing ignores the height; true means an icon was
			// found.
			imageIndex = -1;
			isBookmark = false;
			if (ShowLineNumbers() && IsInLeftArea(x, y, true))
			{
				x = ToPageCoordinates(x, y).X;
				Point position = owner.ScreenToText(x, y);
				Rectangle bounds = GetGutterBounds();
				PaintLines(owner.GetPainter(), new Rectangle(bounds.Left, bounds.Top, LineNumberWidth(), 0), true, position.Y, x, ref imageIndex, ref isBookmark);
			}
			return imageIndex >= 0;
		}

		/// <param name="x">x, in global pixel coordinates</param>
		/// <param name="y">y, in global pixel coordinates</param>
		/// <param name="position"></param>
		/// <returns></returns>
		protected internal bool TryGetLinePoint(int x, int y, ref Point position)
		{
			// Tests whether a point lies on an outline button. The text position under the point
			// is moved to the start of its row and written back into position whether or not a
			// button is hit. A button exists only if some marker starts within that row; the row
			// top is snapped to the line grid, centred as in painting, and one pixel of slack is
			// allowed on every side.
			if (IsOutlining())
			{
				TextEditor displayLines = (TextEditor)owner.GetDisplayLines();
				position = owner.ScreenToText(x, y);
				position.X = 0;
				int line = position.Y;
				position = displayLines.GetPointNoAdjust(position);
				owner.GetMarkerSettings().CollectMarkersOnLine(markers, position.Y);
				Point lineEnd = displayLines.ResolvePoint(int.MaxValue, line, true, false, false);
				bool found = false;
				foreach (IMarker marker in markers)
				{
					if (ComparePosition(marker.GetStart(), position, lineEnd) == 0)
					{
						found = true;
						break;
					}
				}
				if (found)
				{
					int outlineLeft = GetOutlineLeft(true);
					Rectangle bounds = GetGutterBounds();
					int left = outlineLeft + bounds.Left;
					int lineHeight = owner.GetPainter().GetLineHeight();
					Point point = ToPageCoordinates(x, y);
					Rectangle gutterBounds = GetGutterBounds();
					int top = gutterBounds.Top;
					// Gutter top 10, line height 16 and point y 45 give a row top of 10 + 35 / 16
					// * 16 = 42; a zero line height keeps the point's own y.
					int lineTop = (lineHeight == 0) ? point.Y : (top + (point.Y - top) / lineHeight * lineHeight);
					int size = Defaults.ScrollStep;
					CenterInLine(ref left, ref lineTop, lineHeight);
					return point.X >= left - 1 && point.X <= left + size + 1 && point.Y >= lineTop - 1 && point.Y <= lineTop + size + 1;
				}
			}
			return false;
		}

		protected internal bool IsPrinting()
		{
			if (owner != null)
			{
				return owner.IsPrinting();
			}
			return false;
		}

		public void CopyFrom(CaretMarkerStyle source)
		{
			// Copies every setting inside one BeginUpdate/EndUpdate pair so the many setters cause
			// a single repaint. lineNumberWidth is written directly, not through its setter; the
			// back color is copied only from a solid source brush and the border pen is changed in
			// place.
			BeginUpdate();
			try
			{
				lineNumberWidth = source.LineNumberWidth();
				if (source.BackBrush() is SolidBrush)
				{
					((SolidBrush)backBrush).Color = ((SolidBrush)source.BackBrush()).Color;
				}
				BorderPen().Color = source.BorderPen().Color;
				BorderPen().Width = source.BorderPen().Width;
				ShowLineNumbers(source.ShowLineNumbers());
				LineNumberStart(source.LineNumberStart());
				LeftPadding(source.LeftPadding());
				RightPadding(source.RightPadding());
				FoldLineColor(source.FoldLineColor());
				FoldBackColor(source.FoldBackColor());
				NumberAlignment(source.NumberAlignment());
				NumberTextColor(source.NumberTextColor());
				NumberBandColor(source.NumberBandColor());
				NumberFormat(source.NumberFormat());
				AnnotationWidth(source.AnnotationWidth());
				ImageLeftMargin(source.ImageLeftMargin());
				ImageRightMargin(source.ImageRightMargin());
				Options(source.Options());
				FallbackImageIndex(source.FallbackImageIndex());
				CurrentImageIndex(source.CurrentImageIndex());
				// Without an image list of its own, this instance loads the source's image stream
				// into the default list, and the early return still passes through finally;
				// otherwise it takes a reference to the source's ImageList.
				if (images == null)
				{
					Images().ImageStream = source.Images().ImageStream;
					return;
				}
				Images(source.Images());
			}
			finally
			{
				EndUpdate();
			}
		}

		public virtual void OnInvalidated(EventArgs e)
		{
			if (invalidated != null)
			{
				invalidated(this, e);
			}
		}

		public virtual void OnLineNumberFormatting(ref string text, int line)
		{
			// The token is replaced by args.Tag only when a handler marks the event handled;
			// otherwise it stays as passed.
			if (lineNumberFormatting != null)
			{
				IndexedTextEventArgs args = new IndexedTextEventArgs(text, line);
				lineNumberFormatting(this, args);
				if (args.IsHandled)
				{
					text = args.Tag;
				}
			}
		}

		public virtual void OnLayoutChanged(EventArgs e)
		{
			if (layoutChanged != null)
			{
				layoutChanged(this, e);
			}
		}

		public void Draw(Canvas painter, Rectangle rect) => DrawWithOffset(painter, rect, ((owner != null) ? owner.GetScrolling().GetTopLine() : 0));

		public void DrawWithOffset(Canvas painter, Rectangle rect, int line)
		{
			if (AlignToLines(ref rect))
			{
				Color color = painter.GetBackColor();
				try
				{
					if (painter.GetLineHeight() > 0)
					{
						line += rect.Top / painter.GetLineHeight();
					}
					// A non-solid brush falls back to Defaults.ControlFaceColor for the fills.
					painter.SetBackColor((backBrush is SolidBrush) ? ((SolidBrush)backBrush).Color : Defaults.ControlFaceColor);
					paintState.Reset();
					if (owner.PaintDecorations(painter, rect, DrawPhase.Begin2, DrawFlags.Gutter, paintState))
					{
						owner.PaintDecorations(painter, rect, DrawPhase.End2, DrawFlags.Gutter, paintState);
						return;
					}

					DrawLines(painter, new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height), line);
					// Image band width without the annotation area; its fill stops one pixel short
					// so the border line drawn at width - 1 stays visible.
					int width = GetFullImagesWidth() - GetAnnotationAreaWidth();
					if (ShowLineNumbers() && width != 0)
					{
						if (!IsPrinting())
						{
							painter.FillRectangle(0, rect.Top, width - 1, rect.Height);
						}
						painter.DrawDashedLine(width - 1, 0, width - 1, rect.Bottom - 1, BorderPen().Color, (int)BorderPen().Width, BorderPen().DashStyle);
					}
					width = GetAnnotationAreaWidth();
					if (width != 0)
					{
						int left = GetFullImagesWidth() - width;
						if (!IsPrinting())
						{
							painter.SetBackColor(numberBandColor);
							painter.FillRectangle(left, rect.Top, width, rect.Height);
						}
						painter.DrawLine(left + width - 1, 0, left + width - 1, rect.Bottom, numberTextColor);
					}
					// The separate number column gets its own background and right line only when
					// numbers are not merged into the image band, or when showLineNumbers is off.
					if ((options & GutterOptions.PaintLineNumbers) != 0 && ((options & GutterOptions.PaintLinesOnGutter) == 0 || !ShowLineNumbers()))
					{
						int left = GetLineNumbersLeft(false);
						int right = GetLineNumbersRight(false);
						if (left < right)
						{
							if (!IsPrinting())
							{
								painter.SetBackColor(foldBackColor);
								painter.FillRectangle(left, rect.Top, right - left, rect.Height);
							}
							painter.DrawLine(right - 1, 0, right - 1, rect.Bottom, foldLineColor);
						}
					}
					if (!IsPrinting())
					{
						// The outline column is filled with the editor background only when it
						// sits at the right end of the gutter; the modification bar is filled
						// whenever it has a width.
						if ((owner.GetMarkerSettings().GetLineStyle() & LineStyle2.ShowInGutter) == 0 || !ShowLineNumbers())
						{
							width = GetOutlineWidth();
							if (width != 0)
							{
								painter.SetBackColor(((SyntaxEditor)owner).GetBackgroundColor(false));
								painter.FillRectangle(GetOutlineLeft(false), rect.Top, width, rect.Height);
							}
						}
						width = GetModificationWidth(true);
						if (width != 0)
						{
							painter.SetBackColor(((SyntaxEditor)owner).GetBackgroundColor(false));
							painter.FillRectangle(GetModificationLeft(), rect.Top, width, rect.Height);
						}
					}
					owner.PaintDecorations(painter, rect, DrawPhase.End2, DrawFlags.Gutter, paintState);
				}
				finally
				{
					painter.SetBackColor(color);
				}
			}
		}

		/// <summary>
		/// Each Reset method restores the value that the constructor or field declaration assigns,
		/// and the matching ShouldSerialize method compares against the same constant, so a changed
		/// default must be updated in all of those places.
		/// </summary>
		public virtual void ResetLineNumberWidth() => LineNumberWidth(Defaults.SmallIconSize);

		public void ResetAnnotationWidth() => AnnotationWidth(Defaults.DefaultColumns);

		public void ResetNumberTextColor() => NumberTextColor(Defaults.CanvasTextColor);

		public void ResetNumberBandColor() => NumberBandColor(Defaults.CanvasColor);

		public void ResetNumberFormat() => NumberFormat(Defaults.CharCountFormat);

		/// <summary>
		/// Has no effect when backBrush is not a SolidBrush, because BackColor(Color) only changes
		/// solid brushes.
		/// </summary>
		public virtual void ResetBackColor() => BackColor(Defaults.ControlFaceColor);

		public virtual void ResetBorderColor() => BorderColor(Defaults.DimColor);

		public virtual void ResetFoldLineColor() => FoldLineColor(Defaults.LinkColor);

		public virtual void ResetFoldBackColor() => FoldBackColor(Defaults.PanelBackColor);

		public virtual void ResetSymbolColor() => LineNumberColor(Defaults.HighlightBackColor);

		public virtual void ResetActiveLineNumberColor() => ActiveLineNumberColor(Defaults.OkColor);

		public virtual void ResetShowLineNumbers() => ShowLineNumbers(true);

		public virtual void ResetLineNumberStart() => LineNumberStart(Defaults.OneCount);

		public virtual void ResetLeftPadding() => LeftPadding(Defaults.TwoCount);

		public virtual void ResetRightPadding() => RightPadding(Defaults.TwoCount);

		public virtual void ResetNumberAlignment() => NumberAlignment(StringAlignment.Near);

		public virtual void ResetImageLeftMargin() => ImageLeftMargin(Defaults.SingleStep);

		public virtual void ResetImageRightMargin() => ImageRightMargin(Defaults.SingleStep);

		public virtual void ResetOptions() => Options(Defaults.DefaultMarkFlags);

		public virtual void ResetFallbackImageIndex() => FallbackImageIndex(Defaults.DigitLimit);

		public virtual void ResetCurrentImageIndex() => CurrentImageIndex(Defaults.CarriageReturnCode);

		public virtual void ResetInvalidateOnChange() => InvalidateOnChange(false);

		public virtual void ResetShadowColor() => ShadowColor(Defaults.ErrorColor);

		public void ResetAutoUpdate() => AutoUpdate(true);

		/// <summary>
		/// A non-solid brush reads as the default color here, so it is reported as not needing
		/// serialization.
		/// </summary>
		public bool ShouldSerializeBackColor() => BackColor() != Defaults.ControlFaceColor;

		public bool ShouldSerializeBorderColor() => BorderColor() != Defaults.DimColor;

		public bool ShouldSerializeFoldLineColor() => foldLineColor != Defaults.LinkColor;

		public bool ShouldSerializeFoldBackColor() => foldBackColor != Defaults.PanelBackColor;

		public bool ShouldSerializeShadowColor() => shadowColor != Defaults.ErrorColor;

		public bool ShouldSerializeSymbolColor() => lineNumberColor != Defaults.HighlightBackColor;

		public virtual bool ShouldSerializeActiveLineNumberColor() => activeLineNumberColor != Defaults.OkColor;

		public bool ShouldSerializeLineNumberWidth() => lineNumberWidth != Defaults.SmallIconSize;

		public bool ShouldSerializeAnnotationWidth() => annotationWidth != Defaults.DefaultColumns;

		public bool ShouldSerializeNumberTextColor() => numberTextColor != Defaults.CanvasTextColor;

		public bool ShouldSerializeNumberBandColor() => numberBandColor != Defaults.CanvasColor;

		public bool ShouldSerializeNumberFormat() => numberFormat != Defaults.CharCountFormat;

		public bool ShouldSerializeLineNumberStart() => lineNumberStart != Defaults.OneCount;

		public bool ShouldSerializeLeftPadding() => leftPadding != Defaults.TwoCount;

		public bool ShouldSerializeRightPadding() => rightPadding != Defaults.TwoCount;

		public bool ShouldSerializeImageLeftMargin() => imageLeftMargin != Defaults.SingleStep;

		public bool ShouldSerializeImageRightMargin() => imageRightMargin != Defaults.SingleStep;

		public bool ShouldSerializeFallbackImageIndex() => fallbackImageIndex != Defaults.DigitLimit;

		public bool ShouldSerializeCurrentImageIndex() => currentImageIndex != Defaults.CarriageReturnCode;

		public bool ShouldSerializeOptions() => options != Defaults.DefaultMarkFlags;

		protected internal System.Text.RegularExpressions.Regex TokenPattern()
		{
			// Built once and cached; after C# escaping the pattern matches a backslash followed by
			// one or more letters, digits or underscores in square brackets.
			if (tokenRegex == null)
			{
				tokenRegex = new System.Text.RegularExpressions.Regex("\\\\\\[[a-zA-Z_0-9]+\\]", System.Text.RegularExpressions.RegexOptions.Singleline);
			}
			return tokenRegex;
		}

		public Rectangle GetGutterBounds()
		{
			Rectangle bounds;
			if (owner != null)
			{
				// The editor's client rectangle with its width replaced by the gutter width;
				// without an owner a zero-sized rectangle at the origin still gets the computed
				// width.
				bounds = ((SyntaxEditor)owner).GetClientRectangle(true);
			}
			else
			{
				bounds = new Rectangle(0, 0, 0, 0);
			}
			bounds.Width = GetTotalWidth();
			return bounds;
		}

		public int LineNumberWidth() => lineNumberWidth;

		public void LineNumberWidth(int value)
		{
			if (lineNumberWidth != value)
			{
				lineNumberWidth = value;
				// The image column has no width unless showLineNumbers is set, so only then is a
				// repaint needed.
				if (showLineNumbers)
				{
					this.InvalidateGutter();
				}
			}
		}

		public Brush BackBrush() => backBrush;

		public void BackBrush(Brush value)
		{
			if (backBrush != value)
			{
				backBrush = value;
				this.InvalidateGutter();
			}
		}

		public Color BackColor()
		{
			if (!(backBrush is SolidBrush))
			{
				return Defaults.ControlFaceColor;
			}
			return ((SolidBrush)backBrush).Color;
		}

		public void BackColor(Color value)
		{
			// Ignores the value when backBrush is not a SolidBrush; the brush's color is changed
			// in place, so anything else holding the same brush sees it too.
			if (backBrush is SolidBrush && ((SolidBrush)backBrush).Color != value)
			{
				((SolidBrush)backBrush).Color = value;
				this.InvalidateGutter();
			}
		}

		public Pen BorderPen() => borderPen;

		public void BorderPen(Pen value)
		{
			if (borderPen != value)
			{
				borderPen = value;
				this.InvalidateGutter();
			}
		}

		public Color BorderColor() => borderPen.Color;

		public void BorderColor(Color value)
		{
			if (borderPen.Color != value)
			{
				borderPen.Color = value;
				this.InvalidateGutter();
			}
		}

		public bool ShowLineNumbers() => showLineNumbers;

		public void ShowLineNumbers(bool value)
		{
			// showLineNumbers changes GetTotalWidth, so word wrap is cleared before the repaint.
			if (showLineNumbers != value)
			{
				showLineNumbers = value;
				if (owner != null && owner.IsWordWrapEnabled())
				{
					owner.ClearWordWrap();
				}
				this.InvalidateGutter();
			}
		}

		public int LineNumberStart() => lineNumberStart;

		public void LineNumberStart(int value)
		{
			if (lineNumberStart != value)
			{
				lineNumberStart = value;
				// The start shifts the largest shown number and so the digit count, which is why
				// widths are recomputed first.
				this.UpdateWidths();
				this.InvalidateGutter();
			}
		}

		public int LeftPadding() => leftPadding;

		public void LeftPadding(int value)
		{
			if (leftPadding != value)
			{
				leftPadding = value;
				// Padding changes only recompute widths; UpdateWidths repaints only when numbers
				// are visible and the column width actually changed.
				this.UpdateWidths();
			}
		}

		public int RightPadding() => rightPadding;

		public void RightPadding(int value)
		{
			if (rightPadding != value)
			{
				rightPadding = value;
				this.UpdateWidths();
			}
		}

		public Color FoldLineColor() => foldLineColor;

		public void FoldLineColor(Color value)
		{
			if (foldLineColor != value)
			{
				foldLineColor = value;
				// Number-column colors and alignment repaint only while numbers are visible.
				RefreshIfIdle(IsLineNumbersVisible());
			}
		}

		public Color FoldBackColor() => foldBackColor;

		public void FoldBackColor(Color value)
		{
			if (foldBackColor != value)
			{
				foldBackColor = value;
				RefreshIfIdle(IsLineNumbersVisible());
			}
		}

		public StringAlignment NumberAlignment() => numberAlignment;

		public void NumberAlignment(StringAlignment value)
		{
			if (numberAlignment != value)
			{
				numberAlignment = value;
				RefreshIfIdle(IsLineNumbersVisible());
			}
		}

		public int ImageLeftMargin() => imageLeftMargin;

		public void ImageLeftMargin(int value)
		{
			if (imageLeftMargin != value)
			{
				imageLeftMargin = value;
				this.InvalidateGutter();
			}
		}

		public int ImageRightMargin() => imageRightMargin;

		public void ImageRightMargin(int value)
		{
			if (imageRightMargin != value)
			{
				imageRightMargin = value;
				this.InvalidateGutter();
			}
		}

		public GutterOptions Options() => options;

		public void Options(GutterOptions value)
		{
			if (options != value)
			{
				// Options drive almost every width, so widths are recomputed before the repaint.
				options = value;
				UpdateWidths();
				InvalidateGutter();
			}
		}

		public ImageList Images()
		{
			// A null images field means the built-in default list is used; assigning null switches
			// back to it.
			if (images == null)
			{
				return defaultImages;
			}
			return images;
		}

		public void Images(ImageList value)
		{
			if (images != value)
			{
				images = value;
				this.InvalidateGutter();
			}
		}

		public int FallbackImageIndex() => fallbackImageIndex;

		public void FallbackImageIndex(int value)
		{
			if (fallbackImageIndex != value)
			{
				fallbackImageIndex = value;
				this.InvalidateGutter();
			}
		}

		public int CurrentImageIndex() => currentImageIndex;

		public void CurrentImageIndex(int value)
		{
			if (currentImageIndex != value)
			{
				currentImageIndex = value;
				this.InvalidateGutter();
			}
		}

		public bool InvalidateOnChange() => invalidateOnChange;

		public void InvalidateOnChange(bool value)
		{
			if (invalidateOnChange != value)
			{
				// Toggling repaints the whole control directly, without going through updateCount.
				invalidateOnChange = value;
				if (owner != null)
				{
					((PaintSurface)owner).Invalidate();
				}
			}
		}

		public bool AutoUpdate() => autoUpdate;

		/// <summary>
		/// Only stored; no repaint follows.
		/// </summary>
		public void AutoUpdate(bool value) => autoUpdate = value;

		public Color ShadowColor() => shadowColor;

		public void ShadowColor(Color value)
		{
			if (shadowColor != value)
			{
				shadowColor = value;
				// Shadow color changes repaint only while invalidateOnChange is set.
				if (invalidateOnChange && owner != null)
				{
					((PaintSurface)owner).Invalidate();
				}
			}
		}

		public Color LineNumberColor() => lineNumberColor;

		public void LineNumberColor(Color value)
		{
			if (lineNumberColor != value)
			{
				lineNumberColor = value;
				// Modification bar colors repaint only while the bar is enabled.
				RefreshIfIdle((options & GutterOptions.PaintLineModificators) != 0);
			}
		}

		public Color ActiveLineNumberColor() => activeLineNumberColor;

		public void ActiveLineNumberColor(Color value)
		{
			if (activeLineNumberColor != value)
			{
				activeLineNumberColor = value;
				RefreshIfIdle((options & GutterOptions.PaintLineModificators) != 0);
			}
		}

		public int AnnotationWidth() => annotationWidth;

		public void AnnotationWidth(int value)
		{
			if (annotationWidth != value)
			{
				annotationWidth = value;
				// Annotation settings repaint only while PaintAnnotations is set and do not call
				// UpdateWidths, since the width helpers read annotationWidth directly.
				if ((options & GutterOptions.PaintAnnotations) != 0)
				{
					InvalidateGutter();
				}
			}
		}

		public Color NumberTextColor() => numberTextColor;

		public void NumberTextColor(Color value)
		{
			if (numberTextColor != value)
			{
				numberTextColor = value;
				if ((options & GutterOptions.PaintAnnotations) != 0)
				{
					InvalidateGutter();
				}
			}
		}

		public Color NumberBandColor() => numberBandColor;

		public void NumberBandColor(Color value)
		{
			if (numberBandColor != value)
			{
				numberBandColor = value;
				if ((options & GutterOptions.PaintAnnotations) != 0)
				{
					InvalidateGutter();
				}
			}
		}

		public string NumberFormat() => numberFormat;

		public void NumberFormat(string value)
		{
			if (numberFormat != value)
			{
				numberFormat = value;
				if ((options & GutterOptions.PaintAnnotations) != 0)
				{
					InvalidateGutter();
				}
			}
		}

		/// <summary>
		/// CreateSnapshot wraps this instance in a TextFormatSettings, and RestoreSnapshot hands
		/// this instance to such an object through AttachTarget; any other state type makes the
		/// cast throw.
		/// </summary>
		public object CreateSnapshot() => new TextFormatSettings(this);

		public void RestoreSnapshot(object state) => ((TextFormatSettings)state).AttachTarget(this);

		/// <summary>
		/// The Synchronized attribute locks on this instance for each add or remove of a handler.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddInvalidatedHandler(EventHandler handler) => invalidated = (EventHandler)Delegate.Combine(invalidated, handler);

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveInvalidatedHandler(EventHandler handler) => invalidated = (EventHandler)Delegate.Remove(invalidated, handler);

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddLayoutChangedHandler(EventHandler handler) => layoutChanged = (EventHandler)Delegate.Combine(layoutChanged, handler);

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveLayoutChangedHandler(EventHandler handler) => layoutChanged = (EventHandler)Delegate.Remove(layoutChanged, handler);

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddLineNumberFormattingHandler(LineNumberFormattingHandler handler) => lineNumberFormatting = (LineNumberFormattingHandler)Delegate.Combine(lineNumberFormatting, handler);

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveLineNumberFormattingHandler(LineNumberFormattingHandler handler) => lineNumberFormatting = (LineNumberFormattingHandler)Delegate.Remove(lineNumberFormatting, handler);

		/// <summary>
		/// BackColor, CopyFrom and DrawWithOffset read its color only when it is a SolidBrush.
		/// </summary>
		Brush backBrush;

		Pen borderPen;

		/// <summary>
		/// Width of the image column, counted only when showLineNumbers is set.
		/// </summary>
		int lineNumberWidth = Defaults.SmallIconSize;

		bool showLineNumbers = true;

		/// <summary>
		/// Flags choosing which columns exist: numbers, numbers merged into the image band,
		/// annotations, modification bar, bookmarks and numbers beyond the end of the text.
		/// </summary>
		GutterOptions options;

		/// <summary>
		/// Image list set by callers; null means defaultImages is used.
		/// </summary>
		ImageList images;

		ImageList defaultImages;

		/// <summary>
		/// Scratch list refilled by CollectMarkersOnLine for each row in PaintLines and in
		/// TryGetLinePoint.
		/// </summary>
		System.Collections.ArrayList markers;

		/// <summary>
		/// Nesting depth of BeginUpdate; RefreshIfIdle holds repaints while it is above zero.
		/// </summary>
		int updateCount;

		/// <summary>
		/// Number column width including both paddings, cached by CalculateLineNumbersWidth.
		/// </summary>
		int numbersColumnWidth;

		int digitCount;

		int lineNumberStart = Defaults.OneCount;

		int leftPadding = Defaults.TwoCount;

		int rightPadding = Defaults.TwoCount;

		int imageLeftMargin = Defaults.SingleStep;

		int imageRightMargin = Defaults.SingleStep;

		/// <summary>
		/// Image for bookmarks whose ImageIndex is int.MaxValue; IsBookmarkIndex also treats it as
		/// a bookmark image.
		/// </summary>
		int fallbackImageIndex = Defaults.DigitLimit;

		/// <summary>
		/// Icon shown on continuation rows of wrapped lines when it is a valid index.
		/// </summary>
		int currentImageIndex = Defaults.CarriageReturnCode;

		StringAlignment numberAlignment;

		Color lineNumberColor;

		Color activeLineNumberColor;

		Color foldLineColor;

		Color foldBackColor;

		bool invalidateOnChange;

		bool autoUpdate = true;

		/// <summary>
		/// Shared scratch state passed to PaintDecorations; see the constructor.
		/// </summary>
		ParseState paintState;

		Color shadowColor = Defaults.ErrorColor;

		int annotationWidth = Defaults.DefaultColumns;

		Color numberTextColor;

		Color numberBandColor;

		/// <summary>
		/// Annotation text template expanded by FormatAnnotation for the first segment of each
		/// line.
		/// </summary>
		string numberFormat = Defaults.CharCountFormat;

		System.Text.RegularExpressions.Regex tokenRegex;

		/// <summary>
		/// Null after the parameterless constructor; the helpers that check it then return zero,
		/// false or do nothing.
		/// </summary>
		EditorHost2 owner;

		EventHandler invalidated;

		EventHandler layoutChanged;

		/// <summary>
		/// Handlers consulted by FormatAnnotation for each token; see OnLineNumberFormatting.
		/// </summary>
		LineNumberFormattingHandler lineNumberFormatting;
	}
}
