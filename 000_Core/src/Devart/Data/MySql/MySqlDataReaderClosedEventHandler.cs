namespace Devart.Data.MySql
{
  /// <summary>
  /// Told when the reader of a statement's results is closed; the sender is the object that ran
  /// the statement (the profiler reads the server's status after it).
  /// </summary>
  public delegate void MySqlDataReaderClosedEventHandler(object sender);
}
