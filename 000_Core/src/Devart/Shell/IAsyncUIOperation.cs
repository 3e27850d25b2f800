using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// A background operation that shows its progress in the status bar: a text and an animation.
  /// Of the running operations that show status, the UI async operation service shows the one
  /// with the highest priority.
  /// </summary>
  public interface IAsyncUIOperation : IAsyncOperation
  {
    /// <summary>The operation's rank for the status bar; the highest running one is shown.</summary>
    int UIPriority { get; }

    /// <summary>False for an operation that keeps the status bar to itself.</summary>
    bool ShowStatus { get; }

    string StatusText { get; }

    /// <summary>The animation shown while the operation runs; null for none.</summary>
    Bitmap Animation { get; }

    /// <summary>Raised when <see cref="StatusText"/> changes.</summary>
    event StatusTextChangedEventHandler StatusTextChanged;
  }
}
