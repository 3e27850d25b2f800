using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>A text editor that the user may split into panes; each new pane's edit control is announced once.</summary>
  public interface ISplittableEditor
  {
    event EventHandler<ControlEventArgs> SplitEditorAdded;
  }
}
