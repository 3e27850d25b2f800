/*
 * Popup container form that takes its close-button text from GlossaryRes and sets the close-button
 * style to Caption. It reports that the popup control should not take focus and supplies
 * CustomPopupFormViewInfo as its view info.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using Devart.Shell;
using fNxCZIsmav0NiCllgQ;
using System.Runtime.CompilerServices;

namespace PopupContainers
{
	internal class CustomPopupContainerForm : PopupContainerForm
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CustomPopupContainerForm(PopupContainerEdit e)
			: base(e)
		{
			this.CloseButton.Text = GlossaryRes.CloseButton;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SetupButtons()
		{
			base.SetupButtons();
			// This runs after base.SetupButtons, so the Caption style is what remains once the
			// base setup has finished.
			this.fCloseButtonStyle = BlobCloseButtonStyle.Caption;
		}

		protected override bool FocusPopupControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override PopupBaseFormViewInfo CreateViewInfo()
		{
			return new CustomPopupFormViewInfo(this);
		}
	}
}
