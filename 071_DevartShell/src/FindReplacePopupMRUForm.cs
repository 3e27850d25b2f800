/*
 * Uses the standard DevExpress MRU popup, but overrides SetMruFilter with an empty body, so typed
 * text applies no filtering.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
namespace Devart.Shell
{
  internal class FindReplacePopupMRUForm : PopupMRUForm
  {
    public FindReplacePopupMRUForm(ComboBoxEdit ownerEdit) : base(ownerEdit)
    {
    }
    public override void SetMruFilter(string text)
    {
    }
  }
}
