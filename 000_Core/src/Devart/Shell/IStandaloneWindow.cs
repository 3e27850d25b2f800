using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A window shown on its own as a modal dialog.
  /// </summary>
  public interface IStandaloneWindow : IWindow
  {
    DialogResult ShowDialog();

    event EventHandler Closed;
  }
}
