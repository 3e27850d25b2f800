namespace Devart.Data.DB2
{
  /// <summary>Handles the DB2 data adapter's (and data table's) RowUpdating event.</summary>
  internal delegate void RowUpdatingHandler(object sender, DB2RowUpdatingEventArgs e);
}
