using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using Devart.Shell.Controls;
using Xunit;

namespace Tests
{
  // The schema export's fields: the archive comment is a memo popup edit (077's MemoEditForm over its memo).
  public class SchemaExportTests
  {
    [Fact]
    public void TheCommentPopupOffersOkOnlyAfterAnEditAndOkTakesTheMemoText()
    {
      using (var form = new Form())
      {
        var edit = new MemoPopupEdit();
        form.Controls.Add(edit);
        form.Show();
        edit.EditValue = "nightly";

        edit.ShowPopup();
        var popup = (PopupContainerForm)typeof(PopupBaseEdit).GetProperty("PopupForm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(edit);
        var memo = (MemoEdit)popup.PopupControl.Controls[0];
        Assert.Equal("nightly", memo.Text);
        Assert.False(popup.OkButton.Enabled);
        memo.Text = "nightly\r\nfull backup";
        Assert.True(popup.OkButton.Enabled);
        edit.ClosePopup();
        Assert.Equal("nightly\r\nfull backup", edit.EditValue);

        edit.ShowPopup();
        memo.Text = "dropped";
        edit.CancelPopup();
        Assert.Equal("nightly\r\nfull backup", edit.EditValue);
      }
    }
  }
}
