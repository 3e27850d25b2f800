namespace Devart.Data.MySql
{
  /// <summary>The handler of a MySqlConnection's Error event.</summary>
  internal delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
}
