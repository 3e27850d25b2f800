using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A one-line text editor whose button drops down a multi-line memo of its text (the schema export page's archive
  /// comment): the memo opens with the edit value, and OK takes the memo's text as the new edit value.
  /// </summary>
  public class MemoPopupEdit : PopupContainerEdit
  {
    private readonly MemoEdit memo;

    public MemoPopupEdit()
    {
      memo = new MemoEdit();
      memo.Dock = DockStyle.Fill;
      PopupContainerControl popupControl = new PopupContainerControl();
      popupControl.Height = 120;
      popupControl.Controls.Add(memo);
      Properties.PopupControl = popupControl;
      Popup += OnPopup;
      CloseUp += OnCloseUp;
    }

    private void OnPopup(object sender, EventArgs e)
    {
      memo.Text = EditValue as string ?? string.Empty;
    }

    private void OnCloseUp(object sender, CloseUpEventArgs e)
    {
      if (e.AcceptValue)
        e.Value = memo.Text;
    }
  }
}
