/*
 * Draws text, shapes, lines, images, borders and clipping through native device-context calls made
 * via BinaryConverter on the handle taken from a GDI+ Graphics, and measures text from the current
 * font's cached character widths. Attach takes the handle and selects the current font, colors,
 * pen and brush; Detach puts the saved previous objects back and releases the handle. So every
 * drawing call belongs between the two. The TextPainter overrides keep native pens and brushes in
 * the base caches and push color, style and format changes into the attached context. FillGradient
 * briefly hands the Graphics back to GDI+ through ReleaseGraphics and AttachGraphics, carrying any
 * world transform across.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;
namespace VelneNo.Common
{
	internal class GdiDrawContext : TextPainter, GraphicsContext
	{
		private Graphics attachedGraphics;
		/// <summary>
		/// Non-zero only between Attach and Detach; the setters below do nothing to the context
		/// while it is zero.
		/// </summary>
		private IntPtr hdc;
		private IntPtr brushHandle;
		private IntPtr penHandle;
		/// <summary>
		/// The old* fields hold what Attach replaced, so that Detach can restore it.
		/// </summary>
		private int oldTextColor;
		private int oldBackColor;
		private bool oldOpaque;
		private IntPtr oldPen;
		private IntPtr oldBrush;
		private IntPtr oldFont;
		private int drawTextFlags;
		private bool scaled;
		private bool savedScaled;
		/// <summary>
		/// World transform set by ApplyScale; ReleaseGraphics copies it into savedTransform so
		/// AttachGraphics can reapply it.
		/// </summary>
		private BinaryConverter.XForm transform;
		private BinaryConverter.XForm savedTransform;
		private int cachedArrayLength;
		private int[] cachedArray;
		private int oldGraphicsMode = 1;
		private void SelectFontHandle(IntPtr font)
		{
			if (hdc != IntPtr.Zero)
			{
				BinaryConverter.SelectObject(hdc, font);
			}
		}
		/// <summary>
		/// The int.MaxValue count is passed through as an unbounded sentinel rather than
		/// multiplied. Outside fixed pitch the entry must be a MeasuredEntry, or the cast throws.
		/// </summary>
		private int MeasureCharWidth(StyleEntry entry, char ch, int count)
		{
			if (count == int.MaxValue)
			{
				return int.MaxValue;
			}
			if (count > 0)
			{
				if (IsFixedPitch())
				{
					return count * entry.CharWidth();
				}
				return count * ((MeasuredEntry)entry).GetCharWidth(ch);
			}
			return 0;
		}
		/// <summary>
		/// Returns how many whole characters fit and their total width, e.g. width 23 with a char
		/// width of 7 gives count 3 and returns 21. A char width of 0 gives count 0 and returns 0.
		/// </summary>
		private int FitCharWidth(StyleEntry entry, char ch, int width, out int count)
		{
			if (width == int.MaxValue)
			{
				count = int.MaxValue;
				return int.MaxValue;
			}
			int charWidth = 0;
			count = 0;
			if (width > 0)
			{
				if (IsFixedPitch())
				{
					charWidth = entry.CharWidth();
				}
				else
				{
					charWidth = ((MeasuredEntry)entry).GetCharWidth(ch);
				}
				if (charWidth > 0)
				{
					count = width / charWidth;
					return count * charWidth;
				}
			}
			return 0;
		}
		private void ClearCachedArray()
		{
			cachedArray = null;
			cachedArrayLength = 0;
		}
		/// <summary>
		/// A length of -1 means up to the end of the text. Outside fixed pitch the widths of every
		/// character in the range are added one at a time.
		/// </summary>
		protected virtual int MeasureStringWidth(StyleEntry entry, string text, int start, int length)
		{
			if (length == int.MaxValue)
			{
				return int.MaxValue;
			}
			if (text == null || entry == null)
			{
				return 0;
			}
			if (length == -1)
			{
				length = text.Length - start;
			}
			if (IsFixedPitch())
			{
				return length * entry.CharWidth();
			}
			int width = 0;
			for (int i = start; i < start + length; i++)
			{
				width += ((MeasuredEntry)entry).GetCharWidth(text[i]);
			}
			return width;
		}
		/// <summary>
		/// When exact is false a character that overflows still counts if at most half of it sticks
		/// out: with 5 pixels left and an 8-pixel character, width becomes -3 and -6 is not below
		/// -8, so it is counted; with 3 left, -10 &lt; -8 stops the loop. The returned width is
		/// remeasured from count, so it can exceed width when exact is false.
		/// </summary>
		protected virtual int FitStringWidth(StyleEntry entry, string text, int start, int length, int width, out int count, bool exact)
		{
			count = 0;
			if (text == null)
			{
				return 0;
			}
			if (length == -1)
			{
				length = text.Length - start;
			}
			if (width == int.MaxValue)
			{
				count = length;
				return int.MaxValue;
			}
			if (IsFixedPitch())
			{
				int charWidth = entry.CharWidth();
				if (charWidth == 0)
				{
					count = length;
				}
				else
				{
					if (exact)
					{
						count = width / charWidth;
					}
					else
					{
						// Rounded to the nearest count, e.g. width 27 with char width 10 gives 3,
						// whereas exact gives 2; the result is then capped at length.
						count = (int)Math.Round((double)width / charWidth);
					}
					count = Math.Min(count, length);
				}
				return count * charWidth;
			}
			for (int i = start; i < start + length; i++)
			{
				int charWidth2 = ((MeasuredEntry)entry).GetCharWidth(text[i]);
				width -= charWidth2;
				if (width < 0)
				{
					if (exact || width * 2 < -charWidth2)
					{
						break;
					}
					count++;
					break;
				}
				count++;
			}
			return MeasureStringWidth(entry, text, start, count);
		}
		protected virtual bool IsFixedPitch()
		{
			return false;
		}
		protected override FontStyleCache CreateStyleCache(Font font)
		{
			return new SelectedFontStyleCache(font, memoryDc);
		}
		/// <summary>
		/// The cached values are native handles, deleted here before the base clears the
		/// dictionary, since nothing else frees them.
		/// </summary>
		protected override void ClearBackgroundCache()
		{
			foreach (DictionaryEntry dictionaryEntry in BackgroundCache())
			{
				BinaryConverter.DeleteObject((IntPtr)dictionaryEntry.Value);
			}
			base.ClearBackgroundCache();
		}
		protected override void ClearForegroundCache()
		{
			foreach (DictionaryEntry dictionaryEntry in ForegroundCache())
			{
				BinaryConverter.DeleteObject((IntPtr)dictionaryEntry.Value);
			}
			base.ClearForegroundCache();
		}
		/// <summary>
		/// The background cache holds pens, one pixel wide, which OnOutlineColorChanged takes as
		/// penHandle. The foreground cache holds solid brushes, which OnBackColorChanged takes as
		/// brushHandle.
		/// </summary>
		protected override object CreateBackgroundBrush(Color color)
		{
			return BinaryConverter.CreatePen(0, 1, BinaryConverter.ToColorRef(color));
		}
		protected override object CreateForegroundBrush(Color color)
		{
			return BinaryConverter.CreateSolidBrush(BinaryConverter.ToColorRef(color));
		}
		/// <summary>
		/// When detached the font is only recorded by the base; Attach selects it later.
		/// </summary>
		protected override void SelectFont(Font font, FontStyle style)
		{
			base.SelectFont(font, style);
			if (CurrentStyleEntry() != null)
			{
				SelectFontHandle(CurrentStyleEntry().FontHandle());
			}
		}
		protected override void OnStyleChanged(FontStyle style)
		{
			base.OnStyleChanged(style);
			if (CurrentStyleEntry() != null)
			{
				SelectFontHandle(CurrentStyleEntry().FontHandle());
			}
		}
		protected override void OnTextColorChanged(Color color)
		{
			if (hdc != IntPtr.Zero)
			{
				BinaryConverter.SetTextColor(hdc, BinaryConverter.ToColorRef(color));
			}
		}
		/// <summary>
		/// The flags are rebuilt from zero on each change, with each alignment, prefix, trimming
		/// and direction setting adding its own bit; Near adds nothing. DrawTextWithFormat passes
		/// them to the native DrawText.
		/// </summary>
		protected override void OnStringFormatChanged(StringFormat format)
		{
			drawTextFlags = 0;
			switch (format.Alignment)
			{
			case StringAlignment.Center:
				drawTextFlags |= 1;
				break;
			case StringAlignment.Far:
				drawTextFlags |= 2;
				break;
			case StringAlignment.Near:
				break;
			}
			switch (format.LineAlignment)
			{
			case StringAlignment.Center:
				drawTextFlags |= 36;
				break;
			case StringAlignment.Far:
				drawTextFlags |= 40;
				break;
			case StringAlignment.Near:
				break;
			}
			switch (format.HotkeyPrefix)
			{
			case System.Drawing.Text.HotkeyPrefix.Hide:
				drawTextFlags |= 1048576;
				break;
			case System.Drawing.Text.HotkeyPrefix.None:
				drawTextFlags |= 2048;
				break;
			}
			switch (format.Trimming)
			{
			case StringTrimming.EllipsisCharacter:
				drawTextFlags |= 32768;
				break;
			case StringTrimming.EllipsisPath:
				drawTextFlags |= 16384;
				break;
			case StringTrimming.EllipsisWord:
				drawTextFlags |= 262144;
				break;
			}
			if ((format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0)
			{
				drawTextFlags |= 131072;
			}
			if ((format.FormatFlags & StringFormatFlags.NoClip) != 0)
			{
				drawTextFlags |= 256;
			}
		}
		protected override void OnOutlineColorChanged(Color color, bool select)
		{
			penHandle = (IntPtr)GetBackgroundBrush(color);
			if (select && hdc != IntPtr.Zero)
			{
				BinaryConverter.SelectObject(hdc, penHandle);
			}
		}
		/// <summary>
		/// The new brush is stored but not selected into the context. Fills that depend on it
		/// either pass brushHandle directly or select it themselves.
		/// </summary>
		protected override void OnBackColorChanged(Color color, bool apply)
		{
			brushHandle = (IntPtr)GetForegroundBrush(color);
			if (apply && hdc != IntPtr.Zero)
			{
				BinaryConverter.SetBkColor(hdc, BinaryConverter.ToColorRef(color));
			}
		}
		protected override void OnAutoMeasureChanged(bool opaque)
		{
			if (hdc != IntPtr.Zero)
			{
				BinaryConverter.SetBkMode(hdc, opaque ? 2 : 1);
			}
		}
		/// <summary>
		/// The pen and brush handles are only forgotten, not deleted, because the caches own them.
		/// </summary>
		public override void Reset()
		{
			ClearCachedArray();
			penHandle = IntPtr.Zero;
			brushHandle = IntPtr.Zero;
			base.Reset();
		}
		public Matrix GetTransform()
		{
			if (attachedGraphics != null)
			{
				return attachedGraphics.Transform;
			}
			return null;
		}
		public Graphics GetGraphics()
		{
			return attachedGraphics;
		}
		/// <summary>
		/// The translation is scaled as well, e.g. x = 10 with scaleX = 2 gives Dx = 20. Needs an
		/// attached context.
		/// </summary>
		public void ApplyScale(int x, int y, float scaleX, float scaleY)
		{
			scaled = true;
			oldGraphicsMode = BinaryConverter.SetGraphicsMode(hdc, 2);
			transform = new BinaryConverter.XForm(scaleX, 0f, 0f, scaleY, (float)x * scaleX, (float)y * scaleY);
			BinaryConverter.SetWorldTransform(hdc, ref transform);
		}
		public void ResetScale()
		{
			if (scaled)
			{
				transform = new BinaryConverter.XForm(1f, 0f, 0f, 1f, 0f, 0f);
				BinaryConverter.SetWorldTransform(hdc, ref transform);
				scaled = false;
			}
		}
		public void Attach(Graphics graphics)
		{
			attachedGraphics = graphics;
			hdc = graphics.GetHdc();
			// Each Set/Select call returns the previous value, which is kept for Detach.
			oldFont = ((CurrentStyleEntry() != null) ? BinaryConverter.SelectObject(hdc, CurrentStyleEntry().FontHandle()) : IntPtr.Zero);
			oldTextColor = BinaryConverter.SetTextColor(hdc, BinaryConverter.ToColorRef(TextColor()));
			oldBackColor = BinaryConverter.SetBkColor(hdc, BinaryConverter.ToColorRef(BackColor()));
			oldOpaque = (BinaryConverter.SetBkMode(hdc, AutoMeasure() ? 2 : 1) == 2);
			oldGraphicsMode = BinaryConverter.GetGraphicsMode(hdc);
			// Fills brushHandle and penHandle from the caches before they are selected below; the
			// pen is not selected inside OnOutlineColorChanged so that the previous pen can be
			// captured as oldPen.
			OnBackColorChanged(BackColor(), true);
			OnOutlineColorChanged(OutlineColor(), false);
			oldPen = BinaryConverter.SelectObject(hdc, penHandle);
			oldBrush = BinaryConverter.SelectObject(hdc, brushHandle);
		}
		/// <summary>
		/// Resets the world transform before the handle is released, since the call needs the
		/// context. After this hdc is zero and the drawing calls must not be used until the next
		/// Attach.
		/// </summary>
		public void Detach()
		{
			if (oldFont != IntPtr.Zero)
			{
				BinaryConverter.SelectObject(hdc, oldFont);
			}
			BinaryConverter.SetTextColor(hdc, oldTextColor);
			BinaryConverter.SetBkColor(hdc, oldBackColor);
			BinaryConverter.SetBkMode(hdc, oldOpaque ? 2 : 1);
			BinaryConverter.SelectObject(hdc, oldPen);
			BinaryConverter.SelectObject(hdc, oldBrush);
			ResetScale();
			attachedGraphics.ReleaseHdc(hdc);
			attachedGraphics = null;
			hdc = IntPtr.Zero;
		}
		/// <summary>
		/// The native world transform is copied into Graphics.Transform so GDI+ drawing lands in
		/// the same place. The saved fields let AttachGraphics undo this.
		/// </summary>
		protected internal Graphics ReleaseGraphics()
		{
			savedTransform = transform;
			savedScaled = scaled;
			Graphics result = attachedGraphics;
			Detach();
			if (savedScaled)
			{
				result.Transform = new Matrix(savedTransform.M11, savedTransform.M12, savedTransform.M21, savedTransform.M22, savedTransform.Dx, savedTransform.Dy);
			}
			return result;
		}
		/// <summary>
		/// The Graphics transform is first set to identity so that it does not add to the native
		/// transform reapplied after Attach.
		/// </summary>
		protected internal void AttachGraphics(Graphics graphics)
		{
			if (savedScaled)
			{
				graphics.Transform = new Matrix(1f, 0f, 0f, 1f, 0f, 0f);
			}
			Attach(graphics);
			if (savedScaled)
			{
				transform = savedTransform;
				BinaryConverter.SetWorldTransform(hdc, ref transform);
				scaled = true;
			}
		}
		/// <summary>
		/// Returns one shared array filled with a single value, used as the per-character advance
		/// widths for ExtTextOut. It is only rebuilt when a longer one or a different value is
		/// needed, so it can be longer than requested. When value is negative and the font is fixed pitch, LineHeight()
		/// is used instead; when value is negative and the font is not fixed pitch, the result is
		/// null.
		/// </summary>
		protected internal int[] GetCachedArray(int length, int value)
		{
			if (IsFixedPitch() || value >= 0)
			{
				// The array is reused as is when it is already long enough and filled with the
				// same value.
				if (cachedArrayLength < length || (length > 0 && cachedArray[0] != ((value >= 0) ? value : LineHeight())))
				{
					ClearCachedArray();
					cachedArrayLength = length;
					cachedArray = new int[cachedArrayLength];
					for (int i = 0; i < cachedArrayLength; i++)
					{
						cachedArray[i] = ((value >= 0) ? value : LineHeight());
					}
				}
				return cachedArray;
			}
			return null;
		}
		protected internal int[] GetCachedArray(int length)
		{
			return GetCachedArray(length, -1);
		}
		/// <summary>
		/// Any other style, Solid and Custom included, gives 0, the same style
		/// CreateBackgroundBrush passes to CreatePen.
		/// </summary>
		internal int ToPenStyle(DashStyle style)
		{
			DashStyle dashStyle = style;
			switch (dashStyle)
			{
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
		private int ToEdgeStyle(Border3DStyle style)
		{
			Border3DStyle border3DStyle = style;
			switch (border3DStyle)
			{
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
		private int ToEdgeFlags(Border3DSide sides)
		{
			int flags = 0;
			// All adds its combined bits and then also passes every single-side test below; flags
			// are ORed, so repeats cost nothing.
			if (sides == Border3DSide.All)
			{
				flags |= 2063;
			}
			if ((sides & Border3DSide.Bottom) != (Border3DSide)0)
			{
				flags |= 8;
			}
			if ((sides & Border3DSide.Left) != (Border3DSide)0)
			{
				flags |= 1;
			}
			if ((sides & Border3DSide.Middle) != (Border3DSide)0)
			{
				flags |= 2048;
			}
			if ((sides & Border3DSide.Right) != (Border3DSide)0)
			{
				flags |= 4;
			}
			if ((sides & Border3DSide.Top) != (Border3DSide)0)
			{
				flags |= 2;
			}
			return flags;
		}
		public int MeasureText(string text)
		{
			return MeasureText(text, 0, -1);
		}
		public int MeasureText(string text, int start, int length)
		{
			return this.MeasureStringWidth(CurrentStyleEntry(), text, start, length);
		}
		public int MeasureTextFit(string text, int width, out int count, bool exact)
		{
			return MeasureTextFit(text, 0, -1, width, out count, exact);
		}
		public int MeasureTextFit(string text, int start, int length, int width, out int count)
		{
			return MeasureTextFit(text, start, length, width, out count, true);
		}
		public int MeasureTextFit(string text, int start, int length, int width, out int count, bool exact)
		{
			return FitStringWidth(CurrentStyleEntry(), text, start, length, width, out count, exact);
		}
		public int MeasureCharacter(char ch, int count)
		{
			return MeasureCharWidth(CurrentStyleEntry(), ch, count);
		}
		public int MeasureCharacterFit(char ch, int width, out int count)
		{
			return FitCharWidth(CurrentStyleEntry(), ch, width, out count);
		}
		public void FillRectangle(Rectangle rect)
		{
			FillRectangle(rect.Left, rect.Top, rect.Width, rect.Height);
		}
		public virtual void FillRectangle(int x, int y, int width, int height)
		{
			BinaryConverter.FillRect(hdc, x, y, width, height, brushHandle);
		}
		/// <summary>
		/// The previous back color is restored in finally, so the swap is undone even if the fill
		/// throws.
		/// </summary>
		public void FillRectangleInColor(Color color, Rectangle rect)
		{
			Color oldColor = BackColor();
			try
			{
				SetBackColor(color);
				FillRectangle(rect);
			}
			finally
			{
				SetBackColor(oldColor);
			}
		}
		public void FillRectangleInColor(Color color, int x, int y, int width, int height)
		{
			Color oldColor = BackColor();
			try
			{
				SetBackColor(color);
				FillRectangle(x, y, width, height);
			}
			finally
			{
				SetBackColor(oldColor);
			}
		}
		public virtual void FillPolygon(Color color, Point[] points)
		{
			Color oldColor = BackColor();
			Color oldOutline = OutlineColor();
			try
			{
				SetBackColor(color);
				SetOutlineColor(color);
				// The brush is selected here because a back color change only replaces brushHandle
				// without selecting it; the previous brush is put back afterwards.
				IntPtr previousBrush = BinaryConverter.SelectObject(hdc, brushHandle);
				BinaryConverter.Polygon(hdc, points, points.Length);
				BinaryConverter.SelectObject(hdc, previousBrush);
			}
			finally
			{
				SetBackColor(oldColor);
				SetOutlineColor(oldOutline);
			}
		}
		public void FillGradientRectangle(Rectangle rect, Color startColor, Color endColor, Point startPoint, Point endPoint)
		{
			FillGradient(rect.Left, rect.Top, rect.Width, rect.Height, startColor, endColor, startPoint, endPoint);
		}
		/// <summary>
		/// Native drawing is suspended while GDI+ paints the gradient; finally reattaches even when
		/// painting throws.
		/// </summary>
		public virtual void FillGradient(int x, int y, int width, int height, Color startColor, Color endColor, Point startPoint, Point endPoint)
		{
			Graphics graphics = ReleaseGraphics();
			try
			{
				System.Drawing.Brush gradientBrush = new LinearGradientBrush(startPoint, endPoint, startColor, endColor);
				graphics.FillRectangle(gradientBrush, x, y, width, height);
				gradientBrush.Dispose();
			}
			finally
			{
				AttachGraphics(graphics);
			}
		}
		public virtual void DrawThemeBackground(IntPtr theme, int partId, int stateId, Rectangle rect)
		{
			BinaryConverter.NativeRectangle nativeRect = new BinaryConverter.NativeRectangle(rect);
			BinaryConverter.DrawThemeBackground(theme, hdc, partId, stateId, ref nativeRect, IntPtr.Zero);
		}
		public void DrawEllipseRect(Rectangle rect)
		{
			DrawEllipse(rect.Left, rect.Top, rect.Width, rect.Height);
		}
		public virtual void DrawEllipse(int x, int y, int width, int height)
		{
			// Width and height are each extended by one so the given size includes its right and
			// bottom edges.
			BinaryConverter.Ellipse(hdc, x, y, width + 1, height + 1, brushHandle);
		}
		public virtual void DrawRoundRect(int x, int y, int width, int height, int ellipseWidth, int ellipseHeight)
		{
			BinaryConverter.RoundRect(hdc, x, y, x + width + 1, y + height + 1, ellipseWidth + 1, ellipseHeight + 1);
		}
		/// <summary>
		/// The sides are drawn with DrawSolidLine, so the outline is made of every second pixel,
		/// not a continuous line.
		/// </summary>
		public virtual void DrawRectangleOutline(int x, int y, int width, int height, Color color)
		{
			DrawSolidLine(x, y, x + width, y, color);
			DrawSolidLine(x, y, x, y + height, color);
			DrawSolidLine(x + width, y, x + width, y + height, color);
			DrawSolidLine(x, y + height, x + width, y + height, color);
		}
		public void DrawRectangleOutline(Rectangle rect, Color color)
		{
			DrawRectangleOutline(rect.Left, rect.Top, rect.Width, rect.Height, color);
		}
		public void DrawBitmapSection(Rectangle destRect, Rectangle srcRect, Rectangle clipRect, Bitmap bitmap)
		{
		}
		public virtual void DrawImage(ImageList imageList, int index, Rectangle rect)
		{
			if (imageList == null)
			{
				return;
			}
			uint noColor = uint.MaxValue;
			BinaryConverter.ImageList_DrawEx(imageList.Handle, index, hdc, rect.Left, rect.Top, rect.Width, rect.Height, (int)noColor, (int)noColor, 1);
		}
		public void DrawImageEx(ImageList imageList, int index, Rectangle rect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes)
		{
		}
		/// <summary>
		/// Horizontal and vertical lines get their end moved one pixel on so LineTo, which stops
		/// short of the end point, still draws it. When both points are equal only y2 grows, which
		/// gives a one-pixel vertical segment.
		/// </summary>
		public virtual void DrawLine(int x1, int y1, int x2, int y2)
		{
			BinaryConverter.MoveToEx(hdc, x1, y1, IntPtr.Zero);
			if (x1 == x2)
			{
				y2++;
			}
			if (y1 == y2)
			{
				x2++;
			}
			BinaryConverter.LineTo(hdc, x2, y2);
		}
		/// <summary>
		/// The pen is made for this one call and must be deselected before DeleteObject, hence the
		/// order of the last three steps.
		/// </summary>
		public virtual void DrawDashedLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style)
		{
			IntPtr linePen = BinaryConverter.CreatePen(ToPenStyle(style), width, BinaryConverter.ToColorRef(color));
			IntPtr hObject = BinaryConverter.SelectObject(hdc, linePen);
			DrawLine(x1, y1, x2, y2);
			BinaryConverter.SelectObject(hdc, hObject);
			BinaryConverter.DeleteObject(linePen);
		}
		/// <summary>
		/// Sets every second pixel from the start up to, but not including, the end. Nothing is
		/// drawn for diagonal lines, or when the end lies before the start.
		/// </summary>
		public virtual void DrawSolidLine(int x1, int y1, int x2, int y2, Color color)
		{
			int offset = 0;
			if (x1 == x2)
			{
				while (offset < y2 - y1)
				{
					BinaryConverter.SetPixel(hdc, x1, offset + y1, color);
					offset += 2;
				}
				return;
			}
			if (y1 == y2)
			{
				while (offset < x2 - x1)
				{
					BinaryConverter.SetPixel(hdc, offset + x1, y1, color);
					offset += 2;
				}
			}
		}
		public virtual void DrawBorder3D(ref Rectangle rect, Border3DStyle style, Border3DSide sides, int flags)
		{
			BinaryConverter.DrawEdge(hdc, ref rect, ToEdgeStyle(style), ToEdgeFlags(sides) | flags);
		}
		public void DrawBorder3D(ref Rectangle rect, Border3DStyle style, Border3DSide sides)
		{
			DrawBorder3D(ref rect, style, sides, 0);
		}
		/// <summary>
		/// Worked case: Left 13, Right 40 and Bottom 20 give left 12 and right 42, so 15 points,
		/// rounded up to the 4 + 3k form as 16. X runs 12, 14 … 42 and Y cycles 17, 19, 21, which
		/// gives the zigzag drawn below.
		/// </summary>
		public virtual void DrawErrorUnderline(Rectangle rect, Color color)
		{
			int left = rect.Left - rect.Left % 6;
			int remainder = rect.Right % 6;
			int right = (remainder != 0) ? (rect.Right + (6 - remainder)) : rect.Right;
			// Subtraction binds tighter than the shift, so this is half the span: one point every
			// two pixels.
			int count = right - left >> 1;
			if (count < 4)
			{
				count = 4;
			}
			else
			{
				remainder = (count - 4) / 3;
				if ((count - 4) % 3 != 0)
				{
					remainder++;
				}
				count = 4 + remainder * 3;
			}
			Point[] points = new Point[count];
			int i;
			for (i = 0; i < count; i++)
			{
				points[i].X = left + i * 2;
				points[i].Y = rect.Bottom - 1;
				switch (i % 3)
				{
				case 0:
					points[i].Y -= 2;
					continue;
				case 2:
					break;
				default:
					continue;
				}
				points[i].Y += 2;
			}
			IntPtr linePen = BinaryConverter.CreatePen(0, 1, BinaryConverter.ToColorRef(color));
			IntPtr hObject = BinaryConverter.SelectObject(hdc, linePen);
			BinaryConverter.Polyline(hdc, points, count);
			BinaryConverter.SelectObject(hdc, hObject);
			BinaryConverter.DeleteObject(linePen);
		}
		/// <summary>
		/// Draws a closed polygon filled with the brush for color and outlined with a new one-pixel
		/// pen. Both previous objects are reselected and the pen deleted, but the back color stays
		/// set to color.
		/// </summary>
		public virtual void DrawPolyline(Point[] points, Color color)
		{
			if (points == null)
			{
				return;
			}
			SetBackColor(color);
			IntPtr hObject = BinaryConverter.SelectObject(hdc, brushHandle);
			IntPtr linePen = BinaryConverter.CreatePen(0, 1, BinaryConverter.ToColorRef(color));
			IntPtr hObject2 = BinaryConverter.SelectObject(hdc, linePen);
			BinaryConverter.Polygon(hdc, points, points.Length);
			BinaryConverter.SelectObject(hdc, hObject);
			BinaryConverter.SelectObject(hdc, hObject2);
			BinaryConverter.DeleteObject(linePen);
		}
		public void DrawText(string text, int length, int x, int y)
		{
			DrawTextInternal(text, length, new Rectangle(x, y, 0, 0), x, y, false, false, -1);
		}
		public void DrawText(string text, int length, int x, int y, bool clipped, bool opaque)
		{
			DrawTextInternal(text, length, new Rectangle(x, y, 0, 0), x, y, clipped, opaque, -1);
		}
		public void DrawText(string text, int length, Rectangle rect)
		{
			DrawTextInternal(text, length, rect, rect.Left, rect.Top, false, false, -1);
		}
		public void DrawText(string text, int length, Rectangle rect, bool clipped, bool opaque)
		{
			DrawTextInternal(text, length, rect, rect.Left, rect.Top, clipped, opaque, -1);
		}
		public void DrawText(string text, int length, Rectangle rect, bool clipped, bool opaque, int charWidth)
		{
			DrawTextInternal(text, length, rect, rect.Left, rect.Top, clipped, opaque, charWidth);
		}
		public void DrawText(string text, int length, Rectangle rect, int x, int y, bool clipped, bool opaque)
		{
			DrawTextInternal(text, length, rect, x, y, clipped, opaque, -1);
		}
		/// <summary>
		/// A length below zero means the whole text. With a positive charWidth each character gets
		/// that same advance from the shared array, e.g. charWidth 8 on "abc" gives [8,8,8] or a
		/// longer cached array.
		/// </summary>
		public virtual void DrawTextInternal(string text, int length, Rectangle rect, int x, int y, bool clipped, bool opaque, int charWidth)
		{
			if (text == null)
			{
				return;
			}
			BinaryConverter.ExtTextOut(hdc, rect, x, y, (clipped ? 4 : 0) | (opaque ? 2 : 0), text, length, (charWidth > 0) ? GetCachedArray((length < 0) ? text.Length : length, charWidth) : null);
		}
		/// <summary>
		/// A length of -1 draws the whole text, otherwise only its first length characters. The
		/// rectangle is a copy, so whatever the native call writes into it stays local.
		/// </summary>
		public virtual void DrawTextWithFormat(string text, int length, Rectangle rect)
		{
			if (text == null)
			{
				return;
			}
			string drawnText = (length == -1) ? text : text.Substring(0, length);
			BinaryConverter.DrawText(hdc, drawnText, drawnText.Length, ref rect, drawTextFlags);
		}
		public virtual void IntersectClipRect(int x, int y, int width, int height)
		{
			BinaryConverter.IntersectClipRect(hdc, x, y, x + width, y + height);
		}
		public virtual void ExcludeClipRect(int x, int y, int width, int height)
		{
			BinaryConverter.ExcludeClipRect(hdc, x, y, x + width, y + height);
		}
		public void IntersectClipRect(Rectangle rect)
		{
			IntersectClipRect(rect.Left, rect.Top, rect.Width, rect.Height);
		}
		public void ExcludeClipRect(Rectangle rect)
		{
			ExcludeClipRect(rect.Left, rect.Top, rect.Width, rect.Height);
		}
		/// <summary>
		/// The returned region belongs to the caller and should be handed to RestoreClipRegion,
		/// which selects it back and deletes it.
		/// </summary>
		public virtual IntPtr SaveClipRegion(Rectangle rect)
		{
			IntPtr region = BinaryConverter.CreateRectRgn(rect);
			BinaryConverter.GetClipRgn(hdc, region);
			return region;
		}
		public virtual void RestoreClipRegion(IntPtr region)
		{
			BinaryConverter.SelectClipRgn(hdc, region);
			BinaryConverter.DeleteObject(region);
		}
		public IntPtr GetDeviceContext()
		{
			return hdc;
		}
	}
}
