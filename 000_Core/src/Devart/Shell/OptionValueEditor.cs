using System;
using System.Windows.Forms;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  /// <summary>
  /// The base of the dialogs that edit an option's value (ValueEditorAttribute): made with the
  /// current value and the option's caption; Result holds the value chosen when it closes with OK.
  /// </summary>
  public class OptionValueEditor : SizeableDialog
  {
    public OptionValueEditor()
    {
    }

    public OptionValueEditor(object value, string caption)
    {
      Result = value;
      Text = caption;
    }

    public object Result { get; protected set; }
  }
}
