/*
 * Draws a cell whose text arrives from the tree view as an array of TextColor segments, each in
 * its own colour, optionally passed through a code formatter that highlights a word. A selected
 * row in a tree where kJU() is true is drawn in one colour when the four-argument constructor
 * supplied that colour. Width is measured on the formatted concatenation of all segments, while
 * painting formats and measures segment by segment.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using System.Text;
using Devart.SytaTor.CodeDom;

namespace gp
{
	internal class ColoredTextCellPainter : CellPainter
	{
		/// <summary>
		/// The three-argument constructor runs first, so the useStyleInUseColor = false it sets is
		/// overwritten with true here.
		/// </summary>
		public ColoredTextCellPainter(Color styleInUseColor, Font font, ICodeFormatter uofCodeFormatting, string highlight) : this(font, uofCodeFormatting, highlight)
		{
			this.styleInUseColor = styleInUseColor;
			this.useStyleInUseColor = true;
		}

		public ColoredTextCellPainter(Font font, ICodeFormatter uofCodeFormatting, string highlight)
		{
			this.font = font;
			this.useStyleInUseColor = false;
			this.codeFormatter = uofCodeFormatting;
			this.highlight = highlight;
		}

		public override int GetWidth(Graphics graphics, CellArgs args)
		{
			string text = this.GetText(args);
			return this.MeasureText(graphics, text).Width;
		}

		public override void Paint(CellPaintArgs args)
		{
			KVr tree = args.GetTree();
			string text = this.GetText(args);
			Size size = this.MeasureText(args.GetGraphics(), text);
			Point point = this.GetCenteredLocation(args.GetBounds(), size.Width, size.Height);
			// Text is centred vertically only: the rectangle keeps the cell's full left-to-right
			// span and runs from the centred top down to the bottom.
			Rectangle rectangle = Rectangle.FromLTRB(args.GetBounds().Left, point.Y, args.GetBounds().Right, args.GetBounds().Bottom);
			if (args.IsSelected() && tree.kJU() && this.useStyleInUseColor)
			{
				PaintUtils.DrawString(args.GetGraphics(), text, this.font, rectangle, this.styleInUseColor, TextFormatFlags.EndEllipsis);
				return;
			}
			foreach (TextColor textColor in this.GetTextColors(args))
			{
				text = this.FormatText(textColor.Text);
				PaintUtils.DrawString(args.GetGraphics(), text, this.font, rectangle, textColor.ForeColor, TextFormatFlags.EndEllipsis);
				int width = this.MeasureText(args.GetGraphics(), text).Width;
				// Each segment starts where the previous one ended: a 100-pixel rectangle after a
				// 30-pixel segment becomes one starting 30 pixels to the right and 70 wide.
				rectangle = new Rectangle(rectangle.X + width, rectangle.Y, rectangle.Width - width, rectangle.Height);
			}
		}

		private TextColor[] GetTextColors(CellArgs args)
		{
			return args.GetTree().View.GetValue<TextColor[]>(args.GetRow().Item, args.GetColumn());
		}

		private string GetRawText(CellArgs args)
		{
			StringBuilder stringBuilder = new StringBuilder();
			TextColor[] array = this.GetTextColors(args);
			for (int i = 0; i < array.Length; i++)
			{
				TextColor textColor = array[i];
				stringBuilder.Append(textColor.Text);
			}
			return stringBuilder.ToString();
		}

		private string GetText(CellArgs args)
		{
			string text = this.GetRawText(args);
			return this.FormatText(text);
		}

		private string FormatText(string text)
		{
			// Formatting needs both a formatter and a non-empty highlight; otherwise the text
			// passes through unchanged.
			if (this.codeFormatter == null || string.IsNullOrEmpty(this.highlight))
			{
				return text;
			}
			return this.codeFormatter.FormatWord(text, this.highlight);
		}

		private Size MeasureText(Graphics graphics, string text)
		{
			return PaintUtils.MeasureText(graphics, text, this.font);
		}

		private readonly Color styleInUseColor;
		private readonly Font font;
		private readonly bool useStyleInUseColor;
		private readonly ICodeFormatter codeFormatter;
		private readonly string highlight;
	}
}
