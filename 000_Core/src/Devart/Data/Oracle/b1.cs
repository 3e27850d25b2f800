namespace Devart.Data.Oracle
{
  /// <summary>
  /// A function call of the session's wire (message code 3, or 17 when it goes ahead with the next
  /// call), which no file held; written from its callers in 097 (BindRequest, CursorRequest,
  /// ColumnListRequest, ExecuteRequestBase): a(code) sets the function; Write sends the message code,
  /// the function and the call's sequence number, and the kinds write their fields after them. A call
  /// sent ahead is not read; the others read their reply up to the end of the call (9).
  /// </summary>
  internal class b1 : ResponseMessage
  {
    private byte function;

    public b1(ConnectionContext context) : base(context)
    {
      dql = 3;
    }

    protected void a(int code)
    {
      function = (byte)code;
    }

    public override void Write()
    {
      base.Write();
      PacketWriter.a(function);
      PacketWriter.a(dqm.NextSequence());
    }

    public override void Read()
    {
      while (true)
      {
        byte code = PacketReader.m();
        if (code != 9)
          NetProtocol.ThrowUnknownError(code);
        PacketReader.a();
        return;
      }
    }
  }
}
