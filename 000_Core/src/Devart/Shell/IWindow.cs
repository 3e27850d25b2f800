using System;

namespace Devart.Shell
{
  /// <summary>
  /// A window of the shell: a document window, a tool window or a standalone dialog.
  /// </summary>
  public interface IWindow : IDisposable
  {
    string Caption { get; set; }

    bool Visible { get; set; }

    IHelpContext HelpContext { get; set; }

    /// <summary>Shows the window and makes it the active one.</summary>
    void Activate();

    /// <summary>Shows the window.</summary>
    void Show();

    /// <summary>Shows the window and leaves the keyboard focus where it is.</summary>
    void ShowNoActivate();

    /// <summary>Closes the window; false when closing was refused.</summary>
    bool Close();
  }
}
