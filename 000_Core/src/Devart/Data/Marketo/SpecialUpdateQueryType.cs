namespace Devart.Data.Marketo
{
  /// <summary>
  /// The request that inserts or updates a table's records, or a field that is updated by a
  /// request of its own (None: it is not). MarketoQueryFactory2 maps each value to its request;
  /// the values other than None have no names in their callers.
  /// </summary>
  internal enum SpecialUpdateQueryType
  {
    None,
    b,
    c,
    d,
    e,
    f,
    g,
    h,
    i,
    j
  }
}
