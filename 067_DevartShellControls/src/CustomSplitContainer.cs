/*
 * Keeps a split container's splitter at a fixed fraction of its size while it resizes. A non-zero
 * SplitRatio turns this on, and any splitter move that the resize code did not make turns it off.
 */
using DevExpress.XtraEditors;
using System;
using System.Runtime.CompilerServices;
namespace Devart.Shell.Controls
{
	public class CustomSplitContainer : SplitContainerControl
	{
		/// <summary>
		/// True only while OnSizeChanged sets the splitter itself. A position change made during
		/// that time does not count as a user move.
		/// </summary>
		private bool _isResizing;
		public float SplitRatio { get; set; }
		protected override void OnSplitterPositionChanged()
		{
			if (!_isResizing)
			{
				// A zero ratio means the position is not kept proportional. It stays zero until
				// code assigns a ratio again.
				this.SplitRatio = 0f;
			}
			base.OnSplitterPositionChanged();
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (this.SplitRatio == 0f)
			{
				return;
			}
			this._isResizing = true;
			try
			{
				// The ratio is applied to the width when the container is Horizontal and to the
				// height otherwise. For example, a width of 800 and a ratio of 0.25 give a
				// position of 200.
				base.SplitterPosition = (int)Math.Round((double)((float)(base.Horizontal ? base.ClientSize.Width : base.ClientSize.Height) * this.SplitRatio));
			}
			finally
			{
				this._isResizing = false;
			}
		}
	}
}
