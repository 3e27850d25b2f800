using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Asks which installed database provider a document that has no connection is for (054's
  /// document factory, when several providers' editors can open a file): a list of the providers
  /// by their display names, OK and Cancel.
  /// </summary>
  public static class ProviderSelectionDialog
  {
    /// <summary>The provider chosen; null when the dialog is cancelled or no provider is installed.</summary>
    public static IDatabaseProvider GetProvider()
    {
      IDatabaseProviderService providers = ServiceManager.GetService<IDatabaseProviderService>();
      if (providers == null || providers.Count == 0)
        return null;
      using (Form form = new Form())
      using (ListBox list = new ListBox())
      using (Button ok = new Button())
      using (Button cancel = new Button())
      {
        form.Text = Application.ProductName;
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.StartPosition = FormStartPosition.CenterParent;
        form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
        form.ClientSize = new System.Drawing.Size(300, 220);
        list.SetBounds(8, 8, 284, 170);
        list.DisplayMember = "DisplayName";
        for (int i = 0; i < providers.Count; i++)
          list.Items.Add(providers[i]);
        list.SelectedIndex = 0;
        ok.Text = "OK";
        ok.DialogResult = DialogResult.OK;
        ok.SetBounds(136, 186, 75, 25);
        cancel.Text = "Cancel";
        cancel.DialogResult = DialogResult.Cancel;
        cancel.SetBounds(217, 186, 75, 25);
        form.Controls.AddRange(new Control[] { list, ok, cancel });
        form.AcceptButton = ok;
        form.CancelButton = cancel;
        if (form.ShowDialog(ServiceManager.MainWindow) != DialogResult.OK)
          return null;
        return (IDatabaseProvider)list.SelectedItem;
      }
    }
  }
}
