/*
 * Delegate that inspects a Windows message by reference and returns a bool.
 */
using System.Windows.Forms;

internal delegate bool PreFilterMessageHandler(ref Message m);
