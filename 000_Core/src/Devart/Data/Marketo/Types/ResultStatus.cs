namespace Devart.Data.Marketo.Types
{
  /// <summary>
  /// A batch record's "status" as the service answers it.
  /// </summary>
  internal enum ResultStatus
  {
    created,
    updated,
    deleted,
    skipped
  }
}
