/*
 * Pairs a small wrapper for SQL Server encryption algorithm names with the dialog that hosts the
 * encryption presenter. The wrapper maps each of the four accepted names to a display label and
 * converts implicitly back to the name. The dialog sets its size, caption and help keyword, and
 * starts loading encryption info once it is shown.
 */
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer;
using System;
using System.Drawing;

namespace p9au {
  class EncryptionAlgorithm {

    private string displayName;
    private string name;

    /// <summary>
    /// Any name other than the four listed throws InvalidOperationException, so an algorithm read
    /// from the server must be one of these.
    /// </summary>
    public EncryptionAlgorithm(string name) {
      Name = name;

      if (string.Equals(Name, "AES_128", StringComparison.Ordinal)) {
        displayName = "AES 128";
      } else if (string.Equals(Name, "AES_192", StringComparison.Ordinal)) {
        displayName = "AES 192";
      } else if (string.Equals(Name, "AES_256", StringComparison.Ordinal)) {
        displayName = "AES 256";
      } else if (string.Equals(Name, "TRIPLE_DES_3KEY", StringComparison.Ordinal)) {
        displayName = "Triple DES";
      } else {
        throw new InvalidOperationException("Unknown encryption algorithm.");
      }
    }

    /// <summary>
    /// A null wrapper converts to an empty string instead of throwing.
    /// </summary>
    public static implicit operator string(EncryptionAlgorithm value) {
      if (value == null) {
        return string.Empty;
      }
      return value.Name;
    }

    public string Name {
      get { return name; }
      set { name = value; }
    }

    public override string ToString() {
      return displayName;
    }
  }

  internal sealed class ManageDatabaseEncryptionDialog : DatabaseActionDialog {
    public ManageDatabaseEncryptionDialog()
      : base(10004) {
      MinimumSize = new Size(550, 390);
      Name = MsSqlSR.ManageDatabaseEncryptionToolTip;
      Text = MsSqlSR.ManageDatabaseEncryptionToolTip;

      HelpKeyword = HelpKeywords.EncryptionDialog;
    }

    /// <summary>
    /// Loading starts only after the form is shown, and the cast requires Presenter to be a
    /// ManageDatabaseEncryptionDialogPresenter.
    /// </summary>
    protected override void OnShown(EventArgs e) {
      base.OnShown(e);
      ((ManageDatabaseEncryptionDialogPresenter) Presenter).LoadEncryptionInfo();
    }
  }
}
