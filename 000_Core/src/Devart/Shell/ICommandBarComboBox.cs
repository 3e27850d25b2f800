using System;

namespace Devart.Shell
{
  /// <summary>
  /// A command bar list whose text can be edited: a combo box or an edit box with a drop-down
  /// list. Change is raised when the user changes the text or picks an item.
  /// </summary>
  public interface ICommandBarComboBox : ICommandBarListBox
  {
    string Text { get; set; }

    event EventHandler Change;
  }
}
