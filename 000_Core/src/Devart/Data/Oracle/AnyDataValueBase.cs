namespace Devart.Data.Oracle
{
  /// <summary>
  /// The base of the server's ANYDATA values, which no file holds: the value readers return it, the
  /// provider base makes it and ValueSerializer writes it. Its one subclass (the client library's
  /// AnyDataValue) is in no file either, so it holds nothing more.
  /// </summary>
  internal abstract class AnyDataValueBase
  {
  }
}
