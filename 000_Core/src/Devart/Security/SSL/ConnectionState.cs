namespace Devart.Security.SSL
{
  /// <summary>The state of an SSL session's connection.</summary>
  internal enum ConnectionState
  {
    Closed,
    Open,
    Ready,
    Closing
  }
}
