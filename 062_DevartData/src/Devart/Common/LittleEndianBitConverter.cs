/*
 * Converts primitive values to and from byte arrays that are always in little-endian order,
 * whatever the byte order of the machine. Each GetBytes overload takes the native bytes from
 * BitConverter and, on a big-endian machine, reverses them in place. Each To* reader, on a
 * big-endian machine, first copies the requested bytes in reverse into a small fresh array and
 * reads that from index 0. On a little-endian machine every member simply forwards to
 * BitConverter. The Boolean and hex ToString members never reorder, since a bool is one byte and
 * hex text follows array order.
 */
using System;

namespace Devart.Common
{
  internal static class LittleEndianBitConverter
  {
    /// <summary>
    /// Swaps byte i with its mirror from the end, so a 4-byte buffer swaps 0 with 3 and 1 with 2;
    /// for an odd length the middle byte stays where it is.
    /// </summary>
    private static void Reverse(byte[] buf)
    {
      for (int i = 0; i < buf.Length / 2; ++i)
      {
        byte t = buf[i];
        buf[i] = buf[buf.Length - i - 1];
        buf[buf.Length - i - 1] = t;
      }
    }

    /// <summary>
    /// Copies count bytes from buf, starting at startIndex, into result in reverse order and
    /// returns result, leaving buf untouched. For startIndex 3 and count 4, result[0..3] receives
    /// buf[6], buf[5], buf[4] and buf[3]. result must hold at least count bytes.
    /// </summary>
    private static byte[] Reverse(byte[] buf, ref byte[] result, int startIndex, int count)
    {
      int j = startIndex + count - 1;
      for (int i = 0; i < count; ++i)        
        result[i] = buf[j--];
      return result;
    }

    /// <summary>
    /// A bool is a single byte, so no reordering applies.
    /// </summary>
    public static byte[] GetBytes(bool value)
    {
      return BitConverter.GetBytes(value);
    }

    public static byte[] GetBytes(char value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    public static byte[] GetBytes(double value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    public static byte[] GetBytes(short value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    /// <summary>
    /// For 0x01020304 the result is {04, 03, 02, 01} on any machine: a big-endian BitConverter
    /// yields {01, 02, 03, 04}, which Reverse turns around.
    /// </summary>
    public static byte[] GetBytes(int value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    public static byte[] GetBytes(long value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    public static byte[] GetBytes(float value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    public static byte[] GetBytes(ushort value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    public static byte[] GetBytes(uint value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    public static byte[] GetBytes(ulong value)
    {
      byte[] buf = BitConverter.GetBytes(value);
      if (!BitConverter.IsLittleEndian) Reverse(buf);
      return buf;
    }

    public static bool ToBoolean(byte[] value, int startIndex)
    {
      return BitConverter.ToBoolean(value, startIndex);
    }

    public static char ToChar(byte[] value, int startIndex)
    {
      // The reversed copy replaces value and startIndex is reset to 0, because the copy holds only
      // the two requested bytes.
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[2];
        value = Reverse(value, ref buf, startIndex, 2);
        startIndex = 0;
      }
      return BitConverter.ToChar(value, startIndex);
    }

    public static double ToDouble(byte[] value, int startIndex)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[8];
        value = Reverse(value, ref buf, startIndex, 8);
        startIndex = 0;
      }
      return BitConverter.ToDouble(value, startIndex);
    }

    public static short ToInt16(byte[] value, int startIndex)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[2];
        value = Reverse(value, ref buf, startIndex, 2);
        startIndex = 0;
      }
      return BitConverter.ToInt16(value, startIndex);
    }

    public static int ToInt32(byte[] value, int startIndex)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[4];
        value = Reverse(value, ref buf, startIndex, 4);
        startIndex = 0;
      }
      return BitConverter.ToInt32(value, startIndex);
    }

    public static long ToInt64(byte[] value, int startIndex)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[8];
        value = Reverse(value, ref buf, startIndex, 8);
        startIndex = 0;
      }
      return BitConverter.ToInt64(value, startIndex);
    }

    public static float ToSingle(byte[] value, int startIndex)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[4];
        value = Reverse(value, ref buf, startIndex, 4);
        startIndex = 0;
      }
      return BitConverter.ToSingle(value, startIndex);
    }

    /// <summary>
    /// Hex text lists the bytes in array order, so these overloads need no byte-order handling.
    /// </summary>
    public static string ToString(byte[] value)
    {
      return BitConverter.ToString(value);
    }

    public static string ToString(byte[] value, int startIndex)
    {
      return BitConverter.ToString(value, startIndex);
    }

    public static string ToString(byte[] value, int startIndex, int length)
    {
      return BitConverter.ToString(value, startIndex, length);
    }

    public static ushort ToUInt16(byte[] value, int startIndex)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[2];
        value = Reverse(value, ref buf, startIndex, 2);
        startIndex = 0;
      }
      return BitConverter.ToUInt16(value, startIndex);
    }

    public static uint ToUInt32(byte[] value, int startIndex)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[4];
        value = Reverse(value, ref buf, startIndex, 4);
        startIndex = 0;
      }
      return BitConverter.ToUInt32(value, startIndex);
    }

    public static ulong ToUInt64(byte[] value, int startIndex)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] buf = new byte[8];
        value = Reverse(value, ref buf, startIndex, 8);
        startIndex = 0;
      }
      return BitConverter.ToUInt64(value, startIndex);
    }
  }
}
