namespace Devart.Common
{
  /// <summary>Handles the change of one proxy option of a connection (its connection string key and new value).</summary>
  internal delegate void ProxyOptionsChangedHandler(string key, object value);
}
