/*
 * Draws text, lines, fills, borders, images and clip changes through a native handle taken from a
 * System.Drawing Graphics, and measures or fits text widths for the current font. BeginDrawing
 * takes the handle and records what the context held before, and EndDrawing puts those values
 * back, resets any scaling and releases the handle, so every drawing call belongs between the two.
 * CreatePen and CreateBrush make native objects per colour, and the cache-dispose overrides delete
 * the handles held in the caches. One-off pens for dashed lines, squiggles and polylines are
 * deleted right after use. SaveGraphics and RestoreGraphics hand the Graphics back for managed
 * drawing, carrying a BeginScale transform across.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace VelneNo.Common {
    internal class GdiTextRenderer : i, j {
        private Graphics graphics;
        private IntPtr hdc;
        /// <summary>
        /// Handle for the current background colour; FillRectangle, DrawRectangle and the polygon
        /// paths pass or select it directly, so it must be set before those run, as BeginDrawing
        /// does.
        /// </summary>
        private IntPtr backgroundBrush;
        private IntPtr pen;
        /// <summary>
        /// These six fields hold what the calls in BeginDrawing returned, and EndDrawing passes
        /// them back in the same context before releasing it.
        /// </summary>
        private int oldTextColor;
        private int oldBackColor;
        private bool oldOpaque;
        private IntPtr oldPen;
        private IntPtr oldBrush;
        private IntPtr oldFont;
        /// <summary>
        /// Bit set built from scratch by ApplyStringFormat and used only by DrawStringClipped; it
        /// stays 0 until a format is applied.
        /// </summary>
        private int textFormat;
        /// <summary>
        /// Overwritten with the value returned by the mode calls in BeginDrawing and BeginScale.
        /// </summary>
        private int graphicsMode = 1;
        /// <summary>
        /// True between BeginScale and EndScale; EndScale does nothing while it is false.
        /// </summary>
        private bool scaled;
        private bool savedScaled;
        private aa.XForm transform;
        /// <summary>
        /// Snapshot taken by SaveGraphics so RestoreGraphics can reapply a scale that EndDrawing
        /// cleared.
        /// </summary>
        private aa.XForm savedTransform;
        /// <summary>
        /// Length of charWidthBuffer; 0 whenever the buffer is null.
        /// </summary>
        private int charWidthBufferSize;
        private int[] charWidthBuffer;
        /// <summary>
        /// Does nothing outside a BeginDrawing/EndDrawing pair, when hdc is zero; the font is then
        /// picked up by the next BeginDrawing.
        /// </summary>
        private void SelectFont(IntPtr font) {
            if (hdc != IntPtr.Zero) {
                aa.SelectObject(hdc, font);
            }
        }

        /// <summary>
        /// int.MaxValue passes through as an "unbounded" marker and counts of zero or less give 0.
        /// Otherwise the width is count times one character width, so 'W' with width 9 and count 4
        /// gives 36.
        /// </summary>
        private int MeasureCharRangeCore(e font, char ch, int count) {
            if (count == int.MaxValue) {
                return int.MaxValue;
            }

            if (count > 0) {
                if (this.UsesFixedPitch()) {
                    return count * font.hnd();
                } else {
                    return count * ((f)(object)font).b(ch);
                }
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Returns the width used by the whole characters that fit and reports their number. For
        /// example, width 20 and a character width of 6 give count 3 and a result of 18. A zero
        /// character width or a width of zero or less gives count 0 and 0, and int.MaxValue is
        /// passed through as unbounded in both outputs.
        /// </summary>
        private int FitCharRangeCore(e font, char ch, int width, out int count) {
            if (width == int.MaxValue) {
                count = int.MaxValue;
                return int.MaxValue;
            } else {
                int charWidth = 0;
                count = 0;

                if (width > 0) {
                    if (this.UsesFixedPitch()) {
                        charWidth = font.hnd();
                    } else {
                        charWidth = ((f)(object)font).b(ch);
                    }

                    if (charWidth > 0) {
                        count = width / charWidth;
                        return count * charWidth;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Dropping the array forces GetCharWidthBuffer to allocate and fill again on its next
        /// call.
        /// </summary>
        private void ClearCharWidthBuffer() {
            this.charWidthBuffer = null;
            this.charWidthBufferSize = 0;
        }

        /// <summary>
        /// length -1 means "to the end of text"; the caller must keep start + length within the
        /// string. Null text or font gives 0, and int.MaxValue is returned unchanged as the
        /// unbounded marker.
        /// </summary>
        protected virtual int MeasureText(e font, string text, int start, int length) {
            if (length == int.MaxValue) {
                return int.MaxValue;
            } else if (text != null && font != null) {
                if (length == -1) {
                    length = text.Length - start;
                }

                // With fixed pitch no character is read, so only the count matters; otherwise the
                // per-character widths are summed, so "ab" with widths 5 and 7 gives 12.
                if (this.UsesFixedPitch()) {
                    return length * font.hnd();
                } else {
                    int width = 0;

                    for (int index = start; index < start + length; ++index) {
                        width += ((f)(object)font).b(text[index]);
                    }

                    return width;
                }
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Reports in count how many characters from start fit in width and returns their measured
        /// width. length -1 means "to the end". Null text gives count 0 and 0, and width
        /// int.MaxValue takes the whole range and returns the unbounded marker.
        /// </summary>
        protected virtual int FitTextWidth(e font, string text, int start, int length, int width, out int count, bool wholeCharsOnly) {
            count = 0;
            if (text == null) {
                return 0;
            } else {
                if (length == -1) {
                    length = text.Length - start;
                }

                if (width == int.MaxValue) {
                    count = length;
                    return int.MaxValue;
                } else if (this.UsesFixedPitch()) {
                    int charWidth = font.hnd();
                    if (charWidth == 0) {
                        count = length;
                    } else {
                        if (wholeCharsOnly) {
                            count = width / charWidth;
                        } else {
                            count = (int)Math.Round((double)width / charWidth);
                        }

                        count = Math.Min(count, length);
                    }

                    return count * charWidth;
                } else {
                    for (int index = start; index < start + length; ++index) {
                        int charWidth = ((f)(object)font).b(text[index]);
                        // width goes negative at the first character that overflows. That
                        // character is counted only when partial characters are allowed and at
                        // least half of it fits. For example, charWidth=8 with 3 remaining
                        // gives width -5, more than half sticking out, so it is dropped.
                        width -= charWidth;
                        if (width < 0) {
                            if (wholeCharsOnly || width * 2 < -charWidth) {
                                break;
                            }

                            ++count;
                            break;
                        }

                        ++count;
                    }

                    // Re-measures rather than using the running total, so the result includes a
                    // partly fitting last character and can be larger than the width asked for.
                    return this.MeasureText(font, text, start, count);
                }
            }
        }

        /// <summary>
        /// Chooses between the per-character and the single-width paths in every measuring method
        /// and in GetCharWidthBuffer; this class always answers false, and overrides can switch to
        /// the fixed-pitch path.
        /// </summary>
        protected virtual bool UsesFixedPitch() {
            return false;
        }

        protected override g CreateFontHandle(Font font) {
            return new h(font, this.hoh);
        }

        /// <summary>
        /// Deletes the native handle stored as each entry's value before the base method runs.
        /// </summary>
        protected override void DisposePenCache() {
            foreach (DictionaryEntry entry in this.k()) {
                aa.DeleteObject((IntPtr)entry.Value);
            }

            base.DisposePenCache();
        }

        protected override void DisposeBrushCache() {
            foreach (DictionaryEntry entry in this.j()) {
                aa.DeleteObject((IntPtr)entry.Value);
            }

            base.DisposeBrushCache();
        }

        /// <summary>
        /// Style 0 with width 1; the handle is stored by SetPen and deleted only through
        /// DisposePenCache.
        /// </summary>
        protected override object CreatePen(Color color) {
            int style = 0;
            return aa.CreatePen(style, 1, aa.a(color));
        }

        protected override object CreateBrush(Color color) {
            return aa.CreateSolidBrush(aa.a(color));
        }

        /// <summary>
        /// Reselects the font after the base call so a context already taken keeps drawing with the
        /// new font.
        /// </summary>
        protected override void OnFontChanged(Font font, FontStyle style) {
            base.OnFontChanged(font, style);
            if (this.h() != null) {
                this.SelectFont(this.h().d());
            }
        }

        protected override void OnFontStyleChanged(FontStyle style) {
            base.OnFontStyleChanged(style);
            if (this.h() != null) {
                this.SelectFont(this.h().d());
            }
        }

        /// <summary>
        /// Only pushes the colour while a context is held; outside BeginDrawing/EndDrawing the
        /// change is not applied to any context here.
        /// </summary>
        protected override void OnTextColorChanged(Color color) {
            if (hdc != IntPtr.Zero) {
                aa.SetTextColor(hdc, aa.a(color));
            }
        }

        /// <summary>
        /// Resetting textFormat to 0 first means no bit from an earlier format survives. Near
        /// alignments, unlisted hotkey modes and other trimmings add nothing, so a default
        /// StringFormat yields 0.
        /// </summary>
        protected override void ApplyStringFormat(StringFormat format) {
            this.textFormat = 0;
            switch (format.Alignment) {
                case StringAlignment.Center:
                    this.textFormat |= 1;
                    break;
                case StringAlignment.Far:
                    this.textFormat |= 2;
                    break;
            }

            switch (format.LineAlignment) {
                case StringAlignment.Center:
                    this.textFormat |= 36;
                    break;
                case StringAlignment.Far:
                    this.textFormat |= 40;
                    break;
            }

            switch (format.HotkeyPrefix) {
                case System.Drawing.Text.HotkeyPrefix.Hide:
                    this.textFormat |= 1048576;
                    break;
                case System.Drawing.Text.HotkeyPrefix.None:
                    this.textFormat |= 2048;
                    break;
            }

            switch (format.Trimming) {
                case StringTrimming.EllipsisCharacter:
                    this.textFormat |= 32768;
                    break;
                case StringTrimming.EllipsisPath:
                    this.textFormat |= 16384;
                    break;
                case StringTrimming.EllipsisWord:
                    this.textFormat |= 262144;
                    break;
            }

            if ((format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0) {
                this.textFormat |= 131072;
            }

            if ((format.FormatFlags & StringFormatFlags.NoClip) != 0) {
                this.textFormat |= 256;
            }
        }

        /// <summary>
        /// The handle is stored even when select is false; BeginDrawing relies on that to select it
        /// itself and keep the previous pen.
        /// </summary>
        protected override void SetPen(Color color, bool select) {
            this.pen = (IntPtr)this.b(color);
            if (select && hdc != IntPtr.Zero) {
                aa.SelectObject(hdc, this.pen);
            }
        }

        /// <summary>
        /// With select set, only the context's background colour is changed; the brush handle is
        /// not selected here and is used by the fill calls directly.
        /// </summary>
        protected override void SetBackgroundBrush(Color color, bool select) {
            this.backgroundBrush = (IntPtr)((i)this).a(color);
            if (select && hdc != IntPtr.Zero) {
                aa.SetBkColor(hdc, aa.a(color));
            }
        }

        /// <summary>
        /// The code passes 2 for opaque and 1 for transparent, matching the test in BeginDrawing
        /// that reads 2 as opaque.
        /// </summary>
        protected override void SetBackgroundMode(bool opaque) {
            if (hdc != IntPtr.Zero) {
                aa.SetBkMode(hdc, opaque ? 2 : 1);
            }
        }

        /// <summary>
        /// Clears the width buffer and forgets the pen and brush handles before the base reset; the
        /// handles themselves are not deleted here.
        /// </summary>
        public override void Reset() {
            this.ClearCharWidthBuffer();
            this.pen = IntPtr.Zero;
            this.backgroundBrush = IntPtr.Zero;
            base.Reset();
        }

        /// <summary>
        /// Null when no drawing session is active.
        /// </summary>
        public Matrix GetTransform() {
            if (graphics != null) {
                return graphics.Transform;
            } else {
                return null;
            }
        }

        public Graphics GetGraphics() {
            return graphics;
        }

        /// <summary>
        /// Scales by scaleX and scaleY and shifts by the offset scaled too, so x=10 with scaleX=2
        /// gives a horizontal offset of 20. Needs a held context, so call it after BeginDrawing.
        /// </summary>
        public void BeginScale(int x, int y, float scaleX, float scaleY) {
            this.scaled = true;
            this.graphicsMode = aa.SetGraphicsMode(hdc, 2);
            this.transform = new aa.XForm(scaleX, 0f, 0f, scaleY, (float)x * scaleX, (float)y * scaleY);
            aa.SetWorldTransform(hdc, ref this.transform);
        }

        /// <summary>
        /// Sets the identity transform back but leaves the mode value from BeginScale as it is.
        /// </summary>
        public void EndScale() {
            if (this.scaled) {
                this.transform = new aa.XForm(1f, 0f, 0f, 1f, 0f, 0f);
                aa.SetWorldTransform(hdc, ref this.transform);
                this.scaled = false;
            }
        }

        /// <summary>
        /// Must be paired with EndDrawing. The font is only selected when one exists, so oldFont
        /// stays zero and EndDrawing skips it.
        /// </summary>
        public void BeginDrawing(Graphics graphics) {
            this.graphics = graphics;
            this.hdc = graphics.GetHdc();
            this.oldFont = this.h() != null ? aa.SelectObject(hdc, this.h().d()) : IntPtr.Zero;
            this.oldTextColor = aa.SetTextColor(hdc, aa.a(a0()));
            this.oldBackColor = aa.SetBkColor(hdc, aa.a(aw()));
            this.oldOpaque = aa.SetBkMode(hdc, a4() ? 2 : 1) == 2;
            this.graphicsMode = aa.GetGraphicsMode(hdc);
            this.SetBackgroundBrush(aw(), true);
            // The pen is set without selection and then selected here, so the returned previous
            // pen can be stored in oldPen; the brush is handled the same way.
            this.SetPen(ay(), false);
            this.oldPen = aa.SelectObject(hdc, this.pen);
            this.oldBrush = aa.SelectObject(hdc, this.backgroundBrush);
        }

        /// <summary>
        /// Undoes BeginDrawing in reverse: restores font, colours, mode, pen and brush, then clears
        /// scaling while the handle is still valid, and only then releases it and clears both
        /// fields.
        /// </summary>
        public void EndDrawing() {
            if (this.oldFont != IntPtr.Zero) {
                aa.SelectObject(hdc, this.oldFont);
            }

            aa.SetTextColor(hdc, this.oldTextColor);
            aa.SetBkColor(hdc, this.oldBackColor);
            aa.SetBkMode(hdc, this.oldOpaque ? 2 : 1);
            aa.SelectObject(hdc, this.oldPen);
            aa.SelectObject(hdc, this.oldBrush);
            this.EndScale();
            this.graphics.ReleaseHdc(hdc);
            this.graphics = null;
            this.hdc = IntPtr.Zero;
        }

        /// <summary>
        /// Releases the native handle so the Graphics can be drawn on directly; while GetHdc is
        /// outstanding the Graphics cannot be used. The caller must pass the result back to
        /// RestoreGraphics.
        /// </summary>
        protected internal Graphics SaveGraphics() {
            // The transform and flag are read before EndDrawing because EndDrawing calls EndScale,
            // which resets both.
            this.savedTransform = this.transform;
            this.savedScaled = this.scaled;
            Graphics result = this.graphics;
            this.EndDrawing();
            if (this.savedScaled) {
                // Copies the native scale into Graphics.Transform so managed drawing lands at the
                // same scale and offset.
                result.Transform = new Matrix(this.savedTransform.a, this.savedTransform.b, this.savedTransform.c,
                    this.savedTransform.d, this.savedTransform.e, this.savedTransform.f);
            }

            return result;
        }

        /// <summary>
        /// Clears the managed transform set by SaveGraphics before taking the handle again, then
        /// reapplies the saved native scale. It relies on savedScaled from the matching
        /// SaveGraphics call.
        /// </summary>
        protected internal void RestoreGraphics(Graphics graphics) {
            if (this.savedScaled) {
                graphics.Transform = new Matrix(1f, 0f, 0f, 1f, 0f, 0f);
            }

            this.BeginDrawing(graphics);
            if (this.savedScaled) {
                this.transform = this.savedTransform;
                aa.SetWorldTransform(hdc, ref this.transform);
                this.scaled = true;
            }
        }

        /// <summary>
        /// The buffer only grows and is reused for smaller requests filled with the same width; a
        /// different width fills it anew. It returns null when pitch is not fixed and no explicit
        /// width is given.
        /// </summary>
        protected internal int[] GetCharWidthBuffer(int size, int width) {
            if (this.UsesFixedPitch() || width >= 0) {
                // The buffer is reallocated when it is too short or its first value differs from
                // the requested fill. Example: a length-10 buffer filled with 8 serves a request
                // of size 4 with width 8 unchanged, so the caller may get more entries than asked
                // for, while width 9 builds a new array of 4.
                if (this.charWidthBufferSize < size || (size > 0 && this.charWidthBuffer[0] != (width >= 0 ? width : this.a7()))) {
                    this.ClearCharWidthBuffer();
                    this.charWidthBufferSize = size;
                    charWidthBuffer = new int[this.charWidthBufferSize];
                    for (int index = 0; index < this.charWidthBufferSize; ++index) {
                        this.charWidthBuffer[index] = width >= 0 ? width : this.a7();
                    }
                }

                return this.charWidthBuffer;
            } else {
                return null;
            }
        }

        /// <summary>
        /// width -1 makes the fill value come from a7() and only yields a buffer when
        /// UsesFixedPitch is true.
        /// </summary>
        protected internal int[] GetDefaultCharWidthBuffer(int size) {
            return this.GetCharWidthBuffer(size, -1);
        }

        /// <summary>
        /// Solid, Custom and any other style fall through to 0.
        /// </summary>
        internal int ToNativeDashStyle(DashStyle style) {
            switch (style) {
                case DashStyle.Dash:
                    return 1;
                case DashStyle.Dot:
                    return 2;
                case DashStyle.DashDot:
                    return 3;
                case DashStyle.DashDotDot:
                    return 4;
                default:
                    return 0;
            }
        }

        private int ToNativeBorderStyle(Border3DStyle style) {
            switch (style) {
                case Border3DStyle.Bump:
                    return 9;
                case Border3DStyle.Etched:
                    return 6;
                case Border3DStyle.Flat:
                    return 16384;
                case Border3DStyle.Raised:
                    return 5;
                case Border3DStyle.RaisedInner:
                    return 4;
                case Border3DStyle.RaisedOuter:
                    return 1;
                case Border3DStyle.Sunken:
                    return 10;
                case Border3DStyle.SunkenInner:
                    return 8;
                case Border3DStyle.SunkenOuter:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// All adds a combined value on top of the individual side bits it also matches; the result
        /// is ORed with extra flags in DrawBorder.
        /// </summary>
        private int ToNativeBorderSides(Border3DSide sides) {
            int flags = 0;
            if (sides == Border3DSide.All) {
                flags |= 2063;
            }

            if ((sides & Border3DSide.Bottom) != 0) {
                flags |= 8;
            }

            if ((sides & Border3DSide.Left) != 0) {
                flags |= 1;
            }

            if ((sides & Border3DSide.Middle) != 0) {
                flags |= 2048;
            }

            if ((sides & Border3DSide.Right) != 0) {
                flags |= 4;
            }

            if ((sides & Border3DSide.Top) != 0) {
                flags |= 2;
            }

            return flags;
        }

        public int MeasureStringWidth(string text) {
            return this.MeasureStringRange(text, 0, -1);
        }

        /// <summary>
        /// Uses the current font; length -1 measures from start to the end.
        /// </summary>
        public int MeasureStringRange(string text, int start, int length) {
            return this.MeasureText(this.h(), text, start, length);
        }

        /// <summary>
        /// Fits from the start of the whole string; wholeCharsOnly picks truncation or rounding as
        /// in FitTextWidth.
        /// </summary>
        public int FitStringWidth(string text, int width, out int count, bool wholeCharsOnly) {
            return this.FitStringRangeWrapped(text, 0, -1, width, out count, wholeCharsOnly);
        }

        /// <summary>
        /// Always fits whole characters only.
        /// </summary>
        public int FitStringRange(string text, int start, int length, int width, out int count) {
            return this.FitStringRangeWrapped(text, start, length, width, out count, true);
        }

        public int FitStringRangeWrapped(string text, int start, int length, int width, out int count, bool wholeCharsOnly) {
            return this.FitTextWidth(this.h(), text, start, length, width, out count, wholeCharsOnly);
        }

        public int MeasureCharRange(char ch, int count) {
            return this.MeasureCharRangeCore(this.h(), ch, count);
        }

        public int FitCharRange(char ch, int width, out int count) {
            return this.FitCharRangeCore(this.h(), ch, width, out count);
        }

        public void FillRectangleBounds(Rectangle rect) {
            this.FillRectangle(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        /// <summary>
        /// Needs a held context and a background brush set by BeginDrawing.
        /// </summary>
        public virtual void FillRectangle(int x, int y, int width, int height) {
            aa.b(this.hdc, x, y, width, height, this.backgroundBrush);
        }

        /// <summary>
        /// The previous value is handed back in finally, so it is restored even if the fill throws.
        /// </summary>
        public void FillRectangleWithColor(Color color, Rectangle rect) {
            var previousColor = this.aw();

            try {
                this.ax(color);
                this.FillRectangleBounds(rect);
            } finally {
                this.ax(previousColor);
            }
        }

        public void FillRectangleWithColorArgs(Color color, int x, int y, int width, int height) {
            var previousColor = this.aw();

            try {
                this.ax(color);
                this.FillRectangle(x, y, width, height);
            } finally {
                this.ax(previousColor);
            }
        }

        /// <summary>
        /// Uses the given colour for both fill and outline and restores both earlier colours in
        /// finally. The brush selected for the call is swapped back afterwards so the context keeps
        /// its former brush.
        /// </summary>
        public virtual void FillPolygon(Color color, Point[] points) {
            Color previousBackColor = aw();
            Color previousPenColor = this.ay();

            try {
                this.ax(color);
                this.az(color);
                IntPtr previousBrush = aa.SelectObject(this.hdc, this.backgroundBrush);
                aa.a(this.hdc, points, points.Length);
                aa.SelectObject(this.hdc, previousBrush);
            } finally {
                this.ax(previousBackColor);
                this.az(previousPenColor);
            }
        }

        public void FillGradientBounds(Rectangle rect, Color startColor, Color endColor, Point startPoint, Point endPoint) {
            this.FillGradient(rect.Left, rect.Top, rect.Width, rect.Height, startColor, endColor, startPoint, endPoint);
        }

        /// <summary>
        /// Draws through the managed Graphics, so the native session is suspended with SaveGraphics
        /// and resumed in finally. The gradient runs from startPoint to endPoint and is clipped to
        /// the rectangle.
        /// </summary>
        public virtual void FillGradient(int x, int y, int width, int height, Color startColor, Color endColor, Point startPoint, Point endPoint) {
            Graphics saved = this.SaveGraphics();

            try {
                Brush brush = new LinearGradientBrush(startPoint, endPoint, startColor, endColor);
                saved.FillRectangle(brush, x, y, width, height);
                brush.Dispose();
            } finally {
                this.RestoreGraphics(saved);
            }
        }

        public virtual void DrawThemeBackground(IntPtr theme, int partId, int stateId, Rectangle rect) {
            aa.ThemeRect themeRect = new aa.ThemeRect(rect);
            aa.DrawThemeBackground(theme, this.hdc, partId, stateId, ref themeRect, IntPtr.Zero);
        }

        public void DrawRectangleBounds(Rectangle rect) {
            this.DrawRectangle(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        /// <summary>
        /// Width and height are increased by one, so the passed size covers the last row and
        /// column; the same holds for the corners in DrawRoundRectangle.
        /// </summary>
        public virtual void DrawRectangle(int x, int y, int width, int height) {
            aa.a(this.hdc, x, y, width + 1, height + 1, this.backgroundBrush);
        }

        /// <summary>
        /// Converts to right and bottom edges, e.g. x=10 and width=5 give a right edge of 16.
        /// </summary>
        public virtual void DrawRoundRectangle(int x, int y, int width, int height, int ellipseWidth, int ellipseHeight) {
            aa.RoundRect(this.hdc, x, y, x + width + 1, y + height + 1, ellipseWidth + 1, ellipseHeight + 1);
        }

        /// <summary>
        /// Built from four DrawSolidLine calls, so it inherits that method's every-second-pixel
        /// pattern and exclusive end points.
        /// </summary>
        public virtual void DrawFrame(int x, int y, int width, int height, Color color) {
            this.DrawSolidLine(x, y, x + width, y, color);
            this.DrawSolidLine(x, y, x, y + height, color);
            this.DrawSolidLine(x + width, y, x + width, y + height, color);
            this.DrawSolidLine(x, y + height, x + width, y + height, color);
        }

        public void DrawFrameBounds(Rectangle rect, Color color) {
            this.DrawFrame(rect.Left, rect.Top, rect.Width, rect.Height, color);
        }

        public void DrawBitmapSlices(Rectangle leftRect, Rectangle middleRect, Rectangle rightRect, Bitmap bitmap) {
        }

        /// <summary>
        /// A null image list draws nothing; both colour arguments get uint.MaxValue cast to int,
        /// that is -1.
        /// </summary>
        public virtual void DrawImage(ImageList images, int index, Rectangle rect) {
            if (images != null) {
                uint noColor = uint.MaxValue;
                aa.ImageList_DrawEx(images.Handle, index, this.hdc, rect.Left, rect.Top, rect.Width, rect.Height, (int)noColor, (int)noColor, 1);
            }
        }

        public void DrawImageAttributes(ImageList images, int index, Rectangle rect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes) {
        }

        /// <summary>
        /// An axis-aligned line gets one extra unit at its end. Vertical (5,3) to (5,8) becomes
        /// (5,9); a single point (5,3) to (5,3) becomes (5,4) only, because y2 no longer equals y1
        /// when the second test runs.
        /// </summary>
        public virtual void DrawLine(int x1, int y1, int x2, int y2) {
            aa.MoveToEx(this.hdc, x1, y1, IntPtr.Zero);
            if (x1 == x2) {
                ++y2;
            }

            if (y1 == y2) {
                ++x2;
            }

            aa.LineTo(this.hdc, x2, y2);
        }

        /// <summary>
        /// A temporary pen with the mapped dash style, width and colour is selected, the line
        /// drawn, the earlier pen restored and the temporary pen then deleted, so it is no longer
        /// selected when removed.
        /// </summary>
        public virtual void DrawDashedLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style) {
            IntPtr dashPen = aa.CreatePen(this.ToNativeDashStyle(style), width, aa.a(color));
            IntPtr previousPen = aa.SelectObject(this.hdc, dashPen);
            this.DrawLine(x1, y1, x2, y2);
            aa.SelectObject(this.hdc, previousPen);
            aa.DeleteObject(dashPen);
        }

        /// <summary>
        /// Sets every second pixel from the start up to, but not including, the end point. Only
        /// vertical or horizontal lines draw anything, and an end smaller than the start draws
        /// nothing; e.g. x from 0 to 5 sets pixels 0, 2 and 4.
        /// </summary>
        public virtual void DrawSolidLine(int x1, int y1, int x2, int y2, Color color) {
            int offset = 0;
            if (x1 == x2) {
                while (offset < y2 - y1) {
                    aa.a(this.hdc, x1, offset + y1, color);
                    offset += 2;
                }
            } else if (y1 == y2) {
                while (offset < x2 - x1) {
                    aa.a(this.hdc, offset + x1, y1, color);
                    offset += 2;
                }
            }
        }

        /// <summary>
        /// The mapped side bits are ORed with flags so callers can add further options.
        /// </summary>
        public virtual void DrawBorder(ref Rectangle rect, Border3DStyle style, Border3DSide sides, int flags) {
            aa.a(this.hdc, ref rect, this.ToNativeBorderStyle(style), this.ToNativeBorderSides(sides) | flags);
        }

        public void DrawBorderDefault(ref Rectangle rect, Border3DStyle style, Border3DSide sides) {
            this.DrawBorder(ref rect, style, sides, 0);
        }

        /// <summary>
        /// Draws a zigzag polyline under the rectangle's bottom edge with points every 2 pixels and
        /// a period of 6.
        /// </summary>
        public virtual void DrawSquiggle(Rectangle rect, Color color) {
            // Snaps the left edge down and the right edge up to multiples of 6. Example: Left=7,
            // Right=20 give 6 and 24, and (24-6)>>1 yields 9 points.
            int left = rect.Left - rect.Left % 6;
            int remainder = rect.Right % 6;
            int right = remainder != 0 ? rect.Right + (6 - remainder) : rect.Right;
            int pointCount = right - left >> 1;
            if (pointCount < 4) {
                pointCount = 4;
            } else {
                // Rounds the point count up to 4 + 3k with at least 4 points: 9 needs k = 2 (5/3
                // rounded up), giving 10 points at X = 6, 8, ..., 24.
                remainder = (pointCount - 4) / 3;
                if ((pointCount - 4) % 3 != 0) {
                    ++remainder;
                }

                pointCount = 4 + remainder * 3;
            }

            Point[] points = new Point[pointCount];
            int index;
            for (index = 0; index < pointCount; ++index) {
                points[index].X = left + index * 2;
                points[index].Y = rect.Bottom - 1;
                // Index%3 picks the height: 0 raises the point by 2, 1 keeps Bottom-1, and 2
                // reaches the line after the switch and is lowered by 2.
                switch (index % 3) {
                    case 0:
                        points[index].Y -= 2;
                        continue;
                    case 2:
                        break;
                    default:
                        continue;
                }

                points[index].Y += 2;
            }

            IntPtr squigglePen = aa.CreatePen(0, 1, aa.a(color));
            IntPtr previousPen = aa.SelectObject(this.hdc, squigglePen);
            aa.b(this.hdc, points, pointCount);
            aa.SelectObject(this.hdc, previousPen);
            aa.DeleteObject(squigglePen);
        }

        /// <summary>
        /// A null array draws nothing. A one-pixel pen in the given colour is created, selected,
        /// and after drawing both brush and pen are switched back before the pen is deleted.
        /// </summary>
        public virtual void DrawPolyline(Point[] points, Color color) {
            if (points != null) {
                this.ax(color);
                IntPtr previousBrush = aa.SelectObject(this.hdc, this.backgroundBrush);
                IntPtr linePen = aa.CreatePen(0, 1, aa.a(color));
                IntPtr previousPen = aa.SelectObject(this.hdc, linePen);
                aa.a(this.hdc, points, points.Length);
                aa.SelectObject(this.hdc, previousBrush);
                aa.SelectObject(this.hdc, previousPen);
                aa.DeleteObject(linePen);
            }
        }

        public void DrawString(string text, int length, int x, int y) {
            this.DrawStringCore(text, length, new Rectangle(x, y, 0, 0), x, y, false, false, -1);
        }

        public void DrawStringAligned(string text, int length, int x, int y, bool clip, bool opaque) {
            this.DrawStringCore(text, length, new Rectangle(x, y, 0, 0), x, y, clip, opaque, -1);
        }

        public void DrawStringInBounds(string text, int length, Rectangle rect) {
            this.DrawStringCore(text, length, rect, rect.Left, rect.Top, false, false, -1);
        }

        public void DrawStringInBoundsAligned(string text, int length, Rectangle rect, bool clip, bool opaque) {
            this.DrawStringCore(text, length, rect, rect.Left, rect.Top, clip, opaque, -1);
        }

        /// <summary>
        /// A positive charWidth makes DrawStringCore pass a uniform width array so every character
        /// advances by the same amount.
        /// </summary>
        public void DrawStringWithLimit(string text, int length, Rectangle rect, bool clip, bool opaque, int charWidth) {
            this.DrawStringCore(text, length, rect, rect.Left, rect.Top, clip, opaque, charWidth);
        }

        public void DrawStringAt(string text, int length, Rectangle rect, int x, int y, bool clip, bool opaque) {
            this.DrawStringCore(text, length, rect, x, y, clip, opaque, -1);
        }

        /// <summary>
        /// Null text draws nothing. clip and opaque become bits 4 and 2 of the options argument. A
        /// width buffer is sized for length, or for the whole text when length is negative, and
        /// only when charWidth is positive.
        /// </summary>
        public virtual void DrawStringCore(string text, int length, Rectangle rect, int x, int y, bool clip, bool opaque, int charWidth) {
            if (text != null) {
                aa.a(this.hdc, rect, x, y, (clip ? 4 : 0) | (opaque ? 2 : 0), text, length,
                    charWidth > 0 ? this.GetCharWidthBuffer(length < 0 ? text.Length : length, charWidth) : null);
            }
        }

        /// <summary>
        /// Needs ApplyStringFormat first for alignment, prefix and trimming, since textFormat stays
        /// 0 otherwise. length -1 draws the whole text, and other lengths take a prefix that must
        /// fit in the string.
        /// </summary>
        public virtual void DrawStringClipped(string text, int length, Rectangle rect) {
            if (text != null) {
                string shown = length == -1 ? text : text.Substring(0, length);
                aa.a(this.hdc, shown, shown.Length, ref rect, this.textFormat);
            }
        }

        /// <summary>
        /// Converts width and height to right and bottom edges, as ExcludeClip does too.
        /// </summary>
        public virtual void IntersectClip(int x, int y, int width, int height) {
            aa.IntersectClipRect(this.hdc, x, y, x + width, y + height);
        }

        public virtual void ExcludeClip(int x, int y, int width, int height) {
            aa.ExcludeClipRect(this.hdc, x, y, x + width, y + height);
        }

        public void IntersectClipBounds(Rectangle rect) {
            this.IntersectClip(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public void ExcludeClipBounds(Rectangle rect) {
            this.ExcludeClip(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        /// <summary>
        /// Returns a new region handle filled with the context's current clip; it becomes the
        /// caller's to manage.
        /// </summary>
        public virtual IntPtr GetClipRegion(Rectangle rect) {
            IntPtr region = aa.a(rect);
            aa.GetClipRgn(this.hdc, region);
            return region;
        }

        /// <summary>
        /// Deletes the passed region after selecting it, so a handle from GetClipRegion is used up
        /// here and must not be used again.
        /// </summary>
        public virtual void SetClipRegion(IntPtr region) {
            aa.SelectClipRgn(this.hdc, region);
            aa.DeleteObject(region);
        }

        /// <summary>
        /// Zero outside a BeginDrawing/EndDrawing pair.
        /// </summary>
        public IntPtr GetDeviceContext() {
            return this.hdc;
        }
    }
}
