namespace Devart.Data.Oracle
{
  /// <summary>
  /// One error of an array-bound statement's run, as the execute call's reply lists them (ExecuteResponse,
  /// written from it): its number in the list, the row offset it names and the server's message.
  /// </summary>
  public sealed class OracleBatchError
  {
    public OracleBatchError(int number, int rowOffset, string message)
    {
      Number = number;
      RowOffset = rowOffset;
      Message = message;
    }

    public int Number { get; private set; }

    public int RowOffset { get; private set; }

    public string Message { get; private set; }
  }
}
