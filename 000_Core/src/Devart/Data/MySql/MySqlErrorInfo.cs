namespace Devart.Data.MySql
{
  /// <summary>Which MySQL errors belong to the connection rather than the statement (ErrorClassifier's fatal ones).</summary>
  internal static class MySqlErrorInfo
  {
    public static bool IsConnectionError(MySqlException e)
    {
      return ErrorClassifier.IsFatal(e);
    }
  }
}
