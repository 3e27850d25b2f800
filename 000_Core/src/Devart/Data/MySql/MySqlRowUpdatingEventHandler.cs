namespace Devart.Data.MySql
{
  /// <summary>The handler of the MySQL data adapter's RowUpdating event.</summary>
  internal delegate void MySqlRowUpdatingEventHandler(object sender, MySqlRowUpdatingEventArgs e);
}
