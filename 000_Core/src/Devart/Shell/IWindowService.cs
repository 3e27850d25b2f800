using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// Keeps the shell's windows: creates document and tool windows, tracks the active one and
  /// tells about windows created, activated and closed.
  /// </summary>
  public interface IWindowService : IEnumerable<IWindow>
  {
    int Count { get; }

    IWindow ActiveWindow { get; }

    /// <summary>The last active document window, even while a tool window is active.</summary>
    IWindow ActiveDocumentWindow { get; }

    /// <summary>The window to own dialogs shown now.</summary>
    IWin32Window DialogOwner { get; }

    WindowsLayout Layout { get; set; }

    IToolWindow FindToolWindow(Guid id);

    IDocumentWindow CreateDocumentWindow(IDocument document);

    event WindowEventHandler WindowCreated;

    event WindowEventHandler WindowReady;

    event WindowEventHandler WindowActivated;

    event WindowEventHandler WindowDeactivated;

    event WindowEventHandler WindowClosed;

    event DocumentWindowEventHandler WindowActiveViewChanged;
  }
}
