/*
 * Replaces the MRU editor's dropdown with a FindReplacePopupMRUForm, whose SetMruFilter override
 * does nothing.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
namespace Devart.Shell
{
  internal class FindReplaceMRUEdit : MRUEdit
  {
    protected override PopupBaseForm CreatePopupForm()
    {
      return (PopupBaseForm)new FindReplacePopupMRUForm((ComboBoxEdit) this);
    }
  }
}
