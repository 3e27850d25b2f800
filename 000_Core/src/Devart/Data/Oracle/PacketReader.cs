namespace Devart.Data.Oracle
{
  /// <summary>
  /// The reader of a response's fields (RequestMessage.PacketReader), which no file held; written from
  /// its callers in 097: ReadCode (m) looks at the next message code and leaves it, SkipMarker (a)
  /// takes it; ub2/ub4/sb2/sb4/sb8 follow the connection's integer forms (ConnectionContext.d: a
  /// length byte with the sign bit, or fixed bytes high or low first); a byte string is a length byte
  /// (0 or 255 none, 254 chunks of a ub4 length each up to a zero one) and a counted string a ub4 count
  /// before it. The obfuscated names: a/b ub1, c ub2, d sb2, e ub4, f sb4, i a byte string, j and p a
  /// counted one, o a row address, a(buffer, offset, count) a byte string into a buffer.
  /// </summary>
  internal class PacketReader
  {
    private const byte NullLength = 255;
    private const byte ChunkedLength = 254;

    private readonly ConnectionContext context;
    private readonly DataPacket packet;

    public PacketReader(ConnectionContext context)
    {
      this.context = context;
      packet = context.Data();
    }

    public byte ReadCode() { return packet.PeekByte(); }

    public void SkipMarker() { packet.ReadByte(); }

    public bool HasMoreData() { return packet.HasData(); }

    public byte ReadUB1() { return packet.ReadByte(); }

    public ushort ReadUB2() { return (ushort)ReadInteger(1, 2); }

    public short ReadSB2() { return (short)ReadInteger(1, 2); }

    public uint ReadUB4() { return (uint)ReadInteger(2, 4); }

    public int ReadSB4() { return (int)ReadInteger(2, 4); }

    public long ReadSB8() { return ReadInteger(3, 8); }

    private long ReadInteger(int kind, int size)
    {
      byte form = context.d()[kind];
      long value = 0;
      if ((form & 1) != 0)
      {
        byte count = packet.ReadByte();
        bool negative = (count & 0x80) != 0;
        count &= 0x7f;
        for (int i = 0; i < count; i++)
          value = value << 8 | packet.ReadByte();
        return negative ? -value : value;
      }
      for (int i = 0; i < size; i++)
      {
        long b = packet.ReadByte();
        if ((form & 2) != 0)
          value |= b << (8 * i);
        else
          value = value << 8 | b;
      }
      return value;
    }

    public void Skip(int count)
    {
      for (int i = 0; i < count; i++)
        packet.ReadByte();
    }

    public byte[] ReadBytes(int count)
    {
      byte[] bytes = new byte[count];
      for (int i = 0; i < count; i++)
        bytes[i] = packet.ReadByte();
      return bytes;
    }

    public byte[] ReadLengthBytes()
    {
      byte length = packet.ReadByte();
      if (length == 0 || length == NullLength)
        return null;
      if (length != ChunkedLength)
        return ReadBytes(length);
      var data = new System.IO.MemoryStream();
      for (int part = ReadSB4(); part > 0; part = ReadSB4())
        data.Write(ReadBytes(part), 0, part);
      return data.ToArray();
    }

    public byte[] ReadChunkedBytes() { return ReadLengthBytes(); }

    public byte[] ReadCountedBytes()
    {
      return ReadUB4() > 0 ? ReadLengthBytes() : null;
    }

    /// <summary>Reads a byte string into buffer at offset, up to count bytes; answers how many came.</summary>
    public int ReadInto(byte[] buffer, int offset, int count)
    {
      byte[] data = ReadLengthBytes();
      int length = data == null ? 0 : System.Math.Min(count, data.Length);
      if (length > 0)
        System.Buffer.BlockCopy(data, 0, buffer, offset, length);
      return length;
    }

    public byte[] ReadKeyValueBytes() { return ReadCountedBytes(); }

    public string ReadKeyValueString()
    {
      byte[] data = ReadCountedBytes();
      return data == null ? null : context.GetEncoding().GetString(data);
    }

    /// <summary>A row address: object (ub4), partition (ub2, dropped), a byte, block (ub4), slot (ub2).</summary>
    public RawStringDecoder.ColumnType ReadRowId()
    {
      RawStringDecoder.ColumnType id = new RawStringDecoder.ColumnType();
      id.ObjectId = ReadUB4();
      id.FileNumber = ReadUB2();
      ReadUB1();
      id.BlockNumber = ReadUB4();
      id.SlotNumber = ReadUB2();
      return id;
    }

    public byte m() { return ReadCode(); }

    public byte a() { return ReadUB1(); }

    public byte b() { return ReadUB1(); }

    public ushort c() { return ReadUB2(); }

    public short d() { return ReadSB2(); }

    public uint e() { return ReadUB4(); }

    public int f() { return ReadSB4(); }

    public byte[] i() { return ReadLengthBytes(); }

    public byte[] j() { return ReadCountedBytes(); }

    public byte[] p() { return ReadCountedBytes(); }

    public RawStringDecoder.ColumnType o() { return ReadRowId(); }

    public int a(byte[] buffer, int offset, int count) { return ReadInto(buffer, offset, count); }

    /// <summary>
    /// Reads a long byte string piece by piece (the row reader's long values): up to count bytes into buffer
    /// at offset, answers how many came. state is 0 before the value, the bytes left of its current part
    /// while it goes on and -1 once it ended; part is 1 while it comes in parts (the chunked form).
    /// </summary>
    public int a(byte[] buffer, int offset, int count, ref int state, ref int part)
    {
      if (state == 0)
      {
        byte length = packet.ReadByte();
        part = length == ChunkedLength ? 1 : 0;
        state = length == 0 || length == NullLength ? -1 : part == 1 ? ReadSB4() : length;
        if (state <= 0)
          state = -1;
      }
      int read = 0;
      while (read < count && state > 0)
      {
        buffer[offset + read++] = packet.ReadByte();
        if (--state == 0)
          state = part == 1 ? ReadSB4() : -1;
        if (state <= 0)
          state = -1;
      }
      return read;
    }
  }
}
