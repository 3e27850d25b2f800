using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  /// <summary>
  /// Single DES block steps for TripleDesCore's CBC chains, written from its callers: KS keeps an
  /// 8-byte key (as two words), pdesenc and pdesdec turn one 8-byte block with it. The block
  /// cipher itself is the framework's DES (ECB, no padding), which refuses DES's few weak keys.
  /// </summary>
  internal static class DESEncrypt
  {
    private const int BlockSize = 8;

    public static uint[] KS(byte[] key, int offset)
    {
      return new uint[] { BitConverter.ToUInt32(key, offset), BitConverter.ToUInt32(key, offset + 4) };
    }

    public static void pdesenc(byte[] source, int sourceOffset, byte[] target, int targetOffset, uint[] schedule)
    {
      Transform(source, sourceOffset, target, targetOffset, schedule, true);
    }

    public static void pdesdec(byte[] source, int sourceOffset, byte[] target, int targetOffset, uint[] schedule)
    {
      Transform(source, sourceOffset, target, targetOffset, schedule, false);
    }

    private static void Transform(byte[] source, int sourceOffset, byte[] target, int targetOffset, uint[] schedule, bool encrypt)
    {
      byte[] key = new byte[BlockSize];
      Buffer.BlockCopy(BitConverter.GetBytes(schedule[0]), 0, key, 0, 4);
      Buffer.BlockCopy(BitConverter.GetBytes(schedule[1]), 0, key, 4, 4);
      byte[] block = new byte[BlockSize];
      using (DES des = DES.Create())
      {
        des.Mode = CipherMode.ECB;
        des.Padding = PaddingMode.None;
        using (ICryptoTransform transform = encrypt ? des.CreateEncryptor(key, null) : des.CreateDecryptor(key, null))
          transform.TransformBlock(source, sourceOffset, BlockSize, block, 0);
      }
      Buffer.BlockCopy(block, 0, target, targetOffset, BlockSize);
    }
  }
}
