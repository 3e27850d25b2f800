namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Where the protocol handler stands in its conversation with the server. The result reader asks
  /// for i (a streamed command still executing: the row it stopped at waits on the stream, as
  /// ProtocolV3Handler.FetchRow leaves it in cursor mode) and j (rows being fetched) under their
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
    i = Executing,
    j = Fetching
  }
}
