using System;
using Devart.Shell.Images;
using DevExpress.XtraEditors;
using DevExpress.Utils;

namespace Devart.Shell.UI {
	/// <summary>
	/// Represents the Label control with tool-tip for Help UI.
	/// </summary>
	public class InfoLabelControl : LabelControl {
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="InfoLabelControl"/> class.
		/// </summary>
		public InfoLabelControl()
			: base() {
			this.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.RightCenter;
			InitImages();
		}
		#endregion

		#region Protected methods
		/// <inheritdoc />
		protected override void OnLookAndFeelChanged(object sender, EventArgs e) {
			// Images are loaded again on a theme change so the icon follows the new look.
			InitImages();
			base.OnLookAndFeelChanged(sender, e);
		}
		/// <inheritdoc />
		protected override ToolTipControlInfo GetToolTipInfo(System.Drawing.Point point) {
			// The tooltip shows only while the pointer is over the information image, not over the
			// text.
			if (!ViewInfo.ImageBounds.Contains(point)) {
				return null;
			}
			return base.GetToolTipInfo(point);
		}
		#endregion

		#region Private methods
		void InitImages() {
			Appearance.Image = Common.XamlImage.Load(ShellImages.Information_12);
			AppearanceHovered.Image = Common.XamlImage.Load(ShellImages.InformationHover_12);
		}
		#endregion
	}
}
