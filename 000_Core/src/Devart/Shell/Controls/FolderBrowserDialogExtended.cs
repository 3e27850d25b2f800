using System;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The studio's folder picker: a dialog that opens in DirectoryPath and answers the chosen folder there.
  /// </summary>
  public class FolderBrowserDialogExtended : CommonDialog
  {
    /// <summary>The folder the dialog opens in; after OK, the chosen folder.</summary>
    public string DirectoryPath { get; set; }

    public override void Reset()
    {
      DirectoryPath = null;
    }

    protected override bool RunDialog(IntPtr hwndOwner)
    {
      using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = DirectoryPath ?? string.Empty })
      {
        IWin32Window owner = hwndOwner == IntPtr.Zero ? null : Control.FromHandle(hwndOwner);
        if (dialog.ShowDialog(owner) != DialogResult.OK)
          return false;
        DirectoryPath = dialog.SelectedPath;
        return true;
      }
    }
  }
}
