namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's version call (function 59), which no file held; written from OracleSession's
  /// ServerVersion, which sends it once after the logon and keeps Version (the server's banner, which
  /// OracleIdentifierUtils.FormatVersion reads its release from). The call asks for the banner into
  /// a buffer of 256 bytes, its length and the version number; the reply's return values (8) hold
  /// them, its status (4) throws the server's error, and the end of the call (9) ends it.
  /// </summary>
  internal class ServerVersionQuery : RequestMessage
  {
    public string Version = "";
    public uint VersionNumber;

    public ServerVersionQuery(ConnectionContext context) : base(context)
    {
      SetFunctionCode(59);
    }

    public override void WriteRequest()
    {
      base.WriteRequest();
      PacketWriter.WritePointer();
      PacketWriter.WriteSB4(256);
      PacketWriter.WritePointer();
      PacketWriter.WritePointer();
    }

    public void ReceiveResponse()
    {
      while (true)
      {
        switch (PacketReader.ReadCode())
        {
          case 8:
            PacketReader.SkipMarker();
            int length = PacketReader.ReadUB2();
            byte[] banner = PacketReader.ReadLengthBytes();
            if (banner != null)
              Version = Context.GetEncoding().GetString(banner, 0, System.Math.Min(length, banner.Length)).TrimEnd('\0');
            VersionNumber = PacketReader.ReadUB4();
            break;
          case 4:
            new ExecuteResponse(Context).Read();
            return;
          case 9:
            PacketReader.SkipMarker();
            return;
          case 15:
            new InfoMessage(Context).Read();
            break;
          default:
            NetProtocol.ThrowUnknownError(1);
            break;
        }
      }
    }
  }
}
