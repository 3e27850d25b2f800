/*
 * Dialog that asks for an e-mail address; UserMail returns the typed text with "\n" replaced by
 * Environment.NewLine, or the userMail field when the box is empty.
 */
using System;

namespace Devart.Shell.ErrorReport {
  internal partial class EmailInfoForm : Devart.Shell.Controls.SizeableDialog {
    /// <summary>
    /// e-mail address entered by the user
    /// </summary>
    public string UserMail { get { return (string.IsNullOrEmpty(edUserMail.Text)) ? userMail : edUserMail.Text.Replace("\n", Environment.NewLine); } }
    private string userMail = string.Empty;

    public EmailInfoForm() {
      InitializeComponent();
      InitializeStrings();
      lbUserEmail.Text = Devart.Shell.ShellSR.EmailSuggestion_Text;
    }
  }
}
