namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a connection's ServerConnecting event (a tunnel to the server is being opened; the handler may replace the context).</summary>
  internal delegate void CopyProgressEventHandler(object sender, Devart.Common.ConnectionEventArgs e);
}
