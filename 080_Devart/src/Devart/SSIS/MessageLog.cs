/*
 * Provides modal message box helpers that all use the product name as the caption and differ only
 * in icon and buttons. ShowException formats the exception through ExceptionFormatter and then
 * shows it as an error.
 */
using System.Windows.Forms;
using System;
using System.Transactions;

namespace Devart.SSIS
{
    internal static class MessageLog
    {
        public static void ShowInfo(string message)
        {
            MessageBox.Show(message, ProductInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, ProductInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void ShowException(Exception ex)
        {
            ShowError(ExceptionFormatter.FormatException(ex));
        }

        public static void ShowError(string message)
        {
            MessageBox.Show(message, ProductInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true only when OK is clicked; closing the box counts as Cancel.
        /// </summary>
        public static bool ConfirmOkCancel(string message)
        {
            return MessageBox.Show(message, ProductInfo.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
        }

        /// <summary>
        /// Always shows the question icon, whichever buttons are passed.
        /// </summary>
        public static DialogResult ShowMessage(string message, MessageBoxButtons buttons)
        {
            return MessageBox.Show(message, ProductInfo.ProductName, buttons, MessageBoxIcon.Question);
        }

    }
}
