namespace Devart.Data.MySql
{
  /// <summary>
  /// How a MySQL session reaches its server: TCP/IP (a, b), a named pipe (d), shared memory (e,
  /// not supported) or a unix socket (f).
  /// </summary>
  internal enum TransportType
  {
    a = 0,
    b = 1,
    c = 2,
    d = 3,
    e = 4,
    f = 5
  }
}
