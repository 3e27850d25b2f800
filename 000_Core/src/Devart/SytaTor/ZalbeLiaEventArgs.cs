using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// An editor event handed to the code-insight engine, named by its id (see ZalbeLiaEvents); a handler that consumes it sets Handled.
  /// </summary>
  public class ZalbeLiaEventArgs : EventArgs
  {
    public ZalbeLiaEventArgs(string eventId)
    {
      EventId = eventId;
    }

    public string EventId { get; private set; }

    public bool Handled { get; set; }
  }
}
