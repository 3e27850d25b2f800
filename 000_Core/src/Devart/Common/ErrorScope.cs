namespace Devart.Common
{
  /// <summary>Where on a connection an error came up, for its retry decision (connecting, running a command, reading).</summary>
  internal enum ErrorScope
  {
    Connect,
    Execute,
    DataReader
  }
}
