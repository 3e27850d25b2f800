/*
 * Adds the drawing surface, cell bounds and selection and focus state, set as public fields, to
 * the cell arguments for painting.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.RichStrictCompletion
{
	internal class ContentPaintArgs : ContentArgs
	{
		public ContentPaintArgs(qoXq owner) : base(owner)
		{
		}

		public Graphics Graphics;

		public Rectangle Bounds;

		public bool Selected;

		public bool Focused;
	}
}
