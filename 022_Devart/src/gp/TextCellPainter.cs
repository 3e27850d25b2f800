/*
 * Draws one string read from the tree view for the row item and column, centred vertically,
 * left-aligned and passed the EndEllipsis flag. The string may first go through a code formatter
 * that highlights a word, and its colour depends on whether the row is selected in a tree whose
 * kJU() is true.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Windows.Forms;
using Devart.SytaTor.CodeDom;

namespace gp
{
	internal class TextCellPainter : CellPainter
	{
		public TextCellPainter(Color styleInUseColor, Color styleNotInUseColor, Font font, ICodeFormatter uofCodeFormatting, string highlight)
		{
			this.styleInUseColor = styleInUseColor;
			this.styleNotInUseColor = styleNotInUseColor;
			this.font = font;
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
			// An empty measured size skips drawing altogether.
			if (!size.IsEmpty)
			{
				Point point = this.GetCenteredLocation(args.GetBounds(), size.Width, size.Height);
				Rectangle rectangle = Rectangle.FromLTRB(args.GetBounds().Left, point.Y, args.GetBounds().Right, args.GetBounds().Bottom);
				// Selected rows in a tree where kJU() is true use styleNotInUseColor; all other
				// rows use styleInUseColor.
				Color foreColor = (args.IsSelected() && tree.kJU()) ? this.styleNotInUseColor : this.styleInUseColor;
				PaintUtils.DrawString(args.GetGraphics(), text, this.font, rectangle, foreColor, TextFormatFlags.EndEllipsis);
			}
		}

		private string GetText(CellArgs args)
		{
			string text = args.GetTree().View.GetValue<string>(args.GetRow().Item, args.GetColumn());
			// Formatting needs a formatter, a non-empty highlight and an Item whose
			// IsFormattingAllowed is true; GetWidth and Paint both read text here, so the measured
			// and drawn strings match.
			if (this.codeFormatter != null && !string.IsNullOrEmpty(this.highlight) && args.GetRow().Item.IsFormattingAllowed)
			{
				return this.codeFormatter.FormatWord(text, this.highlight);
			}
			return text;
		}

		private Size MeasureText(Graphics graphics, string text)
		{
			return PaintUtils.MeasureText(graphics, text, this.font);
		}

		private readonly Color styleInUseColor;
		private readonly Color styleNotInUseColor;
		private readonly Font font;
		private readonly ICodeFormatter codeFormatter;
		private readonly string highlight;
	}
}
