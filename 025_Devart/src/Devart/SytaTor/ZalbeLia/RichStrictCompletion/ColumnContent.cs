/*
 * Base for one cell of a completion table column: subclasses measure and paint it, and can claim
 * key and mouse input by returning true from the Process methods, which decline by default.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.RichStrictCompletion
{
	internal abstract class ColumnContent
	{
		public abstract int MeasureWidth(Graphics graphics, ContentArgs args);

		public abstract void Paint(ContentPaintArgs args);

		protected Point GetCenteredLocation(Rectangle bounds, int width, int height)
		{
			// The +1 rounds odd leftovers up: a box 10 wide and text 7 wide give an offset of 2.
			int num = (bounds.Width - width + 1) / 2;
			int num2 = (bounds.Height - height + 1) / 2;
			return new Point(bounds.X + num, bounds.Y + num2);
		}

		public virtual bool ProcessKey(Keys key, ContentArgs args)
		{
			return false;
		}

		public virtual bool ProcessMouseDown(ContentMouseArgs args)
		{
			return false;
		}

		public virtual bool ProcessMouseUp(ContentMouseArgs args)
		{
			return false;
		}
	}
}
