using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// Keeps the shell's windows: creates document and tool windows, tracks the active one and
  /// tells about windows created, activated and closed.
  /// </summary>
  [Guid("01511AEC-425E-467D-A84E-8638E77D2DA1")]
  public interface IWindowService : ICollection, IEnumerable<IWindow>
  {
    IWindow ActiveWindow { get; set; }

    /// <summary>The last active document window, even while a tool window is active.</summary>
    IWindow ActiveDocumentWindow { get; }

    /// <summary>The window to own dialogs shown now.</summary>
    IWin32Window DialogOwner { get; }

    WindowsLayout Layout { get; set; }

    IToolWindow FindToolWindow(Guid id);

    IDocumentWindow CreateDocumentWindow(IDocument document);

    /// <summary>
    /// Tells the service that a modal dialog is about to be shown over the shell; calls nest and
    /// each one is paired with one LeaveModalMode.
    /// </summary>
    void EnterModalMode(IntPtr owner);

    /// <summary>Tells the service that the modal dialog of the last EnterModalMode is closed.</summary>
    void LeaveModalMode();

    /// <summary>Takes a window made outside the service (a dialog, a form) into its list, once.</summary>
    void RegisterWindow(IWindow window);

    event WindowEventHandler WindowCreated;

    event WindowEventHandler WindowReady;

    event WindowEventHandler WindowActivated;

    event WindowEventHandler WindowDeactivated;

    event WindowEventHandler WindowClosed;

    event DocumentWindowEventHandler WindowActiveViewChanged;
  }
}
