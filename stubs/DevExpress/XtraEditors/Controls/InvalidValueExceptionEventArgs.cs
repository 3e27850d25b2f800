// Stand-in for DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs: a value an editor refused, with the error text shown for it.
using System;

namespace DevExpress.XtraEditors.Controls
{
  public class InvalidValueExceptionEventArgs : EventArgs
  {
    public InvalidValueExceptionEventArgs(Exception exception, string errorText, object value)
    {
      Exception = exception;
      ErrorText = errorText;
      Value = value;
    }

    public Exception Exception { get; private set; }

    public string ErrorText { get; set; }

    public object Value { get; private set; }
  }

  public delegate void InvalidValueExceptionEventHandler(object sender, InvalidValueExceptionEventArgs e);
}
