namespace Devart.Data.MySql.Authentication
{
  /// <summary>The sign-in plugin the server names (null for one the provider lacks).</summary>
  internal static class AuthenticationPluginFactory
  {
    public static AuthenticationPlugin a(PacketStream stream, AuthenticationData data)
    {
      AuthenticationPlugin plugin = null;
      switch (data.PluginName)
      {
        case "mysql_native_password":
        case null:
        case "":
          plugin = new NativePasswordPlugin();
          break;
      }
      if (plugin != null)
        plugin.Initialize(stream, data);
      return plugin;
    }
  }
}
