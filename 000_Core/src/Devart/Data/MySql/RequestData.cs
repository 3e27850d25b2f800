namespace Devart.Data.MySql
{
  /// <summary>
  /// The data of a request that a connection reports through its request event; a handler may
  /// hand back another (RaiseRequestEvent passes it by reference).
  /// </summary>
  internal class RequestData
  {
  }
}
