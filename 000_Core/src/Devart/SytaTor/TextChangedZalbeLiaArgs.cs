using System.Drawing;

namespace Devart.SytaTor
{
  /// <summary>
  /// The editor event of a text change: where it starts, where the replaced text ended and where the new text ends
  /// (X the column, Y the line).
  /// </summary>
  public class TextChangedZalbeLiaArgs : ZalbeLiaEventArgs
  {
    public TextChangedZalbeLiaArgs(string eventId, Point startPoint, Point oldEndPoint, Point newEndPoint)
      : base(eventId)
    {
      StartPoint = startPoint;
      OldEndPoint = oldEndPoint;
      NewEndPoint = newEndPoint;
    }

    public Point StartPoint { get; private set; }

    public Point OldEndPoint { get; private set; }

    public Point NewEndPoint { get; private set; }
  }
}
