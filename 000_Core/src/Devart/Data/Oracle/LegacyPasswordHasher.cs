using System;
using System.Security.Cryptography;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The password answer of the oldest logon (a session key of 16 hex digits: AuthRequest2, and
  /// LogonRequest's plain logon), which no file held; written from its callers. The user's password
  /// hash is the server's DES one (user and password upper-cased, as UTF-16 high byte first, chained
  /// with DES twice: first under 0123456789ABCDEF, then under the last block of the first chain); the
  /// server's session key is decrypted with it, and the password (or, when changing it, the new one)
  /// goes DES-chained under that key, as upper-case hex. The helpers serve the other hashers too.
  /// </summary>
  internal static class LegacyPasswordHasher
  {
    private static readonly byte[] FirstKey = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };

    public static byte[] Encrypt(Encoding encoding, string user, string password, byte[] sessionKey)
    {
      return Encrypt(encoding, user, password, password, sessionKey);
    }

    public static byte[] Encrypt(Encoding encoding, string user, string password, string sent, byte[] sessionKey)
    {
      byte[] key = Des(false, PasswordHash(user, password), FromHex(sessionKey));
      return ToHex(Des(true, key, Pad(encoding.GetBytes(sent), 8)));
    }

    /// <summary>The server's DES hash of a user and password (8 bytes).</summary>
    internal static byte[] PasswordHash(string user, string password)
    {
      byte[] text = Pad(Encoding.BigEndianUnicode.GetBytes((user + password).ToUpperInvariant()), 8);
      byte[] first = Des(true, FirstKey, text);
      byte[] second = Des(true, Last(first, 8), text);
      return Last(second, 8);
    }

    private static byte[] Des(bool encrypt, byte[] key, byte[] data)
    {
      using (DES des = new DESCryptoServiceProvider())
        return Cipher(des, encrypt, key, data);
    }

    /// <summary>CBC from a zero vector, no padding.</summary>
    internal static byte[] Cipher(SymmetricAlgorithm algorithm, bool encrypt, byte[] key, byte[] data)
    {
      algorithm.Mode = CipherMode.CBC;
      algorithm.Padding = PaddingMode.None;
      byte[] iv = new byte[algorithm.BlockSize / 8];
      using (ICryptoTransform transform = encrypt ? algorithm.CreateEncryptor(key, iv) : algorithm.CreateDecryptor(key, iv))
        return transform.TransformFinalBlock(data, 0, data.Length);
    }

    internal static byte[] Pad(byte[] data, int block)
    {
      byte[] padded = new byte[(data.Length + block - 1) / block * block];
      Buffer.BlockCopy(data, 0, padded, 0, data.Length);
      return padded;
    }

    internal static byte[] Last(byte[] data, int count)
    {
      byte[] last = new byte[count];
      Buffer.BlockCopy(data, data.Length - count, last, 0, count);
      return last;
    }

    /// <summary>The key's hex digits (as the server sends them) as bytes.</summary>
    internal static byte[] FromHex(byte[] hex)
    {
      byte[] bytes = new byte[hex.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
        bytes[i] = Convert.ToByte(Encoding.ASCII.GetString(hex, 2 * i, 2), 16);
      return bytes;
    }

    internal static byte[] ToHex(byte[] data)
    {
      return Encoding.ASCII.GetBytes(BitConverter.ToString(data).Replace("-", ""));
    }
  }
}
