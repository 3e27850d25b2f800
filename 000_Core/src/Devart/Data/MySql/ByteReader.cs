using System;

namespace Devart.Data.MySql
{
  /// <summary>Reads the MySQL protocol's little-endian numbers from a byte buffer.</summary>
  internal static class ByteReader
  {
    public static short ReadInt16(byte[] buffer, int offset)
    {
      return (short)(buffer[offset] | buffer[offset + 1] << 8);
    }

    public static ushort ReadUInt16(byte[] buffer, int offset)
    {
      return (ushort)ReadInt16(buffer, offset);
    }

    public static int ReadInt32(byte[] buffer, int offset)
    {
      return buffer[offset] | buffer[offset + 1] << 8 | buffer[offset + 2] << 16 | buffer[offset + 3] << 24;
    }

    public static uint ReadUInt32(byte[] buffer, int offset)
    {
      return (uint)ReadInt32(buffer, offset);
    }

    public static long ReadInt64(byte[] buffer, int offset)
    {
      return (long)ReadUInt32(buffer, offset) | (long)ReadInt32(buffer, offset + 4) << 32;
    }

    public static ulong ReadUInt64(byte[] buffer, int offset)
    {
      return (ulong)ReadInt64(buffer, offset);
    }

    public static float ReadSingle(byte[] buffer, int offset)
    {
      return BitConverter.IsLittleEndian ? BitConverter.ToSingle(buffer, offset) : BitConverter.ToSingle(BitConverter.GetBytes(ReadInt32(buffer, offset)), 0);
    }

    public static double ReadDouble(byte[] buffer, int offset)
    {
      return BitConverter.Int64BitsToDouble(ReadInt64(buffer, offset));
    }

    /// <summary>A 32-bit number as the prepared-result buffer keeps a value's flags and error (the same as ReadInt32).</summary>
    public static int g(byte[] buffer, int offset)
    {
      return ReadInt32(buffer, offset);
    }
  }
}
