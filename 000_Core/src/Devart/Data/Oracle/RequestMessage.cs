namespace Devart.Data.Oracle
{
  /// <summary>
  /// A function call under the names of 097's descriptive requests (ExecuteRequest, CursorRequest2,
  /// DescribeRequest, ColumnNamesRequest, the logon requests), which no file held: b1 with
  /// SetFunctionCode for a, WriteRequest for Write, ReadResponse for Read and Context for the
  /// connection.
  /// </summary>
  internal class RequestMessage : b1
  {
    public RequestMessage(ConnectionContext context) : base(context)
    {
    }

    protected ConnectionContext Context
    {
      get { return dqm; }
    }

    public void SetFunctionCode(int code)
    {
      a(code);
    }

    public virtual void WriteRequest()
    {
      base.Write();
    }

    public virtual void ReadResponse()
    {
      base.Read();
    }

    public override void Write()
    {
      WriteRequest();
    }

    public override void Read()
    {
      ReadResponse();
    }
  }
}
