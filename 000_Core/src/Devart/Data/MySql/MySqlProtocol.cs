namespace Devart.Data.MySql
{
  /// <summary>
  /// The connection's transport, as its Protocol option names it.
  /// </summary>
  internal enum MySqlProtocol
  {
    Tcp,
    Ssl,
    Ssh,
    Http,
    HttpSsl
  }
}
