namespace Devart.Data.Oracle
{
  /// <summary>
  /// The data-type negotiation of a session's wire (message code 2), which no file held; written from
  /// OracleSession.Connect, which sends it after the protocol negotiation (AuthHandshake) with the
  /// client's flags (0 before TTC version 7, else 18, or 26 when the server's capabilities reach 42
  /// bytes), which go in the client's compile capabilities (their byte 37); the reply carries no
  /// flags of its own, so ServerFlags stays ClientFlags. The client sends its charset and national
  /// charset, its encoding flags (multi-byte, converted lengths), its compile capabilities and
  /// runtime ones, and the types it reads, each in the universal form (1); the server answers the
  /// types it takes.
  /// Integers then go compressed (0, 1, 1, 1). Extended is the caller's choice, kept as given.
  /// </summary>
  internal class ItemEditHandler : ResponseMessage
  {
    private static readonly byte[] RuntimeCapabilities = { 2, 0, 0, 0, 0, 0, 0 };
    // VARCHAR2, NUMBER, LONG, ROWID, DATE, RAW, LONG RAW, CHAR, BINARY_FLOAT, BINARY_DOUBLE,
    // cursor, object, REF, CLOB, BLOB, BFILE, TIMESTAMP (with and without zones), intervals, UROWID.
    private static readonly ushort[] Types = { 1, 2, 8, 11, 12, 23, 24, 96, 100, 101, 102, 108, 111, 112, 113, 114, 180, 181, 182, 183, 208, 231 };

    private readonly bool extended;
    private readonly byte clientFlags;

    public ItemEditHandler(ConnectionContext context, bool extended, byte flags) : base(context)
    {
      dql = 2;
      this.extended = extended;
      clientFlags = flags;
    }

    public bool Extended { get { return extended; } }

    public byte ClientFlags { get { return clientFlags; } }

    public byte ServerFlags { get { return clientFlags; } }

    /// <summary>
    /// SQL version 6, logon kinds 234 (the password logons 2, 8, 32, 64, 128), the field level agreed
    /// in the handshake, define conversion, TDS 3, RPC 7 and its signature 3, DBF 1, ub2 types, the flags.
    /// </summary>
    private byte[] CompileCapabilities()
    {
      byte[] caps = new byte[42];
      caps[0] = 6;
      caps[4] = 234;
      caps[7] = (byte)(dqm.ProtocolVersion > 6 ? dqm.ProtocolVersion - 6 : 0);
      caps[8] = 1;
      caps[17] = 3;
      caps[18] = 7;
      caps[19] = 3;
      caps[21] = 1;
      caps[27] = 1;
      caps[37] = clientFlags;
      return caps;
    }

    public void WriteRequest()
    {
      Write();
      PacketWriter.WriteUInt16(dqm.SessionId);
      PacketWriter.WriteUInt16(dqm.k() != 0 ? dqm.k() : dqm.SessionId);
      PacketWriter.WriteByte(3);
      byte[] compile = CompileCapabilities();
      PacketWriter.WriteByte((byte)compile.Length);
      PacketWriter.WriteRaw(compile);
      PacketWriter.WriteByte((byte)RuntimeCapabilities.Length);
      PacketWriter.WriteRaw(RuntimeCapabilities);
      foreach (ushort type in Types)
        WriteHighFirst(type, type, 1, 0);
      WriteHighFirst(0);
    }

    private void WriteHighFirst(params ushort[] values)
    {
      foreach (ushort value in values)
      {
        PacketWriter.WriteByte((byte)(value >> 8));
        PacketWriter.WriteByte((byte)value);
      }
    }

    private ushort ReadHighFirst()
    {
      byte[] bytes = PacketReader.ReadBytes(2);
      return (ushort)(bytes[0] << 8 | bytes[1]);
    }

    public void ReceiveResponse()
    {
      byte code = PacketReader.ReadCode();
      if (code == 4)
        new ExecuteResponse(dqm).Read();
      if (code != dql)
        NetProtocol.ThrowUnknownError(code);
      PacketReader.SkipMarker();
      while (ReadHighFirst() != 0)
      {
        if (ReadHighFirst() != 0)
          PacketReader.Skip(4);
      }
      dqm.SetNegotiationOptions(new byte[] { 0, 1, 1, 1 });
    }
  }
}
