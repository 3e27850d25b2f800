/*
 * Keeps the splitter at a fraction of the client size. Each resize with a nonzero SplitRatio
 * repositions the splitter, and any splitter move outside that resize clears SplitRatio, which
 * stops proportional placement.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace Devart.Shell.Controls {
	///<summary>
	/// DevExpress.XtraEditors.SplitContainerControl with keeping the splitter position within resize
	///</summary>
	public class CustomSplitContainer : SplitContainerControl {
		protected override void OnSplitterPositionChanged() {
			if (!__layout)
				SplitRatio = 0f;
			base.OnSplitterPositionChanged();
		}
		
		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			if (SplitRatio == 0f)
				return;
			// The flag stops the move below from zeroing SplitRatio. For example, a ratio of 0.25
			// at width 800 puts the splitter at 200.
			__layout = true;
			try {
				SplitterPosition = (int)Math.Round(Horizontal ? (ClientSize.Width * SplitRatio) : (ClientSize.Height * SplitRatio));
			}
			finally {
				__layout = false;
			}
		}
		
		private bool __layout;

		public float SplitRatio { get; set; }
	}
}
