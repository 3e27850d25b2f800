namespace Devart.Data.Oracle
{
  /// <summary>
  /// The handler of a row sent back (OracleDataTable.RowUpdated, its adapter's event), which no file
  /// holds.
  /// </summary>
  internal delegate void ValueWrittenHandler(object sender, ObjectRowUpdatedEventArgs e);
}
