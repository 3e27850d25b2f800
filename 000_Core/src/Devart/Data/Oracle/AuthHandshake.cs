namespace Devart.Data.Oracle
{
  /// <summary>
  /// The protocol negotiation of a session's wire (message code 1), which no file held; written from
  /// OracleSession.Connect, which sends it right after the listener accepts (integers then go as
  /// SetNegotiationOptions(0, 2, 1, 1) says: ub2 low byte first). The client offers the TTC versions
  /// 6 down to 1 and its name; the server answers its version (4, 5 or 6), its banner, its database
  /// charset, flags and charset elements, from version 5 its format descriptor (the national charset
  /// in it) and from version 6 its compile and runtime capabilities (Capabilities: the compile ones,
  /// byte 4 its flags, byte 7 its field level). The server's error (4) is thrown.
  /// </summary>
  internal class AuthHandshake : ResponseMessage
  {
    private static readonly byte[] Versions = { 6, 5, 4, 3, 2, 1, 0 };
    private const string ClientName = "NET_TTC";

    public byte ProtocolVersion;
    public string Banner;
    public int ServerCharset;
    public int NationalCharset;
    public byte Flags;
    public byte[] Capabilities = new byte[0];
    public byte[] RuntimeCapabilities = new byte[0];

    public AuthHandshake(ConnectionContext context) : base(context)
    {
      dql = 1;
    }

    public void WriteRequest()
    {
      Write();
      foreach (byte version in Versions)
        PacketWriter.WriteByte(version);
      PacketWriter.WriteRaw(System.Text.Encoding.ASCII.GetBytes(ClientName));
      PacketWriter.WriteByte(0);
    }

    public void ReceiveResponse()
    {
      byte code = PacketReader.ReadCode();
      if (code == 4)
        new ExecuteResponse(dqm).Read();
      if (code != dql)
        NetProtocol.ThrowUnknownError(code);
      PacketReader.SkipMarker();
      ProtocolVersion = PacketReader.ReadUB1();
      PacketReader.ReadUB1();
      var banner = new System.Text.StringBuilder();
      for (byte b = PacketReader.ReadUB1(); b != 0; b = PacketReader.ReadUB1())
        banner.Append((char)b);
      Banner = banner.ToString();
      ServerCharset = PacketReader.ReadUB2();
      Flags = PacketReader.ReadUB1();
      int elements = PacketReader.ReadUB2();
      PacketReader.Skip(elements * 5);
      if (ProtocolVersion < 5)
        return;
      byte[] length = PacketReader.ReadBytes(2);
      byte[] descriptor = PacketReader.ReadBytes(length[0] << 8 | length[1]);
      int at = 6 + descriptor[5] + descriptor[6];
      if (at + 4 < descriptor.Length)
        NationalCharset = descriptor[at + 3] << 8 | descriptor[at + 4];
      if (ProtocolVersion < 6)
        return;
      Capabilities = PacketReader.ReadBytes(PacketReader.ReadUB1());
      RuntimeCapabilities = PacketReader.ReadBytes(PacketReader.ReadUB1());
    }
  }
}
