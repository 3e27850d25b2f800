/*
 * Adds the pointer location and button, both fixed at construction, to the cell arguments for
 * ColumnContent mouse handlers.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.RichStrictCompletion
{
	internal class ContentMouseArgs : ContentArgs
	{
		public ContentMouseArgs(qoXq owner, Point location, MouseButtons button) : base(owner)
		{
			this.location = location;
			this.button = button;
		}

		public Point Location
		{
			get
			{
				return this.location;
			}
		}

		public MouseButtons Button
		{
			get
			{
				return this.button;
			}
		}

		private Point location;

		private MouseButtons button;
	}
}
