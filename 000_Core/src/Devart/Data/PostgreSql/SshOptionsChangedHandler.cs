namespace Devart.Data.PostgreSql
{
  /// <summary>Handles the change of one SSH option of a connection (its name and new value).</summary>
  internal delegate void SshOptionsChangedHandler(string name, object value);
}
