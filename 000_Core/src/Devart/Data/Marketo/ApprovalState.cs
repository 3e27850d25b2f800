namespace Devart.Data.Marketo
{
  /// <summary>
  /// Which versions of an asset a table reads: no status filter, draft or approved ones, or the
  /// status given by the @p_status parameter.
  /// </summary>
  internal enum ApprovalState
  {
    Default,
    Draft,
    Approved,
    Parameter
  }
}
