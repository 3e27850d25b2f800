using System.Drawing;

namespace Devart.SytaTor
{
  /// <summary>
  /// The editor event of a caret moved to a new place, telling whether the text changed with it.
  /// </summary>
  public class CaretPosChangedZalbeLiaArgs : ZalbeLiaEventArgs
  {
    public CaretPosChangedZalbeLiaArgs(string eventId, Point caretPosition, bool textModified)
      : base(eventId)
    {
      CaretPosition = caretPosition;
      TextModified = textModified;
    }

    public Point CaretPosition { get; private set; }

    public bool TextModified { get; private set; }
  }
}
