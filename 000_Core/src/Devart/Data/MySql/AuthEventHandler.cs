namespace Devart.Data.MySql
{
  /// <summary>The handler of a MySqlConnection's Auth event.</summary>
  internal delegate void AuthEventHandler(object sender, AuthEventArgs e);
}
