using System;
using System.IO;
using System.Security.Cryptography;

namespace Devart.Shell.Core
{
  /// <summary>
  /// Reads values that earlier versions stored encrypted with DES under a key and a vector of their own
  /// (StoredOption.Parse falls back to it for data that is not in the current form).
  /// </summary>
  public class LegacyFormatter : ICustomFormatter
  {
    /// <summary>The formatter of values stored with an all-zero key and vector.</summary>
    public static readonly LegacyFormatter Default = new LegacyFormatter(new byte[8], new byte[8]);

    private readonly byte[] key;
    private readonly byte[] iv;

    public LegacyFormatter(byte[] key, byte[] iv)
    {
      if (key == null)
        throw new ArgumentNullException("key");
      if (iv == null)
        throw new ArgumentNullException("iv");
      this.key = (byte[])key.Clone();
      this.iv = (byte[])iv.Clone();
    }

    public string Format(string format, object arg, IFormatProvider formatProvider)
    {
      return arg == null ? string.Empty : arg.ToString();
    }

    /// <summary>The bytes that <paramref name="data"/> was encrypted from.</summary>
    public byte[] Decrypt(byte[] data)
    {
      using (DES des = DES.Create())
      using (ICryptoTransform decryptor = des.CreateDecryptor(key, iv))
      using (MemoryStream output = new MemoryStream())
      {
        using (CryptoStream stream = new CryptoStream(output, decryptor, CryptoStreamMode.Write))
          stream.Write(data, 0, data.Length);
        return output.ToArray();
      }
    }
  }
}
