/*
 * Gives a popup container editor a popup form with OK and Cancel buttons. The edit's
 * CreatePopupForm returns that form, whose constructor turns on the OK button, sets the OK/Cancel
 * close style and the localized captions, and SetupButtons sets the style again after the base
 * setup.
 */
using System.Windows.Forms;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors.Popup;

internal class OkCancelPopupForm : DevExpress.XtraEditors.Popup.PopupContainerForm
{
    // Methods
    public OkCancelPopupForm(DevExpress.XtraEditors.PopupContainerEdit ownerEdit)
        : base(ownerEdit)
    {
        fShowOkButton = true;
        fCloseButtonStyle = BlobCloseButtonStyle.OkCancel;
        OkButton.Text = GlossaryRes.OkButton;
        CloseButton.Text = GlossaryRes.CancelButtonText;
    }

    protected override void SetupButtons()
    {
        base.SetupButtons();
        fCloseButtonStyle = BlobCloseButtonStyle.OkCancel;
    }
}

internal class OkCancelPopupEdit : DevExpress.XtraEditors.PopupContainerEdit
{
    // Methods
    protected override PopupBaseForm CreatePopupForm()
    {
        return new OkCancelPopupForm(this);
    }
}
