#region Using directives

using System.Drawing;
using System.Windows.Forms;

#endregion
namespace gp
{
	/// <summary>
	/// The method arguments for drawing a cell content
	/// </summary>
	internal class CellPaintArgs : CellArgs
	{
		private CheckState checkState;
		private Rectangle bounds;
		private Graphics graphics;
		private bool mouseOver;
		private bool selected;
		/// <summary>
		/// Cells count as enabled unless the caller turns this off, so a checkbox is only drawn
		/// disabled on request.
		/// </summary>
		private bool enabled=true;

		/// <summary>
		/// Creates a new instance of the <see cref="CellPaintArgs"/> class
		/// </summary>
		public CellPaintArgs(KVr tree)
			: base(tree)
		{

		}

		#region Public properties
		/// <summary>
		/// Gets a value of the cell checkbox.
		/// </summary>
		public CheckState GetCheckState()
		{
			// Defaults to Unchecked until set.
			return this.checkState;
		}
		public void SetCheckState(CheckState value)
		{
			this.checkState = value;
		}

		/// <summary>
		/// All painters centre their content inside these bounds.
		/// </summary>
		public Rectangle GetBounds()
		{
			return this.bounds;
		}
		public void SetBounds(Rectangle value)
		{
			this.bounds = value;
		}

		public bool IsEnabled()
		{
			return this.enabled;
		}
		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}

		/// <summary>
		/// Gets a <see cref="Graphics"/> with which a cell is drawn.
		/// </summary>
		public Graphics GetGraphics()
		{
			return this.graphics;
		}
		public void SetGraphics(Graphics value)
		{
			this.graphics = value;
		}
		public bool IsMouseOver()
		{
			return this.mouseOver;
		}
		public void SetMouseOver(bool value)
		{
			this.mouseOver = value;
		}

		public bool IsSelected()
		{
			return this.selected;
		}
		public void SetSelected(bool value)
		{
			this.selected = value;
		}
		#endregion
	}
}
