/*
 * Static GDI+ painting helpers for command items, toolbar buttons, separators, grip dots and
 * control backgrounds, with the look chosen by VisualStyle. DrawCommand and DrawButton paint in a
 * fixed order: background, then image and text, then border, so the border lies over everything
 * else. DrawCommandImageAndText measures the text and compares image plus text with the room along
 * the layout axis. From that it chooses image only, tightly packed, or evenly spaced placement
 * through ImageRectangle and TextRectangle. A static constructor loads three bitmaps into static
 * fields, and CheckMarkSize reads one of them; every other member works only on its arguments.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace SF
{
	/// <summary>
	/// All drawing members are static and act on the Graphics they receive; the only shared state
	/// is the three images assigned once in the static constructor.
	/// </summary>
	internal class CommandPainter
	{
		/// <summary>
		/// Set in the static constructor; CheckMarkSize returns the size given by its nYV().
		/// </summary>
		private static ANW checkMarkImage;

		/// <summary>
		/// Assigned once in the static constructor together with the other two images.
		/// </summary>
		private static ANW radioCheckMarkImage;

		private static ANW subMenuMarkImage;

		/// <summary>
		/// Draw the complete visual appearance of a menu command.
		/// </summary>
		public static void DrawCommand(Graphics graphics, VisualStyle style, LayoutDirection direction, Rectangle bounds, ItemState state, bool enabled, TextEdge textEdge, Font font, Color textColor, Color backColor, string text, ANW image, ImageAttributes imageAttributes, Color pressedStart, Color pressedEnd, Color hotStart, Color hotEnd, Color checkedStart, Color checkedEnd, Color borderColor, ButtonStyle buttonStyle, bool pushed, bool imageFlag, bool showBorder, StringAlignment alignment, StringAlignment lineAlignment)
		{
			// Background first, then content, then border, so the border is painted on top of the
			// fill and the image. The pushed flag is passed on as isChecked, which in the
			// Office2007 styles keeps normal-state text in textColor.
			DrawCommandBack(graphics, style, direction, bounds, state, backColor, pressedStart, pressedEnd, hotStart, hotEnd, checkedStart, checkedEnd, borderColor, buttonStyle, pushed);
			DrawCommandImageAndText(graphics, style, direction, bounds, state, enabled, textEdge, font, textColor, backColor, text, image, imageAttributes, imageFlag, alignment, lineAlignment, pushed);
			DrawCommandBorder(graphics, style, direction, bounds, state, backColor, pressedStart, pressedEnd, hotStart, hotEnd, checkedStart, checkedEnd, borderColor, buttonStyle, pushed, showBorder);
		}

		/// <summary>
		/// Draw the background of a menu command.
		/// </summary>
		public static void DrawCommandBack(Graphics graphics, VisualStyle style, LayoutDirection direction, Rectangle bounds, ItemState state, Color backColor, Color pressedStart, Color pressedEnd, Color hotStart, Color hotEnd, Color checkedStart, Color checkedEnd, Color borderColor, ButtonStyle buttonStyle, bool pushed)
		{
			switch (style)
			{
			case VisualStyle.Plain:
				// `&` binds tighter than `&&`, so this reads (toggle and pushed) and Normal. Only
				// a pushed toggle at rest gets the 50% hatch of backColor and its lighter shade;
				// hot or pressed toggles fall through to the solid fill.
				if (buttonStyle == ButtonStyle.ToggleButton & pushed && state == ItemState.Normal)
				{
					using (HatchBrush hatchBrush = new HatchBrush(HatchStyle.Percent50, backColor, ControlPaint.Light(backColor)))
					{
						graphics.FillRectangle(hatchBrush, bounds);
					}
				}
				else
				{
					using (SolidBrush solidBrush = new SolidBrush(backColor))
					{
						graphics.FillRectangle(solidBrush, bounds);
					}
				}
				break;
			case VisualStyle.Office2003:
			case VisualStyle.IDE2005:
			{
				// An angle of 90 makes the gradient run top to bottom for horizontal layout; 0
				// makes it run left to right for vertical layout.
				float angle = (direction == LayoutDirection.Horizontal) ? 90 : 0;
				// Empty bounds are skipped because a LinearGradientBrush cannot be built from a
				// rectangle with zero width or height.
				if (bounds.Width <= 0 || bounds.Height <= 0)
				{
					break;
				}
				// A pushed toggle at rest shows the checked gradient, and while hot, pressed or
				// open it shows the pressed gradient.
				if (buttonStyle == ButtonStyle.ToggleButton & pushed)
				{
					switch (state)
					{
					case ItemState.Normal:
						using (Brush brush = new LinearGradientBrush(bounds, checkedStart, checkedEnd, angle))
						{
							graphics.FillRectangle(brush, bounds);
						}
						break;
					case ItemState.HotTrack:
					case ItemState.Pressed:
					case ItemState.Open:
						using (Brush brush = new LinearGradientBrush(bounds, pressedStart, pressedEnd, angle))
						{
							graphics.FillRectangle(brush, bounds);
						}
						break;
					}
				}
				else
				{
					// For ordinary buttons the Normal state paints nothing, so whatever is already
					// under the item stays visible.
					switch (state)
					{
					case ItemState.HotTrack:
					case ItemState.Open:
						using (Brush brush = new LinearGradientBrush(bounds, hotStart, hotEnd, angle))
						{
							graphics.FillRectangle(brush, bounds);
						}
						break;
					case ItemState.Pressed:
						using (Brush brush = new LinearGradientBrush(bounds, pressedStart, pressedEnd, angle))
						{
							graphics.FillRectangle(brush, bounds);
						}
						break;
					}
				}
				break;
			}
			case VisualStyle.Office2007Blue:
			case VisualStyle.Office2007Silver:
			case VisualStyle.Office2007Black:
			case VisualStyle.Office2007Seven:
				// Same empty-size guard as above before handing the fill to Office2007Renderer.
				if (bounds.Width > 0 && bounds.Height > 0)
				{
					Office2007Renderer.DrawButtonCommandBack(graphics, style, direction, bounds, state, buttonStyle, pushed, true);
				}
				break;
			}
		}

		/// <summary>
		/// Draw the image and text of a menu command.
		/// </summary>
		public static void DrawCommandImageAndText(Graphics graphics, VisualStyle style, LayoutDirection direction, Rectangle bounds, ItemState state, bool enabled, TextEdge textEdge, Font font, Color textColor, Color backColor, string text, ANW image, ImageAttributes imageAttributes, bool imageFlag, StringAlignment alignment, StringAlignment lineAlignment, bool isChecked)
		{
			// With no usable image, the text gets the whole bounds; with an image but no text, the
			// image is centred in the whole bounds.
			if (image == null || image.Image == null)
			{
				DrawCommandText(graphics, style, direction, state, enabled, bounds, font, textColor, backColor, alignment, lineAlignment, text, isChecked);
				return;
			}
			if (text == null || text.Length == 0)
			{
				DrawCommandImage(graphics, style, state, enabled, bounds, backColor, image, imageAttributes, imageFlag);
				return;
			}
			// TextSize adds one pixel to each truncated dimension, so the layout test below errs
			// on the side of needing more room.
			Size textSize = TextSize(graphics, font, text);
			int available = 0;
			int required = 0;
			int imageLength = 0;
			Size imageSize;
			// available is the length of bounds along the axis where image and text sit side by
			// side, required is image plus text along that axis, and imageLength is the image
			// alone. In vertical layout the text runs vertically, so its width is measured against
			// bounds.Height. For example, vertical with TextEdge.Left gives available = Height and
			// required = image height + text width.
			if (direction == LayoutDirection.Horizontal)
			{
				switch (textEdge)
				{
				case TextEdge.Left:
				case TextEdge.Right:
					available = bounds.Width;
					imageSize = image.iYZ(style);
					required = imageSize.Width + textSize.Width;
					imageSize = image.iYZ(style);
					imageLength = imageSize.Width;
					break;
				case TextEdge.Top:
				case TextEdge.Bottom:
					available = bounds.Height;
					imageSize = image.iYZ(style);
					required = imageSize.Height + textSize.Height;
					imageSize = image.iYZ(style);
					imageLength = imageSize.Height;
					break;
				}
			}
			else
			{
				switch (textEdge)
				{
				case TextEdge.Left:
				case TextEdge.Right:
					available = bounds.Height;
					imageSize = image.iYZ(style);
					required = imageSize.Height + textSize.Width;
					imageSize = image.iYZ(style);
					imageLength = imageSize.Height;
					break;
				case TextEdge.Top:
				case TextEdge.Bottom:
					available = bounds.Width;
					imageSize = image.iYZ(style);
					required = imageSize.Width + textSize.Height;
					imageSize = image.iYZ(style);
					imageLength = imageSize.Width;
					break;
				}
			}
			// If the bounds are no longer than the image, only the image is drawn and the text is
			// dropped.
			if (available <= imageLength)
			{
				DrawCommandImage(graphics, style, state, enabled, bounds, backColor, image, imageAttributes, imageFlag);
				return;
			}
			// The image fits but there is no spare room, so both are packed with no gap and the
			// text takes the remainder. NoWrap and ellipsis trimming in DrawCommandText shorten it
			// if needed.
			if (available <= required)
			{
				Rectangle imageRect = ImageRectangle(bounds, image.iYZ(style), textEdge, direction, 0);
				DrawCommandImage(graphics, style, state, enabled, imageRect, backColor, image, imageAttributes, imageFlag);
				Rectangle textRect = TextRectangle(bounds, imageRect, textEdge, direction, 0);
				DrawCommandText(graphics, style, direction, state, enabled, textRect, font, textColor, backColor, alignment, lineAlignment, text, isChecked);
				return;
			}
			// Spare room is split into thirds: one before the image, one between image and text,
			// one after the text. Example with TextEdge.Right, bounds at x 0 width 100, image 20,
			// text 50: gap = 30/3 = 10, image spans 10..30, and text starts at 40 with width
			// 100-30-20 = 50.
			int gap = (available - required) / 3;
			Rectangle imageRect2 = ImageRectangle(bounds, image.iYZ(style), textEdge, direction, gap);
			DrawCommandImage(graphics, style, state, enabled, imageRect2, backColor, image, imageAttributes, imageFlag);
			Rectangle textRect2 = TextRectangle(bounds, imageRect2, textEdge, direction, gap);
			DrawCommandText(graphics, style, direction, state, enabled, textRect2, font, textColor, backColor, alignment, lineAlignment, text, isChecked);
		}

		/// <summary>
		/// Draw the border of a menu command.
		/// </summary>
		public static void DrawCommandBorder(Graphics graphics, VisualStyle style, LayoutDirection direction, Rectangle bounds, ItemState state, Color backColor, Color pressedStart, Color pressedEnd, Color hotStart, Color hotEnd, Color checkedStart, Color checkedEnd, Color borderColor, ButtonStyle buttonStyle, bool pushed, bool showBorder)
		{
			// Width and height are reduced by one because DrawRectangle and the edge lines draw on
			// X+Width and Y+Height; without this the right and bottom lines would fall one pixel
			// outside bounds.
			Rectangle rect = new Rectangle(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
			switch (style)
			{
			case VisualStyle.Plain:
				// A pushed toggle always looks sunken in Plain style, whatever its state.
				if (buttonStyle == ButtonStyle.ToggleButton & pushed)
				{
					DrawSunkenBorder(graphics, rect, backColor);
					return;
				}
				switch (state)
				{
				case ItemState.Normal:
					if (showBorder)
					{
						// The resting border is drawn only on request, in a mid tone made by
						// lightening the darkened back color.
						ControlPaint.DrawBorder(graphics, rect, ControlPaint.Light(ControlPaint.Dark(backColor)), ButtonBorderStyle.Solid);
					}
					break;
				case ItemState.HotTrack:
				case ItemState.Open:
					DrawRaisedBorder(graphics, rect, backColor);
					break;
				case ItemState.Pressed:
					DrawSunkenBorder(graphics, rect, backColor);
					break;
				}
				break;
			case VisualStyle.Office2003:
			case VisualStyle.IDE2005:
				// A pushed toggle gets a borderColor frame in every state.
				if (buttonStyle == ButtonStyle.ToggleButton & pushed)
				{
					using (Pen pen = new Pen(borderColor))
					{
						graphics.DrawRectangle(pen, rect);
					}
					break;
				}
				switch (state)
				{
				case ItemState.Normal:
					if (showBorder)
					{
						using (Pen pen = new Pen(ControlPaint.Light(ControlPaint.Dark(backColor))))
						{
							graphics.DrawRectangle(pen, rect);
						}
					}
					break;
				case ItemState.HotTrack:
				case ItemState.Pressed:
				case ItemState.Open:
					using (Pen pen = new Pen(borderColor))
					{
						graphics.DrawRectangle(pen, rect);
					}
					break;
				}
				break;
			case VisualStyle.Office2007Blue:
			case VisualStyle.Office2007Silver:
			case VisualStyle.Office2007Black:
			case VisualStyle.Office2007Seven:
				// Office2007 styles add a border only for a resting push button with showBorder
				// set, and they pass the full bounds rather than the shrunken rectangle.
				if (showBorder && buttonStyle == ButtonStyle.PushButton && state == ItemState.Normal)
				{
					Office2007Renderer.DrawButtonBorder(graphics, style, bounds);
				}
				break;
			}
		}

		/// <summary>
		/// Draw the text of a menu command.
		/// </summary>
		public static void DrawCommandText(Graphics graphics, VisualStyle style, LayoutDirection direction, ItemState state, bool enabled, Rectangle bounds, Font font, Color textColor, Color backColor, StringAlignment alignment, StringAlignment lineAlignment, string text, bool isChecked)
		{
			// NoWrap with EllipsisCharacter keeps the text on one line and ends it with an
			// ellipsis when it is too long. HotkeyPrefix.Show turns "&x" into an underlined x.
			using (StringFormat stringFormat = new StringFormat())
			{
				stringFormat.FormatFlags = StringFormatFlags.NoWrap;
				stringFormat.Alignment = alignment;
				stringFormat.LineAlignment = lineAlignment;
				stringFormat.Trimming = StringTrimming.EllipsisCharacter;
				stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				if (direction == LayoutDirection.Vertical)
				{
					stringFormat.FormatFlags |= StringFormatFlags.DirectionVertical;
				}
				if (enabled)
				{
					Color color;
					switch (style)
					{
					case VisualStyle.Office2007Blue:
					case VisualStyle.Office2007Silver:
					case VisualStyle.Office2007Black:
					case VisualStyle.Office2007Seven:
						// In Office2007 styles, resting unchecked text ignores textColor and takes
						// the inactive tab text color from the color table; hot, pressed, open or
						// checked text uses textColor.
						if (state == ItemState.Normal && !isChecked)
						{
							color = Office2007ColorTable.TabInactiveTextColor(style, Crownwood.DotNetMagic.Controls.OfficeStyle.Light);
						}
						else
						{
							color = textColor;
						}
						break;
					default:
						color = textColor;
						break;
					}
					// Plain pressed text moves one pixel down and right, matching the one-pixel
					// shift of a pressed image in DrawCommandImage. bounds is a struct parameter,
					// so the caller's rectangle is not changed.
					if (style == VisualStyle.Plain && state == ItemState.Pressed)
					{
						bounds.Offset(1, 1);
					}
					using (SolidBrush solidBrush = new SolidBrush(color))
					{
						graphics.DrawString(text, font, solidBrush, bounds, stringFormat);
					}
					return;
				}
				// Disabled text in Plain is drawn twice: a white copy shifted one pixel down and
				// right, then GrayText on top, giving an etched look. The other listed styles draw
				// GrayText only.
				switch (style)
				{
				case VisualStyle.Plain:
				{
					Rectangle shadowBounds = bounds;
					shadowBounds.Offset(1, 1);
					graphics.DrawString(text, font, Brushes.White, shadowBounds, stringFormat);
					using (SolidBrush solidBrush = new SolidBrush(SystemColors.GrayText))
					{
						graphics.DrawString(text, font, solidBrush, bounds, stringFormat);
					}
					break;
				}
				case VisualStyle.Office2003:
				case VisualStyle.IDE2005:
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
				case VisualStyle.Office2007Seven:
					using (SolidBrush solidBrush = new SolidBrush(SystemColors.GrayText))
					{
						graphics.DrawString(text, font, solidBrush, bounds, stringFormat);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Draw the image of a menu command.
		/// </summary>
		public static void DrawCommandImage(Graphics graphics, VisualStyle style, ItemState state, bool enabled, Rectangle bounds, Color backColor, ANW image, ImageAttributes imageAttributes, bool imageFlag)
		{
			// Every branch sizes the image with image.nYV(), not with the size of the Image object
			// actually drawn.
			switch (style)
			{
			case VisualStyle.Plain:
				// Disabled Plain draws the WYO() image shifted one pixel down and right, then the
				// FYf(backColor) image at the unshifted position on top.
				if (!enabled)
				{
					Rectangle shadowBounds = new Rectangle(bounds.Left + 1, bounds.Top + 1, bounds.Width - 1, bounds.Height - 1);
					DrawImage(graphics, shadowBounds, image.nYV(), image.WYO(), imageAttributes);
					DrawImage(graphics, bounds, image.nYV(), image.FYf(backColor), imageAttributes);
					return;
				}
				switch (state)
				{
				case ItemState.Normal:
				case ItemState.HotTrack:
				case ItemState.Open:
					DrawImage(graphics, bounds, image.nYV(), image.Image, imageAttributes);
					break;
				case ItemState.Pressed:
				{
					// The pressed image moves one pixel down and right. Width and height shrink by
					// one so the right and bottom edges stay inside bounds.
					Rectangle pressedBounds = new Rectangle(bounds.Left + 1, bounds.Top + 1, bounds.Width - 1, bounds.Height - 1);
					DrawImage(graphics, pressedBounds, image.nYV(), image.Image, imageAttributes);
					break;
				}
				}
				break;
			case VisualStyle.Office2003:
			case VisualStyle.IDE2005:
			case VisualStyle.Office2007Blue:
			case VisualStyle.Office2007Silver:
			case VisualStyle.Office2007Black:
			case VisualStyle.Office2007Seven:
				// These styles use only the FYf(backColor) image when disabled, with no shifted
				// copy underneath.
				if (!enabled)
				{
					DrawImage(graphics, bounds, image.nYV(), image.FYf(backColor), imageAttributes);
					return;
				}
				DrawImage(graphics, bounds, image.nYV(), image.Image, imageAttributes);
				break;
			}
		}

		/// <summary>
		/// Draw an image.
		/// </summary>
		public static void DrawImage(Graphics graphics, Rectangle bounds, Size imageSize, Image image, ImageAttributes imageAttributes)
		{
			// A null image draws nothing.
			if (image != null)
			{
				// Centring offsets are rounded half away from zero. Example: bounds 21 wide and
				// image 16 gives 2.5, which rounds to 3. A negative offset means the image is
				// larger on that axis and is handled below.
				int offsetX = (int)Math.Round((decimal)(bounds.Width - imageSize.Width) / 2, MidpointRounding.AwayFromZero);
				int offsetY = (int)Math.Round((decimal)(bounds.Height - imageSize.Height) / 2, MidpointRounding.AwayFromZero);
				// When the image fits on both axes it is drawn at its given size, centred, copying
				// that many source pixels from the top-left.
				if (bounds.Width >= imageSize.Width && bounds.Height >= imageSize.Height)
				{
					Rectangle rect = new Rectangle(bounds.Left + offsetX, bounds.Top + offsetY, imageSize.Width, imageSize.Height);
					if (imageAttributes != null)
					{
						graphics.DrawImage(image, rect, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, imageAttributes);
						return;
					}
					graphics.DrawImage(image, rect, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel);
					return;
				}
				else
				{
					// For each axis where the image is too big, the destination is pinned to the
					// bounds edge and cut to the bounds length, while an axis that fits keeps its
					// centred offset. Example: bounds 16x40 with image 24x16 gives x offset 0,
					// width 16, and y offset 12. The source rectangle is the whole image.Size, so
					// the full image is scaled into the smaller destination rather than cropped.
					int excessWidth = imageSize.Width - bounds.Width;
					int excessHeight = imageSize.Height - bounds.Height;
					if (excessWidth > 0)
					{
						offsetX = 0;
						imageSize.Width = bounds.Width;
					}
					if (excessHeight > 0)
					{
						offsetY = 0;
						imageSize.Height = bounds.Height;
					}
					Rectangle rect2 = new Rectangle(bounds.Left + offsetX, bounds.Top + offsetY, imageSize.Width, imageSize.Height);
					if (imageAttributes != null)
					{
						graphics.DrawImage(image, rect2, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel, imageAttributes);
						return;
					}
					graphics.DrawImage(image, rect2, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel);
				}
			}
		}

		/// <summary>
		/// Draw the complete visual appearance of a toolbar button.
		/// </summary>
		public static void DrawButton(Graphics graphics, VisualStyle style, LayoutDirection direction, Rectangle bounds, ItemState state, bool enabled, TextEdge textEdge, Font font, Color textColor, Color backColor, string text, ANW image, Color pressedColor, Color hotColor, Color extraColor, Color borderColor, Color openColor, Color openBorderColor, OmitEdge omitEdge)
		{
			// Toolbar buttons reuse the command image and text layout with no image attributes,
			// centred text, and isChecked false.
			DrawButtonBack(graphics, style, direction, bounds, state, backColor, pressedColor, hotColor, extraColor, borderColor, openColor);
			DrawCommandImageAndText(graphics, style, direction, bounds, state, enabled, textEdge, font, textColor, backColor, text, image, null, false, StringAlignment.Center, StringAlignment.Center, false);
			DrawButtonBorder(graphics, style, direction, bounds, state, backColor, pressedColor, hotColor, extraColor, borderColor, openBorderColor, omitEdge);
		}

		/// <summary>
		/// Draw the background of a toolbar button.
		/// </summary>
		public static void DrawButtonBack(Graphics graphics, VisualStyle style, LayoutDirection direction, Rectangle bounds, ItemState state, Color backColor, Color pressedColor, Color hotColor, Color extraColor, Color borderColor, Color openColor)
		{
			// Only Plain, IDE2005 and Office2003 fill a background here; Office2007 values paint
			// nothing.
			switch (style)
			{
			case VisualStyle.Plain:
				using (SolidBrush solidBrush = new SolidBrush(backColor))
				{
					graphics.FillRectangle(solidBrush, bounds);
				}
				break;
			case VisualStyle.IDE2005:
			case VisualStyle.Office2003:
			{
				Color fillColor;
				// Each state has its own solid color. A state outside these four returns without
				// painting.
				switch (state)
				{
				case ItemState.Normal:
					fillColor = backColor;
					break;
				case ItemState.HotTrack:
					fillColor = hotColor;
					break;
				case ItemState.Pressed:
					fillColor = pressedColor;
					break;
				case ItemState.Open:
					fillColor = openColor;
					break;
				default:
					return;
				}
				using (SolidBrush solidBrush = new SolidBrush(fillColor))
				{
					graphics.FillRectangle(solidBrush, bounds);
				}
				break;
			}
			}
		}

		/// <summary>
		/// Draw the border of a toolbar button.
		/// </summary>
		public static void DrawButtonBorder(Graphics graphics, VisualStyle style, LayoutDirection direction, Rectangle bounds, ItemState state, Color backColor, Color pressedColor, Color hotColor, Color extraColor, Color borderColor, Color openBorderColor, OmitEdge omitEdge)
		{
			// Shrunk by one pixel for the same edge-drawing reason as in DrawCommandBorder.
			Rectangle rect = new Rectangle(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
			switch (style)
			{
			// A resting Plain button has no border, and an open one looks sunken like a pressed
			// one.
			case VisualStyle.Plain:
				switch (state)
				{
				case ItemState.HotTrack:
					DrawRaisedBorder(graphics, rect, backColor);
					break;
				case ItemState.Pressed:
				case ItemState.Open:
					DrawSunkenBorder(graphics, rect, backColor);
					break;
				}
				break;
			case VisualStyle.IDE2005:
			case VisualStyle.Office2003:
				switch (state)
				{
				case ItemState.HotTrack:
				case ItemState.Pressed:
					using (Pen pen = new Pen(borderColor))
					{
						graphics.DrawRectangle(pen, rect);
					}
					break;
				case ItemState.Open:
					// An open button with OmitEdge.None gets a full frame. Otherwise each side is
					// drawn with a separate line unless it is the edge named by omitEdge, so that
					// one side stays open.
					if (omitEdge == OmitEdge.None)
					{
						using (Pen pen2 = new Pen(openBorderColor))
						{
							graphics.DrawRectangle(pen2, rect);
						}
						break;
					}
					using (Pen pen3 = new Pen(openBorderColor))
					{
						if (omitEdge != OmitEdge.Top)
						{
							graphics.DrawLine(pen3, rect.Left, rect.Top, rect.Right, rect.Top);
						}
						if (omitEdge != OmitEdge.Bottom)
						{
							graphics.DrawLine(pen3, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
						}
						if (omitEdge != OmitEdge.Left)
						{
							graphics.DrawLine(pen3, rect.Left, rect.Top, rect.Left, rect.Bottom);
						}
						if (omitEdge != OmitEdge.Right)
						{
							graphics.DrawLine(pen3, rect.Right, rect.Top, rect.Right, rect.Bottom);
						}
					}
					break;
				}
				break;
			}
		}

		/// <summary>
		/// Calculate the spacing used by a menu command.
		/// </summary>
		public static void DrawMenuCommand(Graphics graphics, VisualStyle style, Rectangle bounds, ItemState state, bool enabled, Font font, string text, Shortcut shortcut, bool isChecked, bool showCheck, bool isRadioCheck, bool isSubMenu, Size imageSize, ANW image, Color textColor, Color backColor, Color hotColor, Color hotTextColor, Color disabledColor, Color borderColor, Color imageBackStart, Color imageBackEnd)
		{
			int width = 0;
			if (showCheck)
			{
				width = CheckMarkSize().Width;
				width += ImageGap() * 2;
			}
			if (imageSize.Width > 0)
			{
				width += imageSize.Width;
			}
			else
			{
				width = CheckMarkSize().Width;
			}
			width += ImageGap() * 2;
		}

		/// <summary>
		/// Draw a stretch separator.
		/// </summary>
		public static void DrawSeparator(Graphics graphics, VisualStyle style, LayoutDirection direction, Rectangle bounds, Color darkColor, Color lightColor)
		{
			// A Horizontal layout draws a vertical line centred across the width, and a Vertical
			// layout draws a horizontal one. Styles other than the three listed draw nothing.
			switch (style)
			{
			case VisualStyle.Plain:
				using (Pen darkPen = new Pen(darkColor))
				{
					using (Pen lightPen = new Pen(lightColor))
					{
						if (direction == LayoutDirection.Horizontal)
						{
							// Plain uses a dark line and a light line one pixel to its right (or
							// below), both inset 2 pixels at the start and 3 at the end.
							int x = bounds.Left + (bounds.Width - 2) / 2;
							graphics.DrawLine(darkPen, x, bounds.Top + 2, x, bounds.Bottom - 3);
							graphics.DrawLine(lightPen, x + 1, bounds.Top + 2, x + 1, bounds.Bottom - 3);
							return;
						}
						int y = bounds.Top + (bounds.Height - 2) / 2;
						graphics.DrawLine(darkPen, bounds.Left + 2, y, bounds.Right - 3, y);
						graphics.DrawLine(lightPen, bounds.Left + 2, y + 1, bounds.Right - 3, y + 1);
					}
				}
				break;
			case VisualStyle.IDE2005:
				using (Pen darkPen = new Pen(darkColor))
				{
					if (direction == LayoutDirection.Horizontal)
					{
						int x = bounds.Left + (bounds.Width - 2) / 2;
						// The inset is a tenth of the length. Example: height 24 gives inset 2, so
						// the line runs from Top+2 to Bottom-4.
						int inset = bounds.Height / 10;
						graphics.DrawLine(darkPen, x, bounds.Top + inset, x, bounds.Bottom - inset - 2);
						return;
					}
					int y = bounds.Top + (bounds.Height - 2) / 2;
					int inset2 = bounds.Width / 10;
					graphics.DrawLine(darkPen, bounds.Left + inset2, y, bounds.Right - inset2 - 2, y);
				}
				break;
			case VisualStyle.Office2003:
				using (Pen darkPen = new Pen(darkColor))
				{
					using (Pen lightPen = new Pen(lightColor))
					{
						if (direction == LayoutDirection.Horizontal)
						{
							int x = bounds.Left + (bounds.Width - 2) / 2;
							int inset = bounds.Height / 10;
							graphics.DrawLine(darkPen, x, bounds.Top + inset, x, bounds.Bottom - inset - 2);
							// The light line sits one pixel right of the dark one and is moved one
							// pixel further along at both ends, so the pair looks offset
							// diagonally.
							graphics.DrawLine(lightPen, x + 1, bounds.Top + inset + 1, x + 1, bounds.Bottom - inset - 1);
							return;
						}
						int y = bounds.Top + (bounds.Height - 2) / 2;
						int inset2 = bounds.Width / 10;
						graphics.DrawLine(darkPen, bounds.Left + inset2, y, bounds.Right - inset2 - 2, y);
						graphics.DrawLine(lightPen, bounds.Left + inset2 + 1, y + 1, bounds.Right - inset2 - 1, y + 1);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Draw a raised 3d border using the correct system colors.
		/// </summary>
		public static void DrawRaisedBorder(Graphics graphics, Rectangle rect, Color baseColor)
		{
			// Light on the left and top, dark on the right and bottom gives a raised look;
			// DrawSunkenBorder swaps the two pens. rect is expected to be already shrunk by one,
			// because lines are drawn on rect.Right and rect.Bottom.
			using (Pen lightPen = new Pen(ControlPaint.LightLight(baseColor)))
			{
				using (Pen darkPen = new Pen(ControlPaint.Dark(baseColor)))
				{
					graphics.DrawLine(lightPen, rect.Left, rect.Bottom, rect.Left, rect.Top);
					graphics.DrawLine(lightPen, rect.Left, rect.Top, rect.Right, rect.Top);
					graphics.DrawLine(darkPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
					graphics.DrawLine(darkPen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
				}
			}
		}

		/// <summary>
		/// Draws a row of dots centered in a rectangle.
		/// </summary>
		public static void DrawGripDots(Graphics graphics, VisualStyle style, Rectangle bounds, Color dotColor, Color shadowColor, bool vertical)
		{
			// Without the vertical flag the dots form a horizontal row. At least 3 pixels of
			// height are needed for one 2-pixel dot plus its 1-pixel-offset shadow.
			if (!vertical)
			{
				if (bounds.Height < 3)
				{
					return;
				}
				int count = 0;
				int space = bounds.Width;
				space -= 8;
				// Spare space of 3 or more adds one dot and takes off 3 more, so a width of
				// 11 gives one dot, while a width of 8 or less ends at zero or fewer dots and
				// returns.
				if (space >= 3)
				{
					count++;
					space -= 3;
				}
				// After the first dot, each further dot needs 4 pixels. Example: width 20 leaves
				// 12, which gives one dot and 9 left, then 9/4 = 2 more for 3 dots. Their total
				// length is 3+2*4 = 11, so the row starts at (20-11)/2 = 4 and dots fall at 4, 8
				// and 12.
				int extra = space / 4;
				count += extra;
				if (count <= 0)
				{
					return;
				}
				int dotY = (bounds.Height - 3) / 2;
				int totalLength = 3 + (count - 1) * 4;
				int dotX = (bounds.Width - totalLength) / 2;
				using (SolidBrush dotBrush = new SolidBrush(dotColor))
				{
					using (SolidBrush shadowBrush = new SolidBrush(shadowColor))
					{
						for (int index = 0; index < count; index++)
						{
							// The shadow is drawn first, one pixel down and right, so the dot
							// covers most of it and only an L-shaped edge of shadow shows.
							graphics.FillRectangle(shadowBrush, bounds.X + dotX + 1, bounds.Y + dotY + 1, 2, 2);
							graphics.FillRectangle(dotBrush, bounds.X + dotX, bounds.Y + dotY, 2, 2);
							dotX += 4;
						}
						return;
					}
				}
			}
			// The vertical case uses the same count and centring rules along the height, with the
			// dots placed in a column centred across the width.
			if (bounds.Width < 3)
			{
				return;
			}
			int verticalCount = 0;
			int verticalSpace = bounds.Height;
			verticalSpace -= 8;
			if (verticalSpace >= 3)
			{
				verticalCount++;
				verticalSpace -= 3;
			}
			int verticalExtra = verticalSpace / 4;
			verticalCount += verticalExtra;
			if (verticalCount <= 0)
			{
				return;
			}
			int columnX = (bounds.Width - 3) / 2;
			int verticalLength = 3 + (verticalCount - 1) * 4;
			int rowY = (bounds.Height - verticalLength) / 2;
			using (SolidBrush dotBrush2 = new SolidBrush(dotColor))
			{
				using (SolidBrush shadowBrush2 = new SolidBrush(shadowColor))
				{
					for (int index2 = 0; index2 < verticalCount; index2++)
					{
						graphics.FillRectangle(shadowBrush2, bounds.X + columnX + 1, bounds.Y + rowY + 1, 2, 2);
						graphics.FillRectangle(dotBrush2, bounds.X + columnX, bounds.Y + rowY, 2, 2);
						rowY += 4;
					}
				}
			}
		}

		/// <summary>
		/// Draw the Office 2007 background for a control.
		/// </summary>
		public static void DrawStyleBackground(Graphics graphics, Control control, VisualStyle style, Rectangle bounds)
		{
			// Only the Office2007 values paint anything here; other styles leave the area
			// untouched.
			switch (style)
			{
			case VisualStyle.Office2007Blue:
			case VisualStyle.Office2007Silver:
			case VisualStyle.Office2007Black:
			case VisualStyle.Office2007Seven:
				Office2007Renderer.DrawButtonBackground(graphics, style, bounds);
				break;
			}
		}

		/// <summary>
		/// Draw theme aware background for a control.
		/// </summary>
		public static void DrawControlBackground(Graphics graphics, Control control, Color backColor, Color gradientEnd, Color gradientStart, bool useGradient)
		{
			// The overload fills the control's whole client area.
			DrawControlBackground(graphics, control, backColor, gradientEnd, gradientStart, useGradient, control.ClientRectangle);
		}

		/// <summary>
		/// Draw theme aware background for a control using an overridden client rectangle.
		/// </summary>
		public static void DrawControlBackground(Graphics graphics, Control control, Color backColor, Color gradientEnd, Color gradientStart, bool useGradient, Rectangle bounds)
		{
			// The gradient brush is given the form's size, placed so that its origin is the form's
			// client origin in this control's coordinates. Controls on the same form therefore
			// show slices of one continuous left-to-right gradient. Example: a control at (50,30)
			// in the form gets a brush rectangle at (-50,-30). The signature lists gradientEnd
			// before gradientStart, but the brush runs from gradientStart to gradientEnd.
			if (useGradient)
			{
				Form form = control.FindForm();
				Rectangle screenRect = control.RectangleToScreen(control.ClientRectangle);
				Rectangle rect;
				if (form != null)
				{
					rect = form.RectangleToClient(screenRect);
					rect.Size = form.Size;
				}
				else
				{
					// Without a form, the gradient spans only the control's own client rectangle.
					rect = control.ClientRectangle;
				}
				rect.X = -rect.X;
				rect.Y = -rect.Y;
				// A form or control with no area is skipped because the gradient brush cannot be
				// built from an empty rectangle.
				if (rect.Width > 0 && rect.Height > 0)
				{
					using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rect, gradientStart, gradientEnd, 0f))
					{
						graphics.FillRectangle(linearGradientBrush, bounds);
					}
				}
			}
			else
			{
				using (SolidBrush solidBrush = new SolidBrush(backColor))
				{
					graphics.FillRectangle(solidBrush, bounds);
				}
			}
		}

		/// <summary>
		/// Draw a sunken 3d border using the correct system colors.
		/// </summary>
		public static void DrawSunkenBorder(Graphics graphics, Rectangle rect, Color baseColor)
		{
			using (Pen lightPen = new Pen(ControlPaint.LightLight(baseColor)))
			{
				using (Pen darkPen = new Pen(ControlPaint.Dark(baseColor)))
				{
					graphics.DrawLine(darkPen, rect.Left, rect.Bottom, rect.Left, rect.Top);
					graphics.DrawLine(darkPen, rect.Left, rect.Top, rect.Right, rect.Top);
					graphics.DrawLine(lightPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
					graphics.DrawLine(lightPen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
				}
			}
		}

		/// <summary>
		/// Supply a default background color.
		/// </summary>
		public static Color GetBackColor(Color baseColor, bool useSystem)
		{
			// In system mode the Highlight color is kept as it is and any other color is lightened
			// with ControlPaint. Otherwise the result comes from cSv.VNs with white and 130.
			if (useSystem)
			{
				if (baseColor == SystemColors.Highlight)
				{
					return SystemColors.Highlight;
				}
				return ControlPaint.Light(baseColor);
			}
			return cSv.VNs(baseColor, Color.White, 130);
		}

		/// <summary>
		/// Supply a lighter background color.
		/// </summary>
		public static Color GetLightBackColor(Color baseColor, bool useSystem)
		{
			// Same scheme as GetBackColor, but Highlight maps to Window, other colors go through
			// LightLight, and VNs uses 70.
			if (useSystem)
			{
				if (baseColor == SystemColors.Highlight)
				{
					return SystemColors.Window;
				}
				return ControlPaint.LightLight(baseColor);
			}
			return cSv.VNs(baseColor, Color.White, 70);
		}

		/// <summary>
		/// Supply a lighter background color blended with another color.
		/// </summary>
		public static Color GetBlendedBackColor(Color baseColor, Color blendColor, bool useSystem)
		{
			// System mode gives the same result as GetLightBackColor and ignores blendColor.
			// Otherwise that light color is passed with blendColor and 128 to cSv.VNs.
			if (useSystem)
			{
				if (baseColor == SystemColors.Highlight)
				{
					return SystemColors.Window;
				}
				return ControlPaint.LightLight(baseColor);
			}
			return cSv.VNs(GetLightBackColor(baseColor, useSystem), blendColor, 128);
		}

		/// <summary>
		/// Supply a default border color.
		/// </summary>
		public static Color GetBorderColor(Color baseColor, bool useSystem)
		{
			// This and the next four color getters return baseColor unchanged and ignore
			// useSystem.
			return baseColor;
		}

		/// <summary>
		/// Supply a default border color.
		/// </summary>
		public static Color GetDefaultBorderColor(Color baseColor, bool useSystem)
		{
			return baseColor;
		}

		/// <summary>
		/// Supply the highlight item color.
		/// </summary>
		public static Color GetHighlightColor(Color baseColor, bool useSystem)
		{
			return baseColor;
		}

		/// <summary>
		/// Supply the open item color.
		/// </summary>
		public static Color GetOpenColor(Color baseColor, bool useSystem)
		{
			return baseColor;
		}

		/// <summary>
		/// Supply the pressed item color.
		/// </summary>
		public static Color GetPressedColor(Color baseColor, bool useSystem)
		{
			return baseColor;
		}

		/// <summary>
		/// Supply the text color for a disabled item.
		/// </summary>
		public static Color GetDisabledTextColor(Color baseColor, bool useSystem)
		{
			// Both disabled-text getters ignore useSystem and return the ControlPaint dark or
			// light shade.
			return ControlPaint.Dark(baseColor);
		}

		/// <summary>
		/// Supply the light text color for a disabled item.
		/// </summary>
		public static Color GetDisabledTextLightColor(Color baseColor, bool useSystem)
		{
			return ControlPaint.Light(baseColor);
		}

		/// <summary>
		/// Supply the separator color.
		/// </summary>
		public static Color GetSeparatorColor(Color baseColor)
		{
			// Defaults to the non-system path.
			return GetSeparatorColor(baseColor, false);
		}

		/// <summary>
		/// Supply the separator color.
		/// </summary>
		public static Color GetSeparatorColor(Color baseColor, bool useSystem)
		{
			if (useSystem)
			{
				return baseColor;
			}
			// Non-system separators come from cSv.VNs with white and 200; system mode keeps
			// baseColor.
			return cSv.VNs(baseColor, Color.White, 200);
		}

		/// <summary>
		/// Supply a darker color.
		/// </summary>
		public static Color GetDarkColor(Color baseColor, bool useSystem)
		{
			// Only the system Control color gets special handling, mapping to ControlDark; every
			// other case uses ControlPaint.Dark.
			if (useSystem)
			{
				if (baseColor == SystemColors.Control)
				{
					return SystemColors.ControlDark;
				}
				return ControlPaint.Dark(baseColor);
			}
			return ControlPaint.Dark(baseColor);
		}

		/// <summary>
		/// Gets the size of a string.
		/// </summary>
		public static Size TextSize(Graphics graphics, Font font, string text)
		{
			// The float size is truncated and one is added. For example, 42.3 and 42.0 both become
			// 43.
			SizeF sizeF = graphics.MeasureString(text, font);
			return new Size((int)sizeF.Width + 1, (int)sizeF.Height + 1);
		}

		/// <summary>
		/// Measure a string.
		/// </summary>
		public static Size MeasureText(Graphics graphics, Font font, string text)
		{
			// A very large layout rectangle keeps the text from wrapping or clipping while one
			// character range covering the whole string is measured. A null text throws on
			// text.Length.
			RectangleF layoutRect = new RectangleF(0f, 0f, 9999f, 9999f);
			CharacterRange[] characterRanges = new CharacterRange[]
			{
				new CharacterRange(0, text.Length)
			};
			using (StringFormat stringFormat = new StringFormat())
			{
				stringFormat.SetMeasurableCharacterRanges(characterRanges);
				layoutRect = graphics.MeasureCharacterRanges(text, font, layoutRect, stringFormat)[0].GetBounds(graphics);
			}
			// The width is the measured right edge plus one, so any leading offset is included.
			// The height comes from the font's line spacing, not from the measured region.
			return new Size((int)(layoutRect.Right + 1f), (int)font.GetHeight());
		}

		/// <summary>
		/// Size of the check mark image.
		/// </summary>
		public static Size CheckMarkSize()
		{
			// Depends on the bitmap loaded in the static constructor, which runs before any static
			// member is used.
			return checkMarkImage.nYV();
		}

		/// <summary>
		/// Gap placed around a menu image.
		/// </summary>
		public static int ImageGap()
		{
			// A fixed 2-pixel gap, counted on both sides of the check and image columns in
			// DrawMenuCommand.
			return 2;
		}

		/// <summary>
		/// Calculate the position of the image using the supplied settings.
		/// </summary>
		private static Rectangle ImageRectangle(Rectangle bounds, Size imageSize, TextEdge textEdge, LayoutDirection direction, int gap)
		{
			// In vertical layout the text edge is turned a quarter turn (Left→Top, Right→Bottom,
			// Top→Right, Bottom→Left) to match vertical text. TextRectangle applies the same
			// mapping so that the image and text still end up on opposite sides.
			if (direction == LayoutDirection.Vertical)
			{
				switch (textEdge)
				{
				case TextEdge.Left:
					textEdge = TextEdge.Top;
					break;
				case TextEdge.Right:
					textEdge = TextEdge.Bottom;
					break;
				case TextEdge.Top:
					textEdge = TextEdge.Right;
					break;
				case TextEdge.Bottom:
					textEdge = TextEdge.Left;
					break;
				}
			}
			// The image goes on the side opposite the text edge, gap pixels in from that side and
			// centred across the other axis. For example, text on the Left puts the image gap
			// pixels in from the right. The default branch covers TextEdge.Right.
			switch (textEdge)
			{
			case TextEdge.Left:
			{
				int offsetY = (bounds.Height - imageSize.Height) / 2;
				return new Rectangle(bounds.Right - imageSize.Width - gap, bounds.Top + offsetY, imageSize.Width, imageSize.Height);
			}
			case TextEdge.Top:
			{
				int offsetX = (bounds.Width - imageSize.Width) / 2;
				return new Rectangle(bounds.Left + offsetX, bounds.Bottom - imageSize.Height - gap, imageSize.Width, imageSize.Height);
			}
			case TextEdge.Bottom:
			{
				int offsetX2 = (bounds.Width - imageSize.Width) / 2;
				return new Rectangle(bounds.Left + offsetX2, bounds.Top + gap, imageSize.Width, imageSize.Height);
			}
			default:
			{
				int offsetY2 = (bounds.Height - imageSize.Height) / 2;
				return new Rectangle(bounds.Left + gap, bounds.Top + offsetY2, imageSize.Width, imageSize.Height);
			}
			}
		}

		/// <summary>
		/// Calculate the position of the text using the supplied settings.
		/// </summary>
		private static Rectangle TextRectangle(Rectangle bounds, Rectangle imageRect, TextEdge textEdge, LayoutDirection direction, int gap)
		{
			if (direction == LayoutDirection.Vertical)
			{
				switch (textEdge)
				{
				case TextEdge.Left:
					textEdge = TextEdge.Top;
					break;
				case TextEdge.Right:
					textEdge = TextEdge.Bottom;
					break;
				case TextEdge.Top:
					textEdge = TextEdge.Right;
					break;
				case TextEdge.Bottom:
					textEdge = TextEdge.Left;
					break;
				}
			}
			// The text fills the span between the text-side edge of bounds and the image, minus a
			// gap at each end. With gap 0 it touches the image directly.
			switch (textEdge)
			{
			case TextEdge.Left:
				return new Rectangle(bounds.Left + gap, bounds.Top, imageRect.Left - bounds.Left - gap * 2, bounds.Height);
			case TextEdge.Top:
				return new Rectangle(bounds.Left, bounds.Top + gap, bounds.Width, imageRect.Top - bounds.Top - gap * 2);
			case TextEdge.Bottom:
				return new Rectangle(bounds.Left, imageRect.Bottom + gap, bounds.Width, bounds.Bottom - imageRect.Bottom - gap * 2);
			default:
				return new Rectangle(imageRect.Right + gap, bounds.Top, bounds.Right - imageRect.Right - gap * 2, bounds.Height);
			}
		}

		static CommandPainter()
		{
			// Each bitmap is loaded from an embedded resource by its full name, with Point(0, 0)
			// passed to ResourceHelper.LoadBitmap, and is then wrapped in an ANW stored in the
			// matching static field.
			Bitmap checkMark = ResourceHelper.LoadBitmap(typeof(CommandPainter), "Devart.SytaTor.UI.Crownwood.DotNetMagic.Resources.MenuCheckMark.bmp", new Point(0, 0));
			Bitmap radioCheckMark = ResourceHelper.LoadBitmap(typeof(CommandPainter), "Devart.SytaTor.UI.Crownwood.DotNetMagic.Resources.MenuRadioCheckMark.bmp", new Point(0, 0));
			Bitmap subMenuMark = ResourceHelper.LoadBitmap(typeof(CommandPainter), "Devart.SytaTor.UI.Crownwood.DotNetMagic.Resources.MenuSubMenuMark.bmp", new Point(0, 0));
			checkMarkImage = new ANW(checkMark);
			radioCheckMarkImage = new ANW(radioCheckMark);
			subMenuMarkImage = new ANW(subMenuMark);
		}
	}
}
