using System;

namespace Devart.Shell.Controls
{
  /// <summary>The end of an in-place edit of a list box item: the text typed, or that the edit was cancelled.</summary>
  public class EndEditItemEventArgs : EventArgs
  {
    public EndEditItemEventArgs(string newText, bool canceled)
    {
      NewText = newText;
      Canceled = canceled;
    }

    public string NewText { get; private set; }

    public bool Canceled { get; private set; }
  }
}
