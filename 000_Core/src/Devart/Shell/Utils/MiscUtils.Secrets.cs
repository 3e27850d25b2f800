using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// Secrets (passwords, tokens) kept in settings: encrypted with RC2 under the caller's 8-byte key and vector
  /// (DES refuses the all-zero keys that the callers hold).
  /// </summary>
  public static partial class MiscUtils
  {
    /// <summary>The text (UTF-16) encrypted with RC2-CBC under the key and vector.</summary>
    public static byte[] EncodeString(string value, byte[] key, byte[] iv)
    {
      using (RC2 rc2 = RC2.Create())
      using (ICryptoTransform encryptor = rc2.CreateEncryptor(key, iv))
        return Transform(encryptor, Encoding.Unicode.GetBytes(value));
    }

    /// <summary>The text of bytes made by EncodeString with the same key and vector.</summary>
    public static string DecodeString(byte[] data, byte[] key, byte[] iv)
    {
      using (RC2 rc2 = RC2.Create())
      using (ICryptoTransform decryptor = rc2.CreateDecryptor(key, iv))
        return Encoding.Unicode.GetString(Transform(decryptor, data));
    }

    private static byte[] Transform(ICryptoTransform transform, byte[] data)
    {
      using (MemoryStream stream = new MemoryStream())
      {
        using (CryptoStream crypto = new CryptoStream(stream, transform, CryptoStreamMode.Write))
          crypto.Write(data, 0, data.Length);
        return stream.ToArray();
      }
    }
  }
}
