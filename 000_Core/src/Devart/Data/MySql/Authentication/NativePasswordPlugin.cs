using System;
using System.Security.Cryptography;

namespace Devart.Data.MySql.Authentication
{
  /// <summary>
  /// The mysql_native_password sign-in: the password is sent as SHA1(password) XOR
  /// SHA1(scramble + SHA1(SHA1(password))), 20 bytes after their length; an empty password as no
  /// bytes.
  /// </summary>
  internal class NativePasswordPlugin : AuthenticationPlugin
  {
    public override string GetPluginName()
    {
      return "mysql_native_password";
    }

    public override int ProcessChallenge()
    {
      return 0;
    }

    public override void SendCredentials()
    {
      byte[] token = Scramble(connectionOptions.Encoding.GetBytes(connectionOptions.Password), connectionOptions.Scramble);
      packet.WriteByte((byte)token.Length);
      packet.WriteBytes(token);
    }

    internal static byte[] Scramble(byte[] password, byte[] scramble)
    {
      if (password.Length == 0)
        return new byte[0];
      using (SHA1 sha = SHA1.Create())
      {
        byte[] stage1 = sha.ComputeHash(password);
        byte[] stage2 = sha.ComputeHash(stage1);
        byte[] salted = new byte[scramble.Length + stage2.Length];
        Array.Copy(scramble, salted, scramble.Length);
        Array.Copy(stage2, 0, salted, scramble.Length, stage2.Length);
        byte[] result = sha.ComputeHash(salted);
        for (int i = 0; i < result.Length; i++)
          result[i] ^= stage1[i];
        return result;
      }
    }
  }
}
