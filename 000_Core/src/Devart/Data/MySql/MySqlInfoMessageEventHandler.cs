namespace Devart.Data.MySql
{
  /// <summary>The handler of a MySqlConnection's InfoMessage event.</summary>
  internal delegate void MySqlInfoMessageEventHandler(object sender, MySqlInfoMessageEventArgs e);
}
