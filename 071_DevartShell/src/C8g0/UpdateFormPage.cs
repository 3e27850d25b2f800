/*
 * The base for the update dialog pages: it fills its parent, with 16 pixels of padding on every
 * side except the top.
 */
using Devart.Shell.Controls;
using System.Windows.Forms;

namespace C8g0 {
	internal class UpdateFormPage : ScalableControl {
		public UpdateFormPage() {
			base.Margin = System.Windows.Forms.Padding.Empty;
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			base.Padding = new System.Windows.Forms.Padding(16, 0, 16, 16);
		}
	}
}
