namespace Devart.Data.DB2
{
  /// <summary>Handles the DB2 data adapter's (and data table's) RowUpdated event.</summary>
  internal delegate void RowUpdatedHandler(object sender, DB2RowUpdatedEventArgs e);
}
