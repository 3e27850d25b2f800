namespace Devart.DbMonitor
{
  /// <summary>
  /// A packet of the monitor protocol that SocketClient sends: its type code goes on the wire
  /// first (SocketClient writes it as a 4-byte integer; 6 is the bare heartbeat), then the packet
  /// writes its own fields through the sink.
  /// </summary>
  internal abstract class Message2
  {
    public abstract int PacketType { get; }

    public abstract void Send(IMonitorSink sink);
  }
}
