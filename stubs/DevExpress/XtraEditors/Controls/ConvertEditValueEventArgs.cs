// Stand-in for DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs and its handler: lets a handler convert an
// editor's value into the value shown (FormatEditValue) or the typed text into the editor's value (ParseEditValue).
using System;

namespace DevExpress.XtraEditors.Controls
{
  public class ConvertEditValueEventArgs : EventArgs
  {
    public ConvertEditValueEventArgs(object value)
    {
      Value = value;
    }

    /// <summary>The value to convert; a handler sets the converted one here.</summary>
    public object Value { get; set; }

    /// <summary>Set by a handler that converted the value.</summary>
    public bool Handled { get; set; }
  }

  public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);
}
