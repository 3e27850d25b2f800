using System;
using System.Security.Cryptography;

namespace Devart.Common
{
  /// <summary>
  /// The byte helpers of the 3DES transform (097's TripleDesCore: its CBC chaining and its generated key
  /// and IV), which no file holds; written from those calls.
  /// </summary>
  internal static class CryptoUtilities
  {
    /// <summary>XORs count bytes of source at sourceOffset into target at targetOffset.</summary>
    public static void XorBytes(byte[] source, int sourceOffset, int count, byte[] target, int targetOffset)
    {
      for (int i = 0; i < count; i++)
        target[targetOffset + i] ^= source[sourceOffset + i];
    }

    public static byte[] GenerateRandomBytes(int count)
    {
      byte[] bytes = new byte[count];
      using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        random.GetBytes(bytes);
      return bytes;
    }
  }
}
