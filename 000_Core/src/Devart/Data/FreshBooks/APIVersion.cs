namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The FreshBooks API a connection talks to (088 FreshBooksConnectionStringBuilder's "API Version"): Classic is
  /// the XML API (FreshBooksClassic.ClassicConnection), Alpha the JSON API (FreshBooksConnection).
  /// </summary>
  public enum APIVersion
  {
    Classic,
    Alpha
  }
}
