/*
 * Converts primitive values to and from byte arrays that are always in little-endian order,
 * whatever the byte order of the machine. Each method wraps System.BitConverter. On a big-endian
 * machine, GetBytes reverses the result in place. The To methods there first copy the requested
 * bytes into a new buffer in reverse order and then read that buffer from index 0. On
 * little-endian machines every call goes straight to BitConverter. bool values are single bytes
 * and hex strings keep the input order, so neither is ever reordered.
 */
namespace Devart.Common {
    using System;
    internal static class EndianBitConverter {
        /// <summary>
        /// Reverses the array in place by swapping pairs from both ends; [1,2,3,4] becomes
        /// [4,3,2,1], and the middle byte of an odd-length array stays where it is.
        /// </summary>
        private static void Reverse(byte[] bytes) {
            for (int i = 0; i < bytes.Length / 2; i++) {
                byte temp = bytes[i];
                bytes[i] = bytes[bytes.Length - i - 1];
                bytes[bytes.Length - i - 1] = temp;
            }
        }
        /// <summary>
        /// Writes length bytes into target, starting at target[0], reading source backward from
        /// offset+length-1; with offset 2 and length 4, target[0] = source[5] and target[3] =
        /// source[2]. target must hold at least length bytes, and the array access throws
        /// IndexOutOfRangeException when offset+length runs past the end of source.
        /// </summary>
        private static byte[] CopyReversed(byte[] source, ref byte[] target, int offset, int length) {
            int position = offset + length - 1;
            for (int i = 0; i < length; i++) {
                target[i] = source[position--];
            }
            return target;
        }
        /// <summary>
        /// A bool converts to one byte, so it needs no reordering.
        /// </summary>
        public static byte[] GetBytes(bool value) {
            return BitConverter.GetBytes(value);
        }
        /// <summary>
        /// On big-endian hosts BitConverter returns the most significant byte first, so the bytes
        /// are reversed to keep the result little-endian.
        /// </summary>
        public static byte[] GetBytes(char value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static byte[] GetBytes(double value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static byte[] GetBytes(short value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static byte[] GetBytes(int value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static byte[] GetBytes(long value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static byte[] GetBytes(float value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static byte[] GetBytes(ushort value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static byte[] GetBytes(uint value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static byte[] GetBytes(ulong value) {
            byte[] bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Reverse(bytes);
            return bytes;
        }
        public static bool ToBoolean(byte[] value, int startIndex) {
            return BitConverter.ToBoolean(value, startIndex);
        }
        /// <summary>
        /// The caller's array is never changed: on big-endian hosts value is pointed at a reversed
        /// copy of the two bytes, and startIndex is reset to 0 to match that copy.
        /// </summary>
        public static char ToChar(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[2];
                value = CopyReversed(value, ref buffer, startIndex, 2);
                startIndex = 0;
            }
            return BitConverter.ToChar(value, startIndex);
        }
        public static double ToDouble(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[8];
                value = CopyReversed(value, ref buffer, startIndex, 8);
                startIndex = 0;
            }
            return BitConverter.ToDouble(value, startIndex);
        }
        public static short ToInt16(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[2];
                value = CopyReversed(value, ref buffer, startIndex, 2);
                startIndex = 0;
            }
            return BitConverter.ToInt16(value, startIndex);
        }
        /// <summary>
        /// Bytes 01 00 00 00 read as 1 on either kind of host, because big-endian hosts read the
        /// reversed copy 00 00 00 01.
        /// </summary>
        public static int ToInt32(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[4];
                value = CopyReversed(value, ref buffer, startIndex, 4);
                startIndex = 0;
            }
            return BitConverter.ToInt32(value, startIndex);
        }
        public static long ToInt64(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[8];
                value = CopyReversed(value, ref buffer, startIndex, 8);
                startIndex = 0;
            }
            return BitConverter.ToInt64(value, startIndex);
        }
        public static float ToSingle(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[4];
                value = CopyReversed(value, ref buffer, startIndex, 4);
                startIndex = 0;
            }
            return BitConverter.ToSingle(value, startIndex);
        }
        /// <summary>
        /// BitConverter.ToString writes each byte as two uppercase hex digits joined by hyphens,
        /// for example "01-0A-FF", in the input's byte order.
        /// </summary>
        public static string ToHexString(byte[] value) {
            return BitConverter.ToString(value);
        }
        public static string ToHexString(byte[] value, int startIndex) {
            return BitConverter.ToString(value, startIndex);
        }
        public static string ToHexString(byte[] value, int startIndex, int length) {
            return BitConverter.ToString(value, startIndex, length);
        }
        public static ushort ToUInt16(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[2];
                value = CopyReversed(value, ref buffer, startIndex, 2);
                startIndex = 0;
            }
            return BitConverter.ToUInt16(value, startIndex);
        }
        public static uint ToUInt32(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[4];
                value = CopyReversed(value, ref buffer, startIndex, 4);
                startIndex = 0;
            }
            return BitConverter.ToUInt32(value, startIndex);
        }
        public static ulong ToUInt64(byte[] value, int startIndex) {
            if (!BitConverter.IsLittleEndian) {
                byte[] buffer = new byte[8];
                value = CopyReversed(value, ref buffer, startIndex, 8);
                startIndex = 0;
            }
            return BitConverter.ToUInt64(value, startIndex);
        }
    }
    /// <summary>
    /// GetName always returns the same fixed provider name string.
    /// </summary>
    internal class ProviderInfo {
        public string GetName() {
            return "Devart Data Providers";
        }
    }
}
