/*
 * Draws a completion list cell as a run of colored text pieces taken from the row's item, passing
 * each piece through an optional word formatter. Paint draws each formatted piece in its own color
 * and moves the left edge right by the piece's measured width. A selected row can be drawn in one
 * color instead.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.RichStrictCompletion
{
	internal class ColoredTextContent : ColumnContent
	{
		private Color selectedColor;

		private Font font;

		private bool useSelectedColor;

		private ICodeFormatter codeFormatter;

		private string wordFormat;

		/// <summary>
		/// Only this constructor turns on single-color drawing for selected rows.
		/// </summary>
		public ColoredTextContent(Color selectedColor, Font font, ICodeFormatter codeFormatter, string wordFormat) : this(font, codeFormatter, wordFormat)
		{
			this.selectedColor = selectedColor;
			this.useSelectedColor = true;
		}

		public ColoredTextContent(Font font, ICodeFormatter codeFormatter, string wordFormat)
		{
			this.font = font;
			this.useSelectedColor = false;
			this.codeFormatter = codeFormatter;
			this.wordFormat = wordFormat;
		}

		private TextColor[] GetTextColors(ContentArgs args)
		{
			return args.Owner.View.u9FY<TextColor[]>(args.Row.Item, args.Column);
		}

		private string GetText(ContentArgs args)
		{
			StringBuilder stringBuilder = new StringBuilder();
			TextColor[] array = this.GetTextColors(args);
			for (int i = 0; i < array.Length; i++)
			{
				stringBuilder.Append(array[i].Text);
			}
			return stringBuilder.ToString();
		}

		private Size MeasureText(Graphics graphics, string text)
		{
			return PaintUtils.MeasureText(graphics, text, this.font);
		}

		/// <summary>
		/// Measures the joined text without formatting, while Paint measures formatted text, so the
		/// two widths can differ when a word format applies.
		/// </summary>
		public override int MeasureWidth(Graphics graphics, ContentArgs args)
		{
			return this.MeasureText(graphics, this.GetText(args)).Width;
		}

		public override void Paint(ContentPaintArgs args)
		{
			qoXq owner = args.Owner;
			string text = this.GetFormattedText(args);
			Size size = this.MeasureText(args.Graphics, text);
			Point point = base.GetCenteredLocation(args.Bounds, size.Width, size.Height);
			// The box keeps the cell's full width and bottom but starts at the centered top, so
			// text is vertically centered and left aligned.
			Rectangle bounds = Rectangle.FromLTRB(args.Bounds.Left, point.Y, args.Bounds.Right, args.Bounds.Bottom);
			// Single-color drawing needs a selected row, a true result from the owner's JoB1 and
			// the constructor that takes a selected color.
			if (args.Selected && owner.JoB1() && this.useSelectedColor)
			{
				PaintUtils.DrawString(args.Graphics, text, this.font, bounds, this.selectedColor, TextFormatFlags.EndEllipsis);
				return;
			}
			foreach (TextColor textColor in this.GetTextColors(args))
			{
				text = this.FormatText(textColor.Text);
				PaintUtils.DrawString(args.Graphics, text, this.font, bounds, textColor.ForeColor, TextFormatFlags.EndEllipsis);
				int width = this.MeasureText(args.Graphics, text).Width;
				// Example: in a box 100 pixels wide, a piece 30 pixels wide leaves a box 30 pixels
				// further right and 70 wide for the next piece.
				bounds = new Rectangle(bounds.X + width, bounds.Y, bounds.Width - width, bounds.Height);
			}
		}

		private string GetFormattedText(ContentArgs args)
		{
			string text = this.GetText(args);
			return this.FormatText(text);
		}

		/// <summary>
		/// Returns the text unchanged when there is no formatter or the format is null or empty.
		/// </summary>
		private string FormatText(string text)
		{
			if (this.codeFormatter == null || string.IsNullOrEmpty(this.wordFormat))
			{
				return text;
			}
			return this.codeFormatter.FormatWord(text, this.wordFormat);
		}
	}
}
