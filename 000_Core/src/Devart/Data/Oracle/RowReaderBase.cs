namespace Devart.Data.Oracle
{
  /// <summary>
  /// A message that the server sends within a call's reply (InfoMessage, code 15), which no file held:
  /// ResponseMessage under the names of 097's descriptive messages (MessageCode, Context).
  /// </summary>
  internal class RowReaderBase : ResponseMessage
  {
    public RowReaderBase(ConnectionContext context) : base(context)
    {
    }

    protected byte MessageCode
    {
      get { return dql; }
      set { dql = value; }
    }

    protected ConnectionContext Context
    {
      get { return dqm; }
    }
  }
}
