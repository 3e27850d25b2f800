namespace Devart.Data.Marketo
{
  /// <summary>
  /// How a request's answer is read: as per-record results (id, status, reasons), or as the JSON
  /// of the records themselves.
  /// </summary>
  internal enum MarketoBatchMode
  {
    UpperMarketoId,
    MarketoDateTime
  }
}
