using System;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// The host's document and window events as plain events, which 078's VsShell registers as a
  /// service (078's DteEvents and its two copies implement it; no file held the interface).
  /// </summary>
  public interface IVsDteEvents
  {
    event EventHandler DocumentClosing;

    event EventHandler DocumentOpened;

    event EventHandler DocumentSaved;

    event EventHandler WindowClosing;

    event EventHandler WindowCreated;
  }
}
