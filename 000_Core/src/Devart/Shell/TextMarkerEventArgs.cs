using System.ComponentModel;

namespace Devart.Shell
{
  /// <summary>
  /// An event about one text marker of an editor: added, about to be added (a handler may set
  /// Cancel to refuse it), changed or deleted.
  /// </summary>
  public class TextMarkerEventArgs : CancelEventArgs
  {
    private readonly ITextMarker textMarker;

    public TextMarkerEventArgs(ITextMarker textMarker)
    {
      this.textMarker = textMarker;
    }

    public ITextMarker TextMarker
    {
      get { return textMarker; }
    }
  }
}
