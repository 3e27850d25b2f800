namespace Devart.Data.MySql
{
  /// <summary>The handler of the MySQL data adapter's RowUpdated event.</summary>
  internal delegate void MySqlRowUpdatedEventHandler(object sender, MySqlRowUpdatedEventArgs e);
}
