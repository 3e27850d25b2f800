namespace Devart.Data.Oracle
{
  /// <summary>
  /// The handler of a row about to be sent back (OracleDataTable.RowUpdating, its adapter's event), which
  /// no file holds.
  /// </summary>
  internal delegate void ValueReadHandler(object sender, OracleRowUpdatingEventArgs e);
}
