namespace Devart.Data.Oracle
{
  /// <summary>
  /// The loader's error handler, which no file declares: OracleDbLoader keeps it under RowsLoadedKey
  /// and the loaders call it with the loader and the error.
  /// </summary>
  internal delegate void RowsLoadedHandler(object sender, LoadErrorEventArgs e);
}
