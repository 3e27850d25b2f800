namespace Devart.Data.Oracle
{
  /// <summary>
  /// A function call with no fields of its own (OracleSession's logoff 9, commit 14 and rollback 15),
  /// which no file held: it sends the call and reads its reply to the status (4, ExecuteResponse, which
  /// throws the server's error) or the end of the call (9); a server message (15) on the way is read.
  /// </summary>
  internal class FunctionCallRequest : RequestMessage
  {
    public FunctionCallRequest(ConnectionContext context) : base(context)
    {
    }

    public override void ReadResponse()
    {
      while (true)
      {
        switch (PacketReader.ReadCode())
        {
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
