namespace Devart.Data.Oracle
{
  /// <summary>
  /// The writer of a request's fields (RequestMessage.PacketWriter), which no file held: 097's
  /// DataWriter under the names its requests call. The descriptive requests write WriteUB1, WriteSB4,
  /// WriteFlag...; the others the same fields as a (ub1, sb1, ub2, ub4, flag, pointer; a row's value
  /// bytes as the reader's ReadInto takes them), b (sb4, null pointer, bytes), c (zero bytes) and e
  /// (counted bytes). A negative sb4 goes with the sign bit in its length byte.
  /// </summary>
  internal class PacketWriter : DataWriter
  {
    private readonly ConnectionContext context;

    public PacketWriter(ConnectionContext context) : base(context, context.Data())
    {
      this.context = context;
    }

    public void WriteUB1(byte value) { WriteByte(value); }

    public void WriteSB2(short value) { WriteInt16(value); }

    public void WriteUB4(uint value) { WriteUInt32(value); }

    public void WriteSB4(int value)
    {
      if (value >= 0 || (context.d()[2] & 1) == 0)
      {
        WriteInt32(value);
        return;
      }
      WriteCompressedNegative(-(long)value);
    }

    /// <summary>An 8-byte number, compressed: its length byte, then its significant bytes high first.</summary>
    public void WriteNumber(long value)
    {
      if (value < 0)
      {
        WriteCompressedNegative(-value);
        return;
      }
      byte[] bytes = new byte[8];
      int count = 0;
      for (int shift = 56; shift >= 0; shift -= 8)
      {
        byte b = (byte)(value >> shift);
        if (count > 0 || b != 0)
          bytes[count++] = b;
      }
      WriteByte((byte)count);
      for (int i = 0; i < count; i++)
        WriteByte(bytes[i]);
    }

    private void WriteCompressedNegative(long magnitude)
    {
      byte[] bytes = new byte[8];
      int count = 0;
      for (int shift = 56; shift >= 0; shift -= 8)
      {
        byte b = (byte)(magnitude >> shift);
        if (count > 0 || b != 0)
          bytes[count++] = b;
      }
      WriteByte((byte)(count | 0x80));
      for (int i = 0; i < count; i++)
        WriteByte(bytes[i]);
    }

    public void WriteFlag(bool value) { WriteBool(value); }

    public void WritePointer() { WriteTrue(); }

    public void WriteNullPointer() { WriteFalse(); }

    public void WriteChunk(byte[] data, int offset, int count) { WriteSegment(data, offset, count); }

    public void WriteChunkedBytes(byte[] data) { WriteBytes(data); }

    public void WriteKeyValueBytes(byte[] data) { WriteCountedBytes(data); }

    public void a(byte value) { WriteByte(value); }

    public void a(ushort value) { WriteUInt16(value); }

    public void a(uint value) { WriteUInt32(value); }

    public void a(bool value) { WriteBool(value); }

    public void a(sbyte value) { WriteSByte(value); }

    public void a(byte[] data, int offset, int count) { WriteSegment(data, offset, count); }

    public void a() { WriteTrue(); }

    public void b() { WriteFalse(); }

    public void b(int value) { WriteSB4(value); }

    public void b(byte[] data) { WriteBytes(data); }

    public void c(int count) { WritePadding(count); }

    public void e(byte[] data) { WriteCountedBytes(data); }
  }
}
