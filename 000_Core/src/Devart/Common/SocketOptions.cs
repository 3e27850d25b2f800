using System;
using System.Net.Sockets;

namespace Devart.Common
{
  /// <summary>The keep-alive of a connection's socket ("Keep Alive" seconds): probes sent after that long idle.</summary>
  internal static class SocketOptions
  {
    public static void a(Socket socket, int seconds)
    {
      socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
      byte[] values = new byte[12];
      BitConverter.GetBytes(1).CopyTo(values, 0);
      BitConverter.GetBytes(seconds * 1000).CopyTo(values, 4);
      BitConverter.GetBytes(1000).CopyTo(values, 8);
      try
      {
        socket.IOControl(IOControlCode.KeepAliveValues, values, null);
      }
      catch (PlatformNotSupportedException)
      {
        // Where the platform sets no keep-alive times, the system's own apply.
      }
      catch (SocketException)
      {
      }
    }
  }
}
