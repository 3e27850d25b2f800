using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A one-line text editor whose button drops down a multi-line memo of its text (MemoEditPopupContainer in the
  /// MemoEditForm popup): the memo opens with the edit value, and OK takes the memo's text as the new edit value.
  /// </summary>
  public class MemoPopupEdit : PopupContainerEdit
  {
    public MemoPopupEdit()
    {
      Properties.PopupControl = new MemoEditPopupContainer();
    }

    internal MemoEdit FindMemoEdit()
    {
      return ((MemoEditPopupContainer)Properties.PopupControl).MemoEdit;
    }

    public override void ShowPopup()
    {
      if (!IsPopupOpen)
        FindMemoEdit().Text = EditValue as string ?? string.Empty;
      base.ShowPopup();
    }

    protected override PopupBaseForm CreatePopupForm()
    {
      return new MemoEditForm(this);
    }
  }
}
