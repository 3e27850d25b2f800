namespace Devart.Data.Oracle
{
  /// <summary>
  /// The connection's own reader and writer of a call's fields (ConnectionContext.Marshaller), which no
  /// file held; written from 097's requests: a large object's locator goes out as a byte string
  /// (WriteChunk) and comes back into the same array at the same place (ReadChunk); ReadEndOfCall
  /// takes the end-of-call code.
  /// </summary>
  internal class Marshaller
  {
    private readonly PacketWriter writer;
    private readonly PacketReader reader;

    public Marshaller(ConnectionContext context)
    {
      writer = new PacketWriter(context);
      reader = new PacketReader(context);
    }

    public void WriteChunk(byte[] data, int offset, int count)
    {
      writer.WriteSegment(data, offset, count);
    }

    public void ReadChunk(byte[] data, int offset, int count)
    {
      reader.ReadInto(data, offset, count);
    }

    public void ReadEndOfCall()
    {
      reader.SkipMarker();
    }
  }
}
