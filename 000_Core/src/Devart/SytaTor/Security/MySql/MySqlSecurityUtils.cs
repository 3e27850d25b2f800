using System;
using System.Data;
using System.Linq;
using System.Text;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>Rules about MySQL accounts that the security pages share.</summary>
  public static class MySqlSecurityUtils
  {
    private static readonly string[] PasswordPlugins = { "mysql_native_password", "mysql_old_password", "sha256_password", "caching_sha2_password", "ed25519" };

    /// <summary>
    /// Whether the user authenticates through a plugin that takes its own authentication string
    /// (IDENTIFIED WITH plugin AS 'string', as PAM, LDAP or Windows plugins do for proxy accounts)
    /// rather than through a password.
    /// </summary>
    public static bool IsProxyPlugin(MySqlUser user)
    {
      return !string.IsNullOrEmpty(user.AuthenticationPlugin)
        && !PasswordPlugins.Contains(user.AuthenticationPlugin, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>The column's text: a binary value is decoded in the connection's encoding (UTF-8 when it has none).</summary>
    public static string GetString(IDataReader reader, int ordinal, Encoding encoding)
    {
      object value = reader.GetValue(ordinal);
      byte[] bytes = value as byte[];
      return bytes != null ? (encoding ?? Encoding.UTF8).GetString(bytes) : Convert.ToString(value);
    }
  }
}
