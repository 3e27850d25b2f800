using System;

namespace Devart.Shell
{
  /// <summary>
  /// A shell window that is neither a document nor a tool window, and describes itself for the
  /// error report's window layout: its type, kind, state and id.
  /// </summary>
  public interface IWindowEx : IWindow
  {
    string WindowType { get; }

    string Kind { get; }

    string WindowState { get; }

    Guid Id { get; }
  }
}
