using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Devart.Shell.Core
{
  /// <summary>
  /// Turns a secret (a password) into the bytes that settings store and back: the bytes are
  /// protected for the current user (ProtectedData), so the stored file does not hold the text.
  /// </summary>
  public static class StoredOption
  {
    public static object Format(string value)
    {
      return Format(value, null, false, CompareOptions.None, null);
    }

    /// <summary>The protected bytes of <paramref name="value"/> (UTF-8); the other arguments do not change them.</summary>
    public static byte[] Format(string value, object[] args, bool legacy, CompareOptions options, ICustomFormatter formatter)
    {
      if (value == null)
        return null;
      return ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);
    }

    /// <summary>
    /// The text of bytes made by Format, read in <paramref name="encoding"/> (UTF-8 when null);
    /// bytes that are not in that form are read with <paramref name="formatter"/> when it is a LegacyFormatter.
    /// </summary>
    public static object Parse(byte[] data, Encoding encoding, ICustomFormatter formatter)
    {
      if (data == null)
        return null;
      encoding = encoding ?? Encoding.UTF8;
      try
      {
        return encoding.GetString(ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser));
      }
      catch (CryptographicException)
      {
        LegacyFormatter legacy = formatter as LegacyFormatter;
        if (legacy == null)
          throw;
        return encoding.GetString(legacy.Decrypt(data));
      }
    }
  }
}
