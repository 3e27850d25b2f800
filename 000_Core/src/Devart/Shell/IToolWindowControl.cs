using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// The control a tool window hosts: it knows its window, its preferred floating size, and is
  /// asked before its window closes.
  /// </summary>
  public interface IToolWindowControl
  {
    IToolWindow Window { get; set; }

    /// <summary>The size of the window when it floats.</summary>
    Size FloatingSize { get; }

    event EventHandler FloatingSizeChanged;

    /// <summary>Raised when the user activates the control, so that its window becomes active.</summary>
    event EventHandler Activated;

    /// <summary>Called when the window of the control becomes active.</summary>
    void OnToolWindowActivated();

    /// <summary>Asked before the window closes; false keeps it open.</summary>
    bool OnToolWindowClosing();

    void OnToolWindowClosed();
  }
}
