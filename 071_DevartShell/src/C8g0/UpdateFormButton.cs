/*
 * A dialog button with a minimum width of 96, a slightly larger font, no margin and fixed inner
 * padding.
 */
using Devart.Shell.UI.XtraEditors;

namespace C8g0 {
	internal class UpdateFormButton : DSimpleButton {
		public UpdateFormButton() {
			this.MinimumSize = new System.Drawing.Size(96, 0);
			this.Appearance.FontSizeDelta = 2;
			base.Margin = System.Windows.Forms.Padding.Empty;
			base.Padding = new System.Windows.Forms.Padding(8, 4, 8, 4);
		}
	}
}
