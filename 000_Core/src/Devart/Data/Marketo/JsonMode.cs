namespace Devart.Data.Marketo
{
  /// <summary>
  /// The action of a request body: create or update, update only (Empty, where an empty JSON
  /// object stands for no value), or create only.
  /// </summary>
  internal enum JsonMode
  {
    Upsert,
    Empty,
    InsertOnly
  }
}
