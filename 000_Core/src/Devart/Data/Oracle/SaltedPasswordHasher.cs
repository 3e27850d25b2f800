using System;
using System.Security.Cryptography;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The password answer of the logon whose session key has 32 hex digits (AuthRequest2), which no
  /// file held; written from its caller. The AES-128 key is the server's DES password hash
  /// (LegacyPasswordHasher) followed by eight zeros; the server's session key is decrypted with it,
  /// and the password, after 16 random bytes, goes AES-chained (CBC, padded) under the MD5 of that
  /// session key, as upper-case hex.
  /// </summary>
  internal static class SaltedPasswordHasher
  {
    public static byte[] Encrypt(Encoding encoding, string user, string password, byte[] sessionKey)
    {
      byte[] key = new byte[16];
      Buffer.BlockCopy(LegacyPasswordHasher.PasswordHash(user, password), 0, key, 0, 8);
      byte[] server = ExtendedPasswordHasher.Aes(false, key, LegacyPasswordHasher.FromHex(sessionKey));
      using (MD5 md5 = MD5.Create())
        return ExtendedPasswordHasher.EncryptPassword(encoding, md5.ComputeHash(server), password);
    }
  }
}
