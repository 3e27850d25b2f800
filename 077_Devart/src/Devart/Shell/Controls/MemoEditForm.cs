/*
 * Popup form for editing multi-line text, with OK and Cancel captions taken from resources. OK is
 * disabled each time the popup opens and is enabled once the memo text changes. The result is the
 * text of the popup control's memo.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using System;

namespace Devart.Shell.Controls
{
	internal class MemoEditForm : PopupContainerForm
	{
		public MemoEditForm(PopupContainerEdit ownerEdit)
			: base(ownerEdit)
		{
			fShowOkButton = true;
			OkButton.Text = GlossaryRes.OkButton;
			CloseButton.Text = GlossaryRes.CancelButtonText;
			// Sets a minimum width of 200 pixels; a height of zero leaves the height
			// unconstrained.
			MinimumSize = new System.Drawing.Size(200, 0);
			((MemoPopupEdit)ownerEdit).FindMemoEdit().TextChanged += MemoEditTextChanged;
		}
		public override object ResultValue
		{
			get { return ((MemoEditPopupContainer)PopupControl).MemoEdit.Text; }
		}
		public override void ShowPopupForm()
		{
			// This reset happens on every show, so only an edit made after opening enables OK.
			OkButton.Enabled = false;
			base.ShowPopupForm();
		}
		protected override void SetupButtons()
		{
			base.SetupButtons();
			fCloseButtonStyle = BlobCloseButtonStyle.Caption;
		}
		void MemoEditTextChanged(object sender, EventArgs e)
		{
			OkButton.Enabled = true;
		}
	}
}
