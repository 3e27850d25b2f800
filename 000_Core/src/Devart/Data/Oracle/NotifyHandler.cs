namespace Devart.Data.Oracle
{
  /// <summary>
  /// The loader's progress handler, which no file declares: OracleDbLoader keeps it under
  /// NotifyHandlerKey and the loader base calls it with the loader and the rows loaded so far.
  /// </summary>
  internal delegate void NotifyHandler(object sender, LoadProgressEventArgs e);
}
