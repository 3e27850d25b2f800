namespace Devart.Data.Oracle
{
  /// <summary>
  /// A TTC message of the session's wire, which no file held; written from its callers in 097
  /// (ExecuteResponse, ParameterDescribeMessage and the requests b1 and ExecuteRequestBase): dqm is
  /// the connection, dql the message code (4 a call's status, 3 a function call, 17 a call sent
  /// ahead with the next one), PacketWriter and PacketReader its fields. Write sends the code; Read
  /// takes it, and the kinds read their fields after it.
  /// </summary>
  internal class ResponseMessage
  {
    protected internal byte dql;
    private readonly ConnectionContext connection;
    private PacketWriter writer;
    private PacketReader reader;

    public ResponseMessage(ConnectionContext context)
    {
      connection = context;
    }

    protected ConnectionContext dqm
    {
      get { return connection; }
    }

    protected PacketWriter PacketWriter
    {
      get { return writer ?? (writer = new PacketWriter(connection)); }
    }

    protected PacketReader PacketReader
    {
      get { return reader ?? (reader = new PacketReader(connection)); }
    }

    public virtual void Write()
    {
      PacketWriter.a(dql);
    }

    public virtual void Read()
    {
      PacketReader.a();
    }
  }
}
