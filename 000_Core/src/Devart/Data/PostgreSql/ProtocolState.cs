namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Where the protocol handler stands in its conversation with the server. The result reader asks
  /// for i (a portal suspended with rows still to fetch) and j (rows being fetched) under their
  /// short names.
  /// </summary>
  internal enum ProtocolState
  {
    Idle,
    Connected,
    Authenticating,
    ReadyForQuery,
    InTransaction,
    Preparing,
    Prepared,
    Executing,
    Fetching,
    PortalSuspended,
    Ready,
    CopyIn,
    FunctionCall,
    i = PortalSuspended,
    j = Fetching
  }
}
