/*
 * Turns a DataRecord into one byte array in two passes over the indexes from kf01L8S097. The first
 * pass adds up the exact size, and the second writes each entry. Each entry is a 4-byte index, a
 * 1-byte ValueKind, a 2-byte length field and then the data. Multi-byte numbers are written low
 * byte first by WriteInt16, WriteInt32 and WriteInt64. CreateMessage maps each value's runtime
 * type to a ValueKind, and both passes rely on that same mapping so the counted size and the
 * written bytes agree.
 */
using System;

namespace ValueSerialization
{
    internal static class ValueSerializer {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ValueKind CreateMessage(object o)
        {
            var t = o.GetType();
            switch(Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: return ValueKind.Boolean;
                case TypeCode.Byte: return ValueKind.Byte;
                case TypeCode.Int16: return ValueKind.Int16;
                case TypeCode.Int32: return ValueKind.Int32;
                case TypeCode.Int64: return ValueKind.Int64;
                case TypeCode.String: return ValueKind.String;
                case TypeCode.DateTime: return ValueKind.DateTime;
                default:
                    if (t == typeof(byte[])) return ValueKind.ByteArray;
                    if (t == typeof(Guid)) return ValueKind.Guid;
                    throw new NotSupportedException(string.Format(StringTable.StringResources.NgAuVJw4r2(2428), t));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] Serialize(DataRecord message)
        {
            // get count
            var count = 0;
            // Both passes must see the same entries with the same values; if the record changed
            // between them, the write pass could overrun or underfill dest.
            foreach (var index in message.kf01L8S097())
            {
                var value = message.E591FNsXo2<object>(index);
                var code = CreateMessage(value);

                // Header (7): DataId (4), Format (1), DataSize (2)
                count += 7;

                // Data
                switch (code)
                {
                    case ValueKind.Boolean: ++count; break;
                    case ValueKind.Byte: ++count; break;
                    case ValueKind.Int16: count += 2; break;
                    case ValueKind.Int32: count += 4; break;
                    case ValueKind.Int64: count += 8; break;
                    // Two bytes per character, matching WriteString.
                    case ValueKind.String: count += ((string)value).Length * 2; break;
                    case ValueKind.DateTime: count += 8/*ticks*/; break;
                    case ValueKind.ByteArray: count += ((byte[])value).Length; break;
                    case ValueKind.Guid: count += 16; break;
                    default:
                        throw new NotSupportedException(string.Format(StringTable.StringResources.NgAuVJw4r2(2488), (int)code));
                }
            }

            // Sized exactly from the first pass, so the write pass fills it with no spare bytes.
            var dest = new byte[count];

            // get data
            var offset = 0;
            foreach (var index in message.kf01L8S097())
            {
                var value = message.E591FNsXo2<object>(index);
                var code = CreateMessage(value);

                // The record index is written as the 4-byte entry id.
                WriteInt32(dest, offset, index);
                offset += 4;

                // The kind is stored as the low byte of its ValueKind value.
                dest[offset++] = unchecked((byte)code);
                switch (code)
                {
                    case ValueKind.Boolean:
                        WriteInt16(dest, offset, 1);
                        offset += 2;
                        dest[offset++] = (bool)value ? (byte)1 : (byte)0;
                        break;
                    case ValueKind.Byte:
                        WriteInt16(dest, offset, 1);
                        offset += 2;
                        dest[offset++] = (byte)value;
                        break;
                    case ValueKind.Int16:
                        WriteInt16(dest, offset, 2);
                        offset += 2;
                        WriteInt16(dest, offset, (short)value);
                        offset += 2;
                        break;
                    case ValueKind.Int32:
                        WriteInt16(dest, offset, 4);
                        offset += 2;
                        WriteInt32(dest, offset, (int)value);
                        offset += 4;
                        break;
                    case ValueKind.Int64:
                        WriteInt16(dest, offset, 8);
                        offset += 2;
                        WriteInt64(dest, offset, (long)value);
                        offset += 8;
                        break;
                    case ValueKind.String:
                        var str = (string) value;
                        // For strings the length field holds the character count, while for byte
                        // arrays it holds the byte count.
                        WriteInt16(dest, offset, (short) str.Length);
                        offset += 2;
                        WriteString(dest, offset, str);
                        offset += (str.Length * 2);
                        break;
                    case ValueKind.DateTime:
                        WriteInt16(dest, offset, 8/*ticks*/);
                        offset += 2;
                        // Only Ticks are written, so the DateTime's Kind is not kept.
                        WriteInt64(dest, offset, ((DateTime)value).Ticks);
                        offset += 8;
                        break;
                    case ValueKind.ByteArray:
                        var byteArray = (byte[])value;
                        WriteInt16(dest, offset, (short)byteArray.Length);
                        offset += 2;
                        Buffer.BlockCopy(byteArray, 0, dest, offset, byteArray.Length);
                        offset += byteArray.Length;
                        break;
                    case ValueKind.Guid:
                        WriteInt16(dest, offset, 16);
                        offset += 2;
                        // Writes the 16 bytes in the order Guid.ToByteArray returns them.
                        Buffer.BlockCopy(((Guid)value).ToByteArray(), 0, dest, offset, 16);
                        offset += 16;
                        break;
                    default:
                        throw new NotSupportedException(string.Format(StringTable.StringResources.NgAuVJw4r2(2488), (int)code));
                }
            }

            return dest;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteInt16(byte[] dest, int offset, short value)
        {
            // Low byte first: 0x1234 is written as 0x34 then 0x12.
            dest[offset] = unchecked((byte)value);
            dest[offset + 1] = unchecked((byte)(value >> 8));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteInt32(byte[] dest, int offset, int value)
        {
            // Same low-byte-first order over four bytes; WriteInt64 below extends it to eight.
            dest[offset] = unchecked((byte)value);
            dest[offset + 1] = unchecked((byte)(value >> 8));
            dest[offset + 2] = unchecked((byte)(value >> 16));
            dest[offset + 3] = unchecked((byte)(value >> 24));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteInt64(byte[] dest, int offset, long value)
        {
            dest[offset] = unchecked((byte)value);
            dest[offset + 1] = unchecked((byte)(value >> 8));
            dest[offset + 2] = unchecked((byte)(value >> 16));
            dest[offset + 3] = unchecked((byte)(value >> 24));
            dest[offset + 4] = unchecked((byte)(value >> 32));
            dest[offset + 5] = unchecked((byte)(value >> 40));
            dest[offset + 6] = unchecked((byte)(value >> 48));
            dest[offset + 7] = unchecked((byte)(value >> 56));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteString(byte[] dest, int offset, string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                // Each UTF-16 code unit takes two bytes, so a surrogate pair takes four; no
                // terminator is written, because the header carries the length.
                WriteInt16(dest, offset, unchecked((short)value[i]));
                offset += 2;
            }
        }
    }
}
