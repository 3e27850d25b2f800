using System;
using System.Security.Cryptography;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The password answer of the logon whose session key is longer (48 bytes as hex: AuthRequest2),
  /// which no file held; written from its caller, which hands it the verifier's kind (vfrFlags) and
  /// salt (vfrData, hex) of the first round and the server's logon kinds from the handshake. The
  /// AES-192 key is the SHA-1 of the password and salt followed by four zeros; the server's session
  /// key is decrypted with it, the client's own (random, as long) goes back encrypted the same way
  /// (clientSessionKey, upper-case hex, as long as the server's); the combined key is the MD5 of
  /// bytes 16 to 31 and of 32 to 39 of the two keys' exclusive or, 24 bytes; the password, after 16
  /// random bytes, goes AES-chained (CBC, padded) under it, as upper-case hex. Other verifier kinds
  /// than this one (6949) need keys that the first round does not read: ORA-01017.
  /// </summary>
  internal static class ExtendedPasswordHasher
  {
    private const uint Sha1Verifier = 6949;

    public static byte[] Encrypt(Encoding encoding, string user, string password, byte logonKinds, uint verifier, byte[] salt,
      byte[] sessionKey, out byte[] clientSessionKey, out byte[] combinedKey)
    {
      if (verifier != Sha1Verifier || salt == null)
        throw new OracleException(1017, Devart.Common.ResourceLookup.GetString("ORA01017"));
      byte[] key = new byte[24];
      using (SHA1 sha = SHA1.Create())
      {
        byte[] secret = encoding.GetBytes(password);
        byte[] saltBytes = LegacyPasswordHasher.FromHex(salt);
        byte[] input = new byte[secret.Length + saltBytes.Length];
        Buffer.BlockCopy(secret, 0, input, 0, secret.Length);
        Buffer.BlockCopy(saltBytes, 0, input, secret.Length, saltBytes.Length);
        Buffer.BlockCopy(sha.ComputeHash(input), 0, key, 0, 20);
      }
      byte[] server = Aes(false, key, LegacyPasswordHasher.FromHex(sessionKey));
      byte[] client = new byte[server.Length];
      using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        random.GetBytes(client);
      byte[] hex = LegacyPasswordHasher.ToHex(Aes(true, key, Padded(client)));
      clientSessionKey = new byte[sessionKey.Length];
      Buffer.BlockCopy(hex, 0, clientSessionKey, 0, clientSessionKey.Length);
      byte[] mixed = new byte[24];
      for (int i = 0; i < mixed.Length; i++)
        mixed[i] = (byte)(server[i + 16] ^ client[i + 16]);
      combinedKey = new byte[24];
      using (MD5 md5 = MD5.Create())
      {
        Buffer.BlockCopy(md5.ComputeHash(mixed, 0, 16), 0, combinedKey, 0, 16);
        Buffer.BlockCopy(md5.ComputeHash(mixed, 16, 8), 0, combinedKey, 16, 8);
      }
      return EncryptPassword(encoding, combinedKey, password);
    }

    /// <summary>16 random bytes and the password, AES-chained under key, as upper-case hex.</summary>
    internal static byte[] EncryptPassword(Encoding encoding, byte[] key, string password)
    {
      byte[] secret = encoding.GetBytes(password);
      byte[] text = new byte[16 + secret.Length];
      using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        random.GetBytes(text, 0, 16);
      Buffer.BlockCopy(secret, 0, text, 16, secret.Length);
      return LegacyPasswordHasher.ToHex(Aes(true, key, Padded(text)));
    }

    /// <summary>Padded to whole blocks, each pad byte the pad's length.</summary>
    private static byte[] Padded(byte[] data)
    {
      int pad = 16 - data.Length % 16;
      byte[] padded = new byte[data.Length + pad];
      Buffer.BlockCopy(data, 0, padded, 0, data.Length);
      for (int i = data.Length; i < padded.Length; i++)
        padded[i] = (byte)pad;
      return padded;
    }

    internal static byte[] Aes(bool encrypt, byte[] key, byte[] data)
    {
      using (Aes aes = System.Security.Cryptography.Aes.Create())
        return LegacyPasswordHasher.Cipher(aes, encrypt, key, data);
    }
  }
}
