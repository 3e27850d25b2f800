namespace Devart.Data.DB2
{
  /// <summary>
  /// One error or warning of the DB2 client as the provider hands it on (DB2ErrorList, its info
  /// messages, the SSIS destination's error rows): the message, SQLSTATE, the input row it belongs
  /// to (-1 for none) and the native error number.
  /// </summary>
  internal class Db2RowError
  {
    public Db2RowError(string message, string sqlState, int inputRowIndex, int number)
    {
      Message = message;
      SqlState = sqlState;
      InputRowIndex = inputRowIndex;
      Number = number;
    }

    public string Message { get; private set; }
    public string SqlState { get; private set; }
    public int InputRowIndex { get; private set; }
    public int Number { get; private set; }

    public override string ToString()
    {
      return Message;
    }
  }
}
