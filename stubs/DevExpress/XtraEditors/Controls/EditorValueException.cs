// Stand-in for DevExpress.XtraEditors.Controls.EditorValueException: the error of a value that failed an editor's validation.
using System;

namespace DevExpress.XtraEditors.Controls
{
  public class EditorValueException : Exception
  {
    public EditorValueException(string errorText)
      : base(errorText)
    {
      ErrorText = errorText;
    }

    public string ErrorText { get; private set; }
  }
}
