namespace Devart.Data.PostgreSql
{
  /// <summary>Handles the change of one SSL option of a connection (its name and new value).</summary>
  internal delegate void SslOptionsChangedHandler(string name, object value);
}
