using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The password answer of the server's crypt sign-in (crypt(3) of the password with the server's two-character
  /// salt). Servers dropped that sign-in in version 8.4; no crypt(3) is in the tree or a served package, so the answer
  /// refuses with the reason.
  /// </summary>
  internal static class ByteStringHelper
  {
    public static string Crypt(string salt, string password)
    {
      throw new NotSupportedException("The server asks for crypt password authentication (servers before 8.4), which is not supported; use md5 or scram-sha-256.");
    }
  }
}
