namespace Devart.Data.MySql
{
  /// <summary>A handler of a MySQL connection's request event (AddRequestHandler).</summary>
  internal delegate void Messages(object sender, RequestEventArgs e);
}
