/*
 * Shows every message box with one shared caption, choosing the icon by severity.
 */
using System;
using System.Windows.Forms;

namespace Devart.SSIS
{
  internal static class ErrorReporter
  {
    private const string Caption = "Devart SSIS 2008 Data Flow Components";

    public static void ShowInfo(string text)
    {
      MessageBox.Show(text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    public static void ShowWarning(string text)
    {
      MessageBox.Show(text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }

    /// <summary>
    /// Formats the exception to text and shows it as an error.
    /// </summary>
    public static void ShowException(Exception ex)
    {
      ShowError(ExceptionFormatter.Format(ex));
    }

    public static void ShowError(string text)
    {
      MessageBox.Show(text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// True only when the user chooses OK; closing the box counts as Cancel.
    /// </summary>
    public static bool ConfirmOkCancel(string text)
    {
      return MessageBox.Show(text, Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
    }

    /// <summary>
    /// Always uses the question icon, whatever buttons are passed, and returns the button chosen.
    /// </summary>
    public static DialogResult ShowMessage(string text, MessageBoxButtons buttons)
    {
      return MessageBox.Show(text, Caption, buttons, MessageBoxIcon.Question);
    }
  }
}
