/*
 * Paints the visible rows of a syntax-colored editor onto a Canvas, including selection, markers,
 * indent guides, special-character glyphs and separators. DrawLines sets up state for one painting
 * pass: it rebuilds the trailing-line set, clears the shared entry list, picks selection colors by
 * focus and looks up the foreground and background style entries. It then calls PaintLineAt for
 * each row. PaintLineAt loads the row's text and per-character kind codes and passes them to
 * DrawLineCore. DrawLineCore cuts the row into runs for DrawTextRun, then paints the rest of the
 * row through FillLineRemainder and adds selection borders and trailing markers. Most drawing
 * steps are wrapped in a RaiseDrawing Begin2/End2 pair, and the built-in painting is skipped when
 * the Begin2 call returns true. Because several fields are only set inside DrawLines, DrawLines
 * must run at least once before DrawLine or PaintLineAt is called directly.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
    internal class SyntaxTextRenderer : SyntaxRenderer
    {
        /// <summary>
        /// Source of document, buffer, colors and coordinate mapping; every helper below queries it
        /// on demand.
        /// </summary>
        private SyntaxEditor editor;
        /// <summary>
        /// Settings for visible whitespace, control characters and end-of-line or end-of-file
        /// glyphs, consulted by DrawTextRun, DrawLineCore and DrawEndOfFile.
        /// </summary>
        private StyleBase specialChars;
        private EditorBase selection;
        /// <summary>
        /// Styles indexed by a marker segment's Offset; FindDecorationAt returns entries from here.
        /// </summary>
        private HighlightCollection highlights;
        /// <summary>
        /// Row highlight and rule settings: BorderColor frames highlighted runs and draws row
        /// rules, TextColor and HighlightColor override back and fore colors on highlighted rows.
        /// </summary>
        private LineMarkerOptions lineMarkers;
        private TextStyleBase decorationStyle;
        private HoverMarkerSettings hoverMarkers;
        private LinkBase linkStyle;
        private LineStyleBase lineStyle;
        /// <summary>
        /// Cast to Gutter wherever the gutter's total width is needed to convert between text and
        /// client x, and supplies the caret triangle's fill color.
        /// </summary>
        private CaretMarkerStyle caretMarkerStyle;
        private DocumentLines lines;
        /// <summary>
        /// Selection colors and visibility for the current pass; DrawLines assigns them according
        /// to whether the editor has focus.
        /// </summary>
        private System.Drawing.Color selectionBackColor;
        private System.Drawing.Color selectionForeColor;
        private bool showSelection;
        /// <summary>
        /// Style entries for the foreground and background roles, looked up once per pass and
        /// possibly null when there is no Definition; the drawing code then falls back to Defaults
        /// colors.
        /// </summary>
        private IEntry foregroundEntry;
        private IEntry backgroundEntry;
        /// <summary>
        /// Set of row numbers whose token entries lie at or past the end of their line text, used
        /// as keys with the value true; built by CollectTrailingLines.
        /// </summary>
        private System.Collections.Hashtable trailingLines;
        /// <summary>
        /// Shared list into which DrawLineCore gathers the marker cells of the row being painted,
        /// so no new list is allocated per row.
        /// </summary>
        private System.Collections.ArrayList entries;

        /// <summary>
        /// Reads the editor's style and selection objects once here and keeps the references for
        /// all later painting.
        /// </summary>
        public SyntaxTextRenderer(Canvas canvas, SyntaxEditor editor) : base(canvas, editor)
        {
            this.editor = editor;
            this.lines = editor.GetDocumentLines();
            this.specialChars = editor.GetSpecialChars();
            this.selection = editor.GetSelection();
            this.highlights = editor.GetHighlights();
            this.lineMarkers = editor.GetLineMarkers();
            this.caretMarkerStyle = editor.GetCaretMarkerStyle();
            this.decorationStyle = editor.GetDecorationStyle();
            this.hoverMarkers = editor.GetHoverMarkers();
            this.lineStyle = editor.GetLineStyle();
            this.linkStyle = editor.GetLinkStyle();
            this.entries = new System.Collections.ArrayList();
        }

        private void CollectTrailingLines()
        {
            // Created lazily and cleared on every pass so rows marked in an earlier pass are not
            // carried over.
            if (this.trailingLines == null) this.trailingLines = new System.Collections.Hashtable();
            this.trailingLines.Clear();
            SourceEditor document = (SourceEditor)editor.GetDocument();
            foreach (LineEntry entry in document.GetTokens())
                if (entry.GetPosition().X >= document.GetDocument().GetLineLength(entry.GetPosition().Y))
                    this.trailingLines[entry.GetPosition().Y] = true;
        }

        /// <summary>
        /// Draws only the top and bottom edges of a highlighted area in the row-marker border
        /// color, and does nothing when that color is Empty; the pen color is left changed.
        /// </summary>
        private void DrawHighlightFrame(int left, int top, int right, int bottom, int styleIndex, int start, int line, string text, bool selected, bool isFill)
        {
            if (this.lineMarkers.BorderColor != System.Drawing.Color.Empty)
            {
                graphics.SetPenColor(this.lineMarkers.BorderColor);
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(left, top, right - left, bottom - top);
                // Outline marks a text run and Filled a background fill, and Bold2 tells handlers
                // the area is selected.
                DrawFlags flags = DrawFlags.Normal2;
                if (!isFill)
                    flags |= DrawFlags.Outline;
                else
                    flags |= DrawFlags.Filled;
                if (selected)
                    flags |= DrawFlags.Bold2;
                drawState.Reset();
                drawState.Text = text;
                // Handlers receive the row in EndOffset and the run's starting column in
                // StartOffset.
                drawState.EndOffset = line;
                drawState.StartOffset = start;
                drawState.Index = (short)styleIndex;
                if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, flags, drawState))
                {
                    graphics.DrawLine(left, top, right, top);
                    graphics.DrawLine(left, bottom, right, bottom);
                }
                RaiseDrawing(graphics, bounds, DrawPhase.End2, flags, drawState);
            }
        }

        /// <summary>
        /// Same frame as DrawHighlightFrame, but the color comes from the decoration's tertiary
        /// color and the base flag is Highlighted, so handlers can tell the two apart.
        /// </summary>
        private void DrawDecorationFrame(int left, int top, int right, int bottom, int styleIndex, int start, int line, string text, bool selected, bool isFill, BorderedDecoration decoration)
        {
            if (decoration.GetTertiaryColor() != System.Drawing.Color.Empty)
            {
                graphics.SetPenColor(decoration.GetTertiaryColor());
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(left, top, right - left, bottom - top);
                DrawFlags flags = DrawFlags.Highlighted;
                if (!isFill)
                    flags |= DrawFlags.Outline;
                else
                    flags |= DrawFlags.Filled;
                if (selected)
                    flags |= DrawFlags.Bold2;
                drawState.Reset();
                drawState.Text = text;
                drawState.EndOffset = line;
                drawState.StartOffset = start;
                drawState.Index = (short)styleIndex;
                if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, flags, drawState))
                {
                    graphics.DrawLine(left, top, right, top);
                    graphics.DrawLine(left, bottom, right, bottom);
                }
                RaiseDrawing(graphics, bounds, DrawPhase.End2, flags, drawState);
            }
        }

        /// <summary>
        /// Fills a rectangle with whatever brush color the caller set, then overlays a bordered
        /// decoration frame and a highlight frame when they apply.
        /// </summary>
        private void FillSelectionRect(int x, int y, int width, int height, int line, bool selected, bool highlighted, BorderedDecoration decoration)
        {
            System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(x, y, width, height);
            DrawFlags flags = DrawFlags.Filled;
            if (selected)
                flags |= DrawFlags.Bold2;
            drawState.Reset();
            drawState.EndOffset = line;
            if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, flags, drawState))
                graphics.FillRectangle(x, y, width, height);
            RaiseDrawing(graphics, bounds, DrawPhase.End2, flags, drawState);
            // The frame is shifted one pixel up, so for y=20 and height 16 its edges land on y=19
            // and y=35.
            if (decoration != null && decoration.GetTertiaryColor() != System.Drawing.Color.Empty && (decoration.GetStyle() & DecorationFlags.Bordered) != 0)
                this.DrawDecorationFrame(x, y - 1, x + width, y + height - 1, -1, 0, line, string.Empty, selected, true, decoration);
            if (highlighted)
                this.DrawHighlightFrame(x, y - 1, x + width, y + height - 1, -1, 0, line, string.Empty, selected, true);
        }

        /// <summary>
        /// Paints the row from position.X to right, splitting it into unselected, selected and
        /// unselected pieces when the selection extends past the text, then adds indent guides for
        /// blank rows.
        /// </summary>
        private void FillLineRemainder(int right, System.Drawing.Point position, StyleColorEditor marker, bool inSelection, bool wholeLine, int originOffset, int selStart, int selEnd, int line, bool highlighted, bool locked, bool showGuides, int guideOffset, int indentCount)
        {
            if (right > position.X)
            {
                // Background priority: a bordered marker's color resolved over the editor
                // background, then the highlighted-row TextColor if set, then the editor
                // background for the locked state.
                System.Drawing.Color backColor = marker != null && (marker.GetStyle() & DecorationFlags.Bordered) != 0 ? marker.ResolveColor(editor.GetBackgroundColor(locked)) : highlighted && this.lineMarkers.TextColor != System.Drawing.Color.Empty ? this.lineMarkers.TextColor : editor.GetBackgroundColor(locked);
                // The selection is painted past the text only for full-row selection, block
                // selection, or an empty row selected from column 0 to the end (wholeLine).
                bool splitSelection = inSelection && (this.selection.GetEditOptions() & DisplayKind.FullRowSelect) != 0 || this.selection.GetSelectionType() == SelectionType.Block || wholeLine;
                // Over a transparent or image background, unselected parts of a plain row are left
                // unpainted so the background shows through, but the selected part is still
                // filled.
                bool skipFill = (editor.IsTransparentBackground() || editor.HasBackgroundImage()) && !highlighted && marker == null;
                int rowHeight = graphics.GetLineHeight();
                if (splitSelection)
                {
                    if (wholeLine)
                        selEnd = selStart + 1;
                    int gutterWidth = ((Gutter)this.caretMarkerStyle).GetTotalWidth();
                    // MeasureLine gives a pixel width from column 0 or int.MaxValue; subtracting
                    // originOffset - gutterWidth adds the row's starting x, so with startX 40 a
                    // width of 80 becomes 120.
                    int start = MeasureLine(line, 0, selStart);
                    if (start != int.MaxValue)
                        start -= originOffset - gutterWidth;
                    int end = MeasureLine(line, 0, selEnd);
                    if (end != int.MaxValue)
                        end -= originOffset - gutterWidth;
                    else
                        end = right;
                    // When the selection ends left of the current x, nothing is split and the
                    // plain fill below is used.
                    if (end > position.X)
                    {
                        start = System.Math.Max(start, position.X);
                        if (start > position.X && !skipFill)
                        {
                            graphics.SetBrushColor(backColor);
                            this.FillSelectionRect(position.X, position.Y, start - position.X, rowHeight, line, false, highlighted, (BorderedDecoration)marker);
                        }
                        graphics.SetBrushColor(this.selectionBackColor);
                        this.FillSelectionRect(start, position.Y, end - start, rowHeight, line, true, highlighted, (BorderedDecoration)marker);
                        if (end < right && !skipFill)
                        {
                            graphics.SetBrushColor(backColor);
                            this.FillSelectionRect(end, position.Y, right - end, rowHeight, line, false, highlighted, (BorderedDecoration)marker);
                        }
                        // In the split case the method returns here, so no indent guides are drawn
                        // over a selection-filled remainder.
                        return;
                    }
                }
                if (!skipFill)
                {
                    graphics.SetBrushColor(backColor);
                    this.FillSelectionRect(position.X, position.Y, right - position.X, graphics.GetLineHeight(), line, false, highlighted, (BorderedDecoration)marker);
                }
                // indentCount is non-zero only for whitespace-only rows, so guides here continue
                // the indentation of the nearest non-blank line above.
                if (showGuides)
                {
                    // A column gets a guide when NextTabStop of the previous column returns that
                    // column. For example, if NextTabStop(3) returns 4, a guide is drawn at the
                    // width of four spaces plus guideOffset, unless column 4 lies inside the
                    // selection.
                    for (int column = 1; column <= indentCount; column++)
                        if (column == editor.GetBuffer().NextTabStop(column - 1))
                            if (!inSelection || column < selStart || column > selEnd)
                            {
                                int x = graphics.MeasureChars(' ', column) + guideOffset;
                                this.DrawIndentGuide(x, position.Y, position.Y + rowHeight);
                            }
                }
            }
        }

        /// <summary>
        /// Draws the requested sides just inside bounds, so right and bottom sit at Width-1 and
        /// Height-1, then restores the pen. Nothing is drawn for an Empty color, no sides or a
        /// negative width.
        /// </summary>
        private void DrawBorderSides(System.Drawing.Rectangle bounds, System.Windows.Forms.Border3DSide sides, System.Drawing.Color color)
        {
            if (color != System.Drawing.Color.Empty && sides != 0 && bounds.Width >= 0)
            {
                System.Drawing.Color penColor = graphics.GetPenColor();
                graphics.SetPenColor(color);
                if ((sides & System.Windows.Forms.Border3DSide.Left) != 0) graphics.DrawLine(bounds.X, bounds.Y, bounds.X, bounds.Y + bounds.Height - 1);
                if ((sides & System.Windows.Forms.Border3DSide.Right) != 0) graphics.DrawLine(bounds.X + bounds.Width - 1, bounds.Y, bounds.X + bounds.Width - 1, bounds.Y + bounds.Height - 1);
                if ((sides & System.Windows.Forms.Border3DSide.Top) != 0) graphics.DrawLine(bounds.X, bounds.Y, bounds.X + bounds.Width - 1, bounds.Y);
                if ((sides & System.Windows.Forms.Border3DSide.Bottom) != 0) graphics.DrawLine(bounds.X, bounds.Y + bounds.Height - 1, bounds.X + bounds.Width - 1, bounds.Y + bounds.Height - 1);
                graphics.SetPenColor(penColor);
            }
        }

        /// <summary>
        /// Converts a column to a client x. int.MaxValue means "to the end": that is the full
        /// text-area width for full-row or block selection, otherwise the x just after the line's
        /// last character.
        /// </summary>
        private int PositionToX(int position, int line)
        {
            if (position == int.MaxValue)
                if ((editor.GetSelection().GetEditOptions() & DisplayKind.FullRowSelect) != 0 || this.selection.GetSelectionType() == SelectionType.Block)
                    position = editor.GetTextBounds().Width;
                else
                    position = editor.GetClientPoint(this.lines.GetLineText(line).Length, line).X;
            else
                position = editor.GetClientPoint(position, line).X;
            return position;
        }

        /// <summary>
        /// Returns the pixel span of a row's selection, or false when the row is out of range,
        /// unselected, empty or zero-width. Callers use start and end only when it returns true.
        /// </summary>
        private bool TryGetSelectionBounds(int line, out int start, out int end)
        {
            start = 0;
            end = 0;
            if (line >= 0 && line < this.lines.GetLineCount() && this.selection.TryGetSelectionSpan(line, out start, out end) && end > start)
            {
                start = this.PositionToX(start, line);
                end = this.PositionToX(end, line);
                return end > start;
            }
            return false;
        }

        /// <summary>
        /// Outlines the selection as one shape over several rows. Left and right sides are always
        /// drawn, and top or bottom edges are drawn only where the neighboring row's selection does
        /// not cover this one.
        /// </summary>
        private void DrawSelectionBorder(int selStart, int selEnd, int y, int line, int length)
        {
            int left = this.PositionToX(selStart, line);
            int right = this.PositionToX(selEnd, line);
            if (right > left)
            {
                this.DrawBorderSides(new System.Drawing.Rectangle(left, y, right - left, graphics.GetLineHeight()), System.Windows.Forms.Border3DSide.Left | System.Windows.Forms.Border3DSide.Right, this.selection.GetGutterColor());
                // If this row spans 100..300 and the row above spans 150..250, top edges are drawn
                // on 100..150 and 250..300.
                if (this.TryGetSelectionBounds(line - 1, out selStart, out selEnd))
                {
                    if (selStart > left)
                    {
                        selStart = System.Math.Min(selStart, right);
                        this.DrawBorderSides(new System.Drawing.Rectangle(left, y, System.Math.Min(selStart, selEnd) - left, graphics.GetLineHeight()), System.Windows.Forms.Border3DSide.Top, this.selection.GetGutterColor());
                    }
                    if (selEnd < right)
                        this.DrawBorderSides(new System.Drawing.Rectangle(selEnd, y, right - selEnd, graphics.GetLineHeight()), System.Windows.Forms.Border3DSide.Top, this.selection.GetGutterColor());
                }
                else
                    this.DrawBorderSides(new System.Drawing.Rectangle(left, y, right - left, graphics.GetLineHeight()), System.Windows.Forms.Border3DSide.Top, this.selection.GetGutterColor());
                // The same rule applies to the row below, giving bottom edges left of its start
                // and right of its end.
                if (this.TryGetSelectionBounds(line + 1, out selStart, out selEnd))
                {
                    if (selStart > left)
                        this.DrawBorderSides(new System.Drawing.Rectangle(left, y, System.Math.Min(selStart, right) - left, graphics.GetLineHeight()), System.Windows.Forms.Border3DSide.Bottom, this.selection.GetGutterColor());
                    if (selEnd >= right)
                    {
                        return;
                    }
                    selEnd = System.Math.Max(selEnd, left);
                    this.DrawBorderSides(new System.Drawing.Rectangle(selEnd, y, right - selEnd, graphics.GetLineHeight()), System.Windows.Forms.Border3DSide.Bottom, this.selection.GetGutterColor());
                }
                else
                    this.DrawBorderSides(new System.Drawing.Rectangle(left, y, right - left, graphics.GetLineHeight()), System.Windows.Forms.Border3DSide.Bottom, this.selection.GetGutterColor());
            }
        }

        /// <summary>
        /// When the document's source selection is one of its spans, frames every span with the
        /// same Text. The selected span gets a rectangle and the others get DrawFrame, all in the
        /// background entry's fore color or Defaults.PlainColor.
        /// </summary>
        private void DrawMatchedTags(Canvas canvas)
        {
            SourceEditor document = (SourceEditor)editor.GetDocument();
            if (document.GetSourceSelection() != null && document.GetSpans().Contains((CellRange)document.GetSourceSelection()))
            {
                foreach (TagSpan tag in document.GetSpans())
                    if (tag.Text == document.GetSourceSelection().Text)
                    {
                        // A span that starts and ends at the same point on one row has nothing to
                        // frame and is skipped.
                        if (tag.End.Y == tag.Start.Y)
                            if (tag.End.X == tag.Start.X) continue;

                        System.Drawing.Point start = editor.GetClientPoint(tag.Start);
                        System.Drawing.Point end = editor.GetClientPoint(tag.End);
                        // The height adds one row height, so a span on a single row gets a box
                        // exactly one row tall.
                        System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(start, new System.Drawing.Size(end.X - start.X, end.Y - start.Y + canvas.GetLineHeight()));
                        System.Drawing.Color color = this.backgroundEntry != null ? this.backgroundEntry.GetForeColor() : Defaults.PlainColor;
                        // The object casts force a reference comparison, so only the very span
                        // that is selected gets the rectangle.
                        if ((object)tag == (object)document.GetSourceSelection())
                        {
                            System.Drawing.Color brushColor = canvas.GetBrushColor();
                            canvas.SetBrushColor(color);
                            canvas.DrawRectangle(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                            canvas.SetBrushColor(brushColor);
                        }
                        else
                            canvas.DrawFrame(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1, color);
                    }
            }
        }

        /// <summary>
        /// Draws a vertical guide line in the indent-guide color and restores the previous pen.
        /// </summary>
        private void DrawIndentGuide(int x, int top, int bottom)
        {
            System.Drawing.Color penColor = graphics.GetPenColor();
            graphics.SetPenColor(editor.GetIndentGuideColor());
            graphics.DrawLine(x, top, x, bottom);
            graphics.SetPenColor(penColor);
        }

        /// <summary>
        /// Draws one run of characters that share a style and returns its pixel width, which the
        /// caller adds to x. start and end are inclusive, and start 0 with end -1 means the whole
        /// text.
        /// </summary>
        private int DrawTextRun(System.Drawing.Point origin, string text, int styleIndex, StyleColorEditor marker, bool selected, int line, int start, int end, bool isSpecial, bool highlighted, bool locked, bool showGuide)
        {
            TokenKind kind = TokenKind.Plain;
            // GetSyntaxAt also fills kind with the token flags that drive the color and decoration
            // choices below.
            IEntry style = this.GetSyntaxAt(styleIndex, ref kind);
            bool hasImage = editor.HasBackgroundImage();
            if (this.SyntaxDisabled)
                style = null;
            // For "foo bar" with start 4 and end 6 the run is "bar".
            string runText = start == 0 && end == -1 ? text : text.Substring(start, end - start + 1);
            if (style != null)
            {
                graphics.SetFontStyle(this.AdjustFontStyle(style.GetFontStyle(), kind));
                if (selected)
                {
                    // Selected text keeps its syntax color only when the SyntaxColors option is
                    // set; otherwise ResolveBackColor gives the selection fore color.
                    graphics.SetTextColor(this.ResolveBackColor(this.AdjustForeColor(style.GetForeColor(), kind)));
                    graphics.SetBrushColor(this.selectionBackColor);
                }
                else
                {
                    // On a highlighted row, the line-marker colors override the style's colors
                    // when they are set.
                    if (highlighted && this.lineMarkers.HighlightColor != System.Drawing.Color.Empty)
                        graphics.SetTextColor(this.lineMarkers.HighlightColor);
                    else
                        graphics.SetTextColor(this.AdjustForeColor(style.GetForeColor(), kind));
                    if (highlighted && this.lineMarkers.TextColor != System.Drawing.Color.Empty)
                        graphics.SetBrushColor(this.lineMarkers.TextColor);
                    else
                        graphics.SetBrushColor(this.AdjustBackColor(style.GetBackColor() != System.Drawing.Color.Empty ? style.GetBackColor() : editor.GetBackgroundColor(locked), kind));
                }
            }
            else
            {
                graphics.SetFontStyle(this.AdjustFontStyle(editor.Font.Style, kind));
                if (selected)
                {
                    graphics.SetTextColor(this.selectionForeColor);
                    graphics.SetBrushColor(this.selectionBackColor);
                }
                else
                {
                    if (highlighted && this.lineMarkers.HighlightColor != System.Drawing.Color.Empty)
                        graphics.SetTextColor(this.lineMarkers.HighlightColor);
                    else
                        graphics.SetTextColor(this.AdjustForeColor(editor.ForeColor, kind));
                    if (highlighted && this.lineMarkers.TextColor != System.Drawing.Color.Empty)
                        graphics.SetBrushColor(this.lineMarkers.TextColor);
                    else
                        graphics.SetBrushColor(this.AdjustBackColor(editor.GetBackgroundColor(locked), kind));
                }
            }

            System.Drawing.Color markerForeColor = System.Drawing.Color.Empty;
            // A marker recolors only unselected runs whose style has no own back color and that
            // are not Selected2 or Error2. Its text color is kept for the wave underlines further
            // down.
            if (!selected && marker != null)
                if (style == null || style.GetBackColor() == System.Drawing.Color.Empty)
                    if ((kind & TokenKind.Selected2) == 0 && (kind & TokenKind.Error2) == 0)
                    {
                        graphics.SetBrushColor(marker.ResolveColor(graphics.GetBrushColor()));
                        markerForeColor = marker.ResolveAlternateColor(graphics.GetTextColor());
                        graphics.SetTextColor(markerForeColor);
                    }

            // The width is measured before any whitespace glyph replacement, so the run advances
            // by the width of the real text.
            int width = graphics.MeasureText(runText);
            System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(origin.X, origin.Y, width, graphics.GetLineHeight());
            int charWidth = -1;
            // With visible special characters, whitespace and control-character runs are redrawn
            // as repeated glyphs of the same count. charWidth puts each glyph in a one-space cell
            // so columns stay aligned.
            if (!isSpecial && specialChars.GetIsActive())
            {
                if (specialChars.GetVerticalChar() != 0 && (kind & TokenKind.Whitespace) != 0)
                {
                    runText = new string(specialChars.GetVerticalChar(), runText.Length);
                    charWidth = graphics.MeasureChars(' ', 1);
                }
                else if (specialChars.GetHorizontalChar() != 0 && (kind & TokenKind.ControlChar) != 0)
                {
                    runText = new string(specialChars.GetHorizontalChar(), runText.Length);
                    charWidth = graphics.MeasureChars(' ', 1);
                }
            }

            DrawFlags flags = DrawFlags.Outline;
            if (selected)
                flags |= DrawFlags.Bold2;
            // Reversed marks a special glyph such as the end-of-line sign, and Italic2 marks an
            // error token.
            if (isSpecial)
                flags |= DrawFlags.Reversed;
            if ((kind & TokenKind.Error2) != 0)
                flags |= DrawFlags.Italic2;
            // A plain, unselected, unmarked run over a transparent or image background is drawn
            // without opaque fill, and opacity is turned back on after the text.
            bool transparent = (editor.IsTransparentBackground() || hasImage) && (!selected && !highlighted) && marker == null;
            if (transparent)
                graphics.SetOpaque(false);
            drawState.Reset();
            drawState.Text = runText;
            drawState.Index = (short)styleIndex;
            drawState.EndOffset = line;
            drawState.StartOffset = start;
            if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, flags, drawState))
                graphics.DrawText(runText, -1, bounds, bounds.Left, bounds.Top, !hasImage, !editor.IsTransparentBackground() && !hasImage, charWidth);
            RaiseDrawing(graphics, bounds, DrawPhase.End2, flags, drawState);
            if (transparent)
                graphics.SetOpaque(true);
            // A marker with a tertiary color gets its frame; otherwise a highlighted row gets the
            // highlight frame, and never both.
            if (marker != null && marker.GetTertiaryColor() != System.Drawing.Color.Empty)
                this.DrawDecorationFrame(bounds.Left, bounds.Top - 1, bounds.Right, bounds.Bottom - 1, styleIndex, start, line, runText, selected, false, (BorderedDecoration)marker);
            else if (highlighted)
                this.DrawHighlightFrame(bounds.Left, bounds.Top - 1, bounds.Right, bounds.Bottom - 1, styleIndex, start, line, runText, selected, false);
            // Selected2 tokens get a rectangle in the hover margin color; pen and brush are
            // restored afterwards.
            if ((kind & TokenKind.Selected2) != 0)
            {
                System.Drawing.Color penColor = graphics.GetPenColor();
                System.Drawing.Color brushColor = graphics.GetBrushColor();
                graphics.SetBrushColor(this.hoverMarkers.GetMarginColor());
                graphics.SetPenColor(this.hoverMarkers.GetMarginColor());
                if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, flags | DrawFlags.Shadowed, drawState))
                    graphics.DrawRectangle(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                RaiseDrawing(graphics, bounds, DrawPhase.End2, flags | DrawFlags.Shadowed, drawState);
                graphics.SetPenColor(penColor);
                graphics.SetBrushColor(brushColor);
            }

            // The caller sets showGuide only for a run that starts at a tab stop inside the
            // indentation, so the guide goes at its left edge.
            if (showGuide)
                this.DrawIndentGuide(bounds.Left, bounds.Top, bounds.Bottom);
            // In highlighted decoration mode a decorated, non-blank, non-whitespace token gets a
            // box. The Adjust methods apply decoration colors and font only when this mode is off,
            // so the two looks never combine.
            if (this.decorationStyle.IsHighlighted() && (kind & TokenKind.Decorated) != 0 && (kind & TokenKind.ControlChar) == 0 && (kind & TokenKind.Whitespace) == 0 && runText.Trim() != string.Empty)
            {
                System.Drawing.Color brushColor = graphics.GetBrushColor();
                graphics.SetBrushColor(this.decorationStyle.BackColor());
                if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, flags | DrawFlags.Underlined, drawState))
                    graphics.DrawRectangle(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                RaiseDrawing(graphics, bounds, DrawPhase.End2, flags | DrawFlags.Underlined, drawState);
                graphics.SetBrushColor(brushColor);
            }

            // Matched tokens get a wave underline in the marker's text color, or else the line
            // style color.
            if (this.lineStyle.Underlined() && (kind & TokenKind.Matched) != 0)
            {
                if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, flags | DrawFlags.Bracketed, drawState))
                    graphics.DrawWave(bounds, markerForeColor != System.Drawing.Color.Empty ? markerForeColor : this.lineStyle.LineColor());
                RaiseDrawing(graphics, bounds, DrawPhase.End2, flags | DrawFlags.Bracketed, drawState);
            }

            // Hyperlink tokens get a wave in the marker's text color, the foreground entry's
            // color, or Defaults.WarnColor.
            if ((kind & TokenKind.Hyperlink) != 0)
            {
                if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, flags | DrawFlags.Marked, drawState))
                    graphics.DrawWave(bounds, markerForeColor != System.Drawing.Color.Empty ? markerForeColor : this.foregroundEntry != null ? this.foregroundEntry.GetForeColor() : Defaults.WarnColor);
                RaiseDrawing(graphics, bounds, DrawPhase.End2, flags | DrawFlags.Marked, drawState);
            }

            return width;
        }

        /// <summary>
        /// Paints one display row. line drives selection and layout queries, while lineIndex, as
        /// returned by FillLineData, keys the lock state, marker cells and trailing set.
        /// </summary>
        private void DrawLineCore(int line, int lineIndex, string text, short[] kinds, System.Drawing.Point position, System.Drawing.Rectangle clip)
        {
            int right = clip.Right;
            int selStart = 0;
            int selEnd = 0;
            int startX = position.X;
            bool inSelection = this.showSelection & !this.selection.IsSelectionNone() && this.selection.TryGetSelectionSpan(line, out selStart, out selEnd);
            bool selected = false;
            bool guide = false;
            bool locked = editor.GetDocument().IsLineLocked(lineIndex);
            System.Collections.IList items = this.entries;
            // The row's marker cells are gathered into the shared entries list, which
            // FindDecorationAt then scans for every column.
            editor.GetDocument().GetMarkerLayer().CollectCellsAtRow(lineIndex, items);
            StyleColorEditor marker = this.FindDecorationAt(line, 0, items);
            // Indent guides are drawn only when column 0 has no marker and guides are enabled with
            // a non-Empty color.
            bool showGuides = marker == null && editor.GetShowIndentGuides() && editor.GetIndentGuideColor() != System.Drawing.Color.Empty;
            int length = text.Length;
            bool highlighted = ((EditorStyle)this.lineMarkers).IsLineSelected(line, true);
            // Keeps the gap between the gutter and the row's start, which FillLineRemainder uses
            // to shift measured widths to client x.
            int originOffset = ((Gutter)this.caretMarkerStyle).GetTotalWidth() - position.X;
            bool wrapped = false;
            // The row counts as wrapped when the next display row begins past column 0, meaning it
            // continues this row's line. This is checked only when something below needs it, and
            // wrapped rows get no guides.
            if (specialChars.GetIsActive() || this.trailingLines.Count > 0 || showGuides)
                wrapped = editor.IsWordWrapEnabled() && this.lines.GetPoint(0, line + 1).X > 0;
            if (wrapped)
                showGuides = false;
            int indent = 0;
            if (showGuides)
            {
                // indent becomes the count of leading whitespace characters: "    x" gives 5 - 1 =
                // 4.
                indent = text.TrimStart().Length;
                if (indent == 0)
                {
                    // A blank row takes its indent from the nearest non-blank row above; if there
                    // is none, indent stays 0.
                    for (int previous = line - 1; previous >= 0; previous--)
                    {
                        short[] previousKinds = null;
                        string previousText = string.Empty;
                        GetLineText(previous, ref previousText, ref previousKinds);
                        indent = previousText.TrimStart().Length;
                        if (indent != 0)
                        {
                            indent = previousText.Length - indent;
                            break;
                        }
                    }
                }
                else
                    indent = length - indent;
            }

            if (text != string.Empty)
            {
                // Kind codes are read as ushort so values above 32767 stay positive.
                int kind = (ushort)kinds[0];
                int runKind = kind;
                int runStart = 0;
                // The first run is selected when the selection begins at column 0 and covers at
                // least one character.
                selected = inSelection && selStart == 0 && selEnd > 0;
                bool charSelected = selected;
                bool charGuide = false;
                StyleColorEditor charMarker = marker;
                for (int index = 1; index < length; index++)
                {
                    kind = (ushort)kinds[index];
                    charSelected = inSelection && selStart <= index && selEnd > index;
                    charMarker = this.FindDecorationAt(line, index, items);
                    charGuide = showGuides && !selected && index < indent && index == editor.GetBuffer().NextTabStop(index - 1);
                    // A run ends when it grows past Defaults.LargeBufferSize characters, or when
                    // selection, guide state, style or marker changes. The finished run [runStart,
                    // index-1] is then drawn.
                    if (index - runStart > Defaults.LargeBufferSize || charSelected != selected || guide != charGuide || !base.IsSameStyle(runKind, kind, true) || !this.CanShareSpan(charMarker, marker, kind, runKind))
                    {
                        position.X += this.DrawTextRun(position, text, runKind, marker, selected, line, runStart, index - 1, false, highlighted, locked, guide);
                        // Once x passes the clip's right edge, the rest of the row is not drawn.
                        if (position.X >= right)
                        {
                            break;
                        }
                        runKind = kind;
                        runStart = index;
                        marker = charMarker;
                        selected = charSelected;
                        guide = charGuide;
                    }
                }
                // Draws the run still open when the loop ends.
                if (runStart < length && position.X < right)
                    position.X += this.DrawTextRun(position, text, runKind, marker, selected, line, runStart, length - 1, false, highlighted, locked, guide);
            }

            if (position.X >= right)
                return;
            if (specialChars.GetIsActive())
            {
                string eolText = string.Empty;
                // A wrapped row ends with the bottom-left glyph, the last line with the top-right
                // glyph, and other lines with the top-left glyph. Each is used only if its
                // character is set.
                if (wrapped && specialChars.GetBottomLeftChar() != 0)
                    eolText = specialChars.GetBottomLeftString();
                else if (!wrapped)
                {
                    bool lastLine = line == this.lines.GetLineCount() - 1;
                    if (lastLine && specialChars.GetTopRightChar() != 0)
                        eolText = specialChars.GetTopRightString();
                    else if (!lastLine && specialChars.GetTopLeftChar() != 0)
                        eolText = specialChars.GetTopLeftString();
                }

                if (eolText != string.Empty)
                {
                    // The glyph is shown as selected only for full-row or block selection that
                    // covers the column just past the text.
                    selected = inSelection && ((editor.GetSelection().GetEditOptions() & DisplayKind.FullRowSelect) != 0 || this.selection.GetSelectionType() == SelectionType.Block) && selStart <= length && selEnd > length;
                    position.X += this.DrawTextRun(position, eolText, 256, marker, selected, line, 0, 0, true, highlighted, locked, guide);
                }
            }

            // wholeLine is true only for an empty row selected from 0 to the end without full-row
            // select. Guide count is passed only for whitespace-only rows.
            this.FillLineRemainder(right, position, marker, inSelection, inSelection && text == string.Empty && selStart == 0 && selEnd == int.MaxValue && (this.selection.GetEditOptions() & DisplayKind.FullRowSelect) == 0, originOffset, selStart, selEnd, line, highlighted, locked, showGuides, startX, text.TrimStart() == string.Empty ? indent : 0);
            // The selection outline is drawn only when the Indicated option is on and the gutter
            // color is set.
            if (inSelection && (this.selection.GetEditOptions() & DisplayKind.Indicated) != 0 && this.selection.GetGutterColor() != System.Drawing.Color.Empty)
                this.DrawSelectionBorder(selStart, selEnd, position.Y, line, text.Length);
            // A trailing marker needs free width, an unwrapped row and an entry in trailingLines.
            // When the last drawn part was selected, the marker is dropped so its color is not
            // used.
            if (right > position.X && !wrapped && this.trailingLines[lineIndex] != null)
                this.DrawTrailingMarker(right, position, lineIndex, !selected ? marker : null);
        }

        /// <summary>
        /// Draws a one-character-wide wave at the row's current end, in the marker's alternate
        /// color, the foreground entry's color, or Defaults.WarnColor.
        /// </summary>
        private void DrawTrailingMarker(int right, System.Drawing.Point position, int lineIndex, StyleColorEditor marker)
        {
            System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(position.X, position.Y, graphics.GetCharWidth(), graphics.GetLineHeight());
            drawState.Reset();
            drawState.EndOffset = lineIndex;
            if (!RaiseDrawing(graphics, bounds, DrawPhase.Begin2, DrawFlags.Filled | DrawFlags.Marked, drawState))
            {
                System.Drawing.Color color = marker != null ? marker.ResolveAlternateColor(graphics.GetTextColor()) : System.Drawing.Color.Empty;
                graphics.DrawWave(bounds, color != System.Drawing.Color.Empty ? color : this.foregroundEntry != null ? this.foregroundEntry.GetForeColor() : Defaults.WarnColor);
            }

            RaiseDrawing(graphics, bounds, DrawPhase.End2, DrawFlags.Filled | DrawFlags.Marked, drawState);
        }

        /// <summary>
        /// Draws the end-of-file glyph and fills the rest of its row, using the buffer count as the
        /// row number. Returns true only when visible special characters and a top-right glyph are
        /// set, so the caller knows a row was used.
        /// </summary>
        private bool DrawEndOfFile(System.Drawing.Rectangle clip, System.Drawing.Point position, int line, bool locked, StyleColorEditor marker)
        {
            if (specialChars.GetIsActive() && specialChars.GetTopRightChar() != 0)
            {
                int right = clip.Right;
                int lineCount = editor.GetBuffer().Count;
                bool highlighted = ((EditorStyle)this.lineMarkers).IsLineSelected(lineCount, false);
                position.X += this.DrawTextRun(position, specialChars.GetTopRightString(), 256, marker, false, line, 0, 0, true, highlighted, locked, false);
                this.FillLineRemainder(right, position, marker, false, false, 0, 0, 0, lineCount, highlighted, locked, false, 0, 0);
                return true;
            }

            return false;
        }

        protected StyleColorEditor FindDecorationAt(int line, int column, System.Collections.IList items)
        {
            if (items.Count > 0)
            {
                System.Drawing.Point point = this.lines.GetPoint(column, line);
                foreach (LinkedSegment segment in items)
                {
                    System.Drawing.Point start = new System.Drawing.Point(segment.Column, segment.Line);
                    // A segment without an Item runs to the end of its own line.
                    System.Drawing.Point end = segment.Item != null ? segment.Item.End : new System.Drawing.Point(int.MaxValue, segment.Line);
                    // An Offset outside the highlights collection is ignored and the search moves
                    // on.
                    if (point.Y > start.Y || point.Y == start.Y && point.X >= start.X) if (point.Y < end.Y || point.Y == end.Y && point.X < end.X) if (segment.Offset >= 0 && segment.Offset < this.highlights.Count) return (StyleColorEditor)this.highlights[segment.Offset];
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the text color for selected runs: the given syntax color when the SyntaxColors
        /// option is set, otherwise the selection fore color.
        /// </summary>
        protected internal System.Drawing.Color ResolveBackColor(System.Drawing.Color color)
        {
            if ((this.selection.GetEditOptions() & DisplayKind.SyntaxColors) != 0)
                return color;
            return this.selectionForeColor;
        }

        /// <summary>
        /// Loads text and kinds through FillLineData and discards its returned line index.
        /// </summary>
        protected override void GetLineText(int line, ref string text, ref short[] kinds)
        {
            ((TextEditor)this.lines).FillLineData(line, ref text, ref kinds, true);
        }

        /// <summary>
        /// Special tokens get the link font style added. Otherwise, decorated tokens get the
        /// decoration font style when decoration is not in highlighted (boxed) mode.
        /// </summary>
        public override System.Drawing.FontStyle AdjustFontStyle(System.Drawing.FontStyle style, TokenKind kind)
        {
            if ((kind & TokenKind.Special) != 0)
                return style | this.linkStyle.LinkFontStyle();
            if ((kind & TokenKind.Decorated) != 0 && !this.decorationStyle.IsHighlighted())
                return style | this.decorationStyle.FontStyle();
            return style;
        }

        /// <summary>
        /// Picks the text color in priority order: control fore color, link color,
        /// special-character color, hover margin color, decoration color. A step whose color is
        /// Empty is skipped, so a whitespace token with an Empty line color keeps the given color.
        /// </summary>
        public override System.Drawing.Color AdjustForeColor(System.Drawing.Color color, TokenKind kind)
        {
            if (this.UseControlForeColor)
                return editor.ForeColor;
            System.Drawing.Color result;
            if ((kind & TokenKind.Special) != 0)
            {
                result = this.linkStyle.LinkColor();
                if (result != System.Drawing.Color.Empty)
                    return result;
            }

            if ((kind & TokenKind.Whitespace) != 0 || (kind & TokenKind.ControlChar) != 0)
            {
                result = specialChars.GetLineColor();
                if (result != System.Drawing.Color.Empty)
                    return result;
            }

            if ((kind & TokenKind.Selected2) != 0)
            {
                result = this.hoverMarkers.GetMarginColor();
                if (result != System.Drawing.Color.Empty)
                    return result;
            }

            if ((kind & TokenKind.Decorated) != 0 && !this.decorationStyle.IsHighlighted())
            {
                result = this.decorationStyle.ForeColor();
                if (result != System.Drawing.Color.Empty)
                    return result;
            }

            return color;
        }

        /// <summary>
        /// Error tokens take the background entry's back color or Defaults.MintColor. Decorated
        /// tokens take the decoration back color when not in boxed mode. An Empty input keeps the
        /// brush color already set.
        /// </summary>
        public override System.Drawing.Color AdjustBackColor(System.Drawing.Color color, TokenKind kind)
        {
            if ((kind & TokenKind.Error2) != 0)
            {
                System.Drawing.Color errorColor = this.backgroundEntry != null ? this.backgroundEntry.GetBackColor() : Defaults.MintColor;
                if (errorColor != System.Drawing.Color.Empty)
                    return errorColor;
            }

            if ((kind & TokenKind.Decorated) != 0 && !this.decorationStyle.IsHighlighted())
            {
                System.Drawing.Color decorationColor = this.decorationStyle.BackColor();
                if (decorationColor != System.Drawing.Color.Empty)
                    return decorationColor;
            }

            if (color == System.Drawing.Color.Empty)
                return graphics.GetBrushColor();
            return color;
        }

        /// <summary>
        /// Paints a single row at position; unlike PaintLineAt, it does not report the row's line
        /// index.
        /// </summary>
        public override void DrawLine(int line, System.Drawing.Point position, System.Drawing.Rectangle clip)
        {
            string text = string.Empty;
            short[] kinds = null;
            int lineIndex = ((TextEditor)this.lines).FillLineData(line, ref text, ref kinds, true);
            this.DrawLineCore(line, lineIndex, text, kinds, position, clip);
        }

        /// <summary>
        /// Same as DrawLine but returns the line index, which DrawLines needs to ask about
        /// separators.
        /// </summary>
        public virtual void PaintLineAt(int line, System.Drawing.Point position, System.Drawing.Rectangle clip, out int lineIndex)
        {
            string text = string.Empty;
            short[] kinds = null;
            lineIndex = ((TextEditor)this.lines).FillLineData(line, ref text, ref kinds, true);
            this.DrawLineCore(line, lineIndex, text, kinds, position, clip);
        }

        public override void DrawLines(Canvas canvas, int first, int last, System.Drawing.Point position, System.Drawing.Rectangle clip, bool stopAtBottom)
        {
            // The trailing set and the entry list are rebuilt for each pass, before any row is
            // painted.
            this.CollectTrailingLines();
            this.entries.Clear();
            // With focus, the selection uses its own colors and is always shown. Without focus, it
            // uses the line and caret colors and is hidden when HideSelection is set.
            if (editor.Focused)
            {
                this.selectionBackColor = this.selection.GetBackColor();
                this.selectionForeColor = this.selection.GetForeColor();
                this.showSelection = true;
            }
            else
            {
                this.showSelection = (this.selection.GetEditOptions() & DisplayKind.HideSelection) == 0;
                this.selectionBackColor = this.selection.GetLineColor();
                this.selectionForeColor = this.selection.GetCaretColor();
            }

            this.foregroundEntry = Definition != null ? Definition.b7().Styles.FindEntry(CommonResources.ForegroundRole) : null;
            this.backgroundEntry = Definition != null ? Definition.b7().Styles.FindEntry(CommonResources.BackgroundRole) : null;
            int rowHeight = canvas.GetLineHeight();
            int lineIndex = 0;
            for (int line = first; line < last; line++)
            {
                this.PaintLineAt(line, position, clip, out lineIndex);
                position.Y += rowHeight;
                // Painting stops once y passes the clip bottom, or reaches it exactly when
                // stopAtBottom is set.
                if (position.Y > clip.Bottom || position.Y == clip.Bottom && stopAtBottom)
                {
                    break;
                }

                // When markers are shown and the highlighter reports a separator after this line,
                // a shadow-colored rule is drawn on the last pixel of the row just painted.
                if ((editor.GetLineMarkers().StyleFlags & MarkerFlags.ShowMarkers) != 0 && Definition != null && Definition is ISyntaxHighlighter && ((ISyntaxHighlighter)Definition).HasSeparatorAfter(lineIndex))
                {
                    canvas.SetPenColor(editor.GetLineMarkers().ShadowColor);
                    canvas.DrawLine(clip.Left, position.Y - 1, clip.Right - 1, position.Y - 1);
                }
                else if ((this.lineMarkers.StyleFlags & MarkerFlags.ShowGutter) != 0)
                {
                    // With ShowGutter, rules between segments of a wrapped line are skipped unless
                    // HideWrapped is set.
                    if ((this.lineMarkers.StyleFlags & MarkerFlags.HideWrapped) == 0)
                        if (this.lines.GetPoint(0, line + 1).X != 0)
                        {
                            continue;
                        }

                    canvas.SetPenColor(this.lineMarkers.BorderColor);
                    System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(clip.Left, position.Y, clip.Width, canvas.GetLineHeight());
                    drawState.Reset();
                    drawState.EndOffset = line;
                    if (!RaiseDrawing(canvas, bounds, DrawPhase.Begin2, DrawFlags.LineNumber, drawState))
                        canvas.DrawLine(clip.Left, position.Y - 1, clip.Right - 1, position.Y - 1);
                    RaiseDrawing(canvas, bounds, DrawPhase.End2, DrawFlags.LineNumber, drawState);
                }
            }

            // Matched tags are drawn after all rows so their frames lie on top of the text.
            this.DrawMatchedTags(canvas);
            // The end-of-file glyph is drawn only when the range is empty (last equals first) and
            // space remains.
            if (position.Y < clip.Bottom && last == first && this.DrawEndOfFile(clip, position, last, false, null))
                position.Y += rowHeight;
            // The area below the last row is filled with the background unless the background is
            // transparent or an image.
            if (position.Y < clip.Bottom)
            {
                canvas.SetBrushColor(editor.GetBackgroundColor(false));
                System.Drawing.Rectangle area = new System.Drawing.Rectangle(0, position.Y, clip.Right, clip.Bottom - position.Y);
                drawState.Reset();
                if (!editor.IsTransparentBackground() && !editor.HasBackgroundImage())
                {
                    if (!RaiseDrawing(canvas, area, DrawPhase.Begin2, DrawFlags.CursorLine, drawState))
                        canvas.FillRectangle(area);
                    RaiseDrawing(canvas, area, DrawPhase.End2, DrawFlags.CursorLine, drawState);
                }

                // With ShowGutter and ShowTrailing, a rule is drawn for each empty row down to the
                // clip bottom. drawState.EndOffset counts up from last + 1 so handlers see a row
                // number.
                if ((this.lineMarkers.StyleFlags & MarkerFlags.ShowGutter) != 0 && (this.lineMarkers.StyleFlags & MarkerFlags.ShowTrailing) != 0)
                {
                    canvas.SetPenColor(this.lineMarkers.BorderColor);
                    area = new System.Drawing.Rectangle(clip.Left, position.Y, clip.Width, canvas.GetLineHeight());
                    drawState.Reset();
                    drawState.EndOffset = last;
                    while (position.Y < clip.Bottom)
                    {
                        drawState.EndOffset++;
                        if (!RaiseDrawing(canvas, area, DrawPhase.Begin2, DrawFlags.LineNumber, drawState))
                            canvas.DrawLine(clip.Left, position.Y - 1, clip.Right - 1, position.Y - 1);
                        RaiseDrawing(canvas, area, DrawPhase.End2, DrawFlags.LineNumber, drawState);
                        position.Y += rowHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a caret marker for each cell of the document's selection layer.
        /// </summary>
        public void PaintAllCarets(Canvas canvas, System.Drawing.Rectangle clip)
        {
            IMarkerCollection carets = editor.GetDocument().GetSelectionLayer();
            for (int index = 0; index < carets.Count; index++)
                this.PaintCaretMarker(canvas, carets.GetCell(index), clip);
        }

        /// <summary>
        /// Draws a small triangle under a caret when hover editing is off or a hover marker exists
        /// at that point.
        /// </summary>
        public void PaintCaretMarker(Canvas canvas, AnnotationBase annotation, System.Drawing.Rectangle clip)
        {
            if (!this.hoverMarkers.GetEditingEnabled() || this.hoverMarkers.HasMarkerAt(new System.Drawing.Point(annotation.Column(), annotation.Line())))
            {
                int size = 3;
                System.Drawing.Point textPoint = ((TextEditor)this.lines).ResolvePointSimple(annotation.Column(), annotation.Line(), false);
                System.Drawing.Point point = editor.GetClientPoint(textPoint.X, textPoint.Y);
                // The point moves to the last pixel row of the line, so the triangle sits at the
                // row's bottom.
                point.Y += canvas.GetLineHeight() - 1;
                // Drawing is skipped when the triangle would fall left of the gutter edge, beyond
                // the clip width, or outside the clip height.
                if (point.X + size >= ((Gutter)this.caretMarkerStyle).GetTotalWidth() && point.X - size < clip.Width && point.Y > 0 && point.Y - size < clip.Height)
                {
                    System.Drawing.Point[] triangle = new System.Drawing.Point[3];
                    // For a point (100, 35) the corners are (97, 35), (103, 35) and (100, 32): a
                    // 6-pixel base with the apex 3 pixels up.
                    triangle[0] = new System.Drawing.Point(point.X - size, point.Y);
                    triangle[1] = new System.Drawing.Point(point.X + size, point.Y);
                    triangle[2] = new System.Drawing.Point(point.X, point.Y - size);
                    System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(point.X - size, point.Y - size, size * 2, size * 2);
                    drawState.Reset();
                    drawState.EndOffset = textPoint.Y;
                    drawState.StartOffset = textPoint.X;
                    if (!RaiseDrawing(canvas, bounds, DrawPhase.Begin2, DrawFlags.MarkerShape, drawState))
                        canvas.FillPolygon(triangle, this.caretMarkerStyle.ShadowColor());
                    RaiseDrawing(canvas, bounds, DrawPhase.End2, DrawFlags.MarkerShape, drawState);
                }
            }
        }

        /// <summary>
        /// Exposes the editor given to the constructor.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SyntaxEditor Host() => editor;
        /// <summary>
        /// Read from the editor on every access rather than stored, so each pass and each row sees
        /// the editor's current value.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override SyntaxDefinition Definition => editor.uu();
    }
}
