namespace Devart.Common
{
  /// <summary>Tells of a value set on a connection's option group, by its connection string key.</summary>
  internal delegate void SshOptionCallback(string name, object value);
}
