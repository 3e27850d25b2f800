/*
 * Encodes values into a DataPacket, and each write ends in one of the packet's a overloads.
 * Integer layout follows the representation array taken from the context at construction: entry 1
 * governs 16-bit values and entry 2 governs 32-bit values. In each entry, bit 1 selects a
 * count-prefixed form with leading zero bytes dropped, bit 2 selects low byte first, and neither
 * means high byte first. Byte arrays pass through WriteSegment, which splits anything over 64
 * bytes into chunks. A five-byte scratch buffer is reused by each integer write.
 */
namespace Devart.Data.Oracle
{
    internal class DataWriter
    {
        private DataPacket output;
        private ConnectionContext connection;
        private byte[] buffer;
        private byte[] representation;

        public DataWriter(ConnectionContext context, DataPacket packet)
        {
            output = packet;
            connection = context;
            buffer = new byte[5];
            representation = context.d();
        }

        /// <summary>
        /// Overwrites only the first four entries of the array obtained from context.d(), so later
        /// integer writes use the new layout.
        /// </summary>
        public void SetFlags(byte[] flags)
        {
            representation[0] = flags[0];
            representation[1] = flags[1];
            representation[2] = flags[2];
            representation[3] = flags[3];
        }

        public void WriteZeros(int count)
        {
            for (var i = 0; i < count; i++)
            {
                this.WriteByte((byte) 0);
            }
        }

        public void WriteByte(byte value)
        {
            output.a(value);
        }

        public void WriteSByte(sbyte value)
        {
            this.WriteByte((byte) value);
        }

        public void WriteUInt16(ushort value)
        {
            this.WriteInt16((short) value);
        }

        public void WriteInt16(short value)
        {
            // With bit 1 clear and bit 2 set, 0x1234 is sent as 0x34, 0x12; with both bits clear
            // it is sent as 0x12, 0x34.
            var flags = representation[1];
            if ((flags & 1) != 0)
            {
                this.WriteCompressed(value, (byte) 1);
                return;
            }
            if ((flags & 2) != 0)
            {
                buffer[0] = (byte) value;
                buffer[1] = (byte) (value >> 8);
            }
            else
            {
                buffer[1] = (byte) value;
                buffer[0] = (byte) (value >> 8);
            }
            output.a(buffer, 0, 2);
        }

        public void WriteUInt32(uint value)
        {
            this.WriteInt32((int) value);
        }

        public void WriteInt32(int value)
        {
            var flags = representation[2];
            if ((flags & 1) != 0)
            {
                this.WriteCompressed(value, (byte) 2);
                return;
            }
            if ((flags & 2) != 0)
            {
                buffer[0] = (byte) value;
                buffer[1] = (byte) (value >> 8);
                buffer[2] = (byte) (value >> 16);
                buffer[3] = (byte) (value >> 24);
            }
            else
            {
                buffer[3] = (byte) value;
                buffer[2] = (byte) (value >> 8);
                buffer[1] = (byte) (value >> 16);
                buffer[0] = (byte) (value >> 24);
            }
            output.a(buffer, 0, 4);
        }

        private void WriteCompressed(int value, byte kind)
        {
            // The buffer is filled from index 4 backwards; 0x0102 as a 16-bit value puts 1, 2 at
            // indexes 3–4 and the prefix 2 at index 2, sending 2, 1, 2. A 16-bit -1 sends 2, 255,
            // 255, and zero sends the single byte 0.
            var index = 4;
            // The value is shifted as unsigned at its own width, so it always reaches zero
            // within the four bytes available.
            var remaining = kind == 1 ? (uint) (ushort) value : (uint) value;
            while (remaining != 0)
            {
                buffer[index] = (byte) remaining;
                remaining >>= 8;
                index--;
            }
            buffer[index] = (byte) (4 - index);
            output.a(buffer, index, 5 - index);
        }

        public void WriteBool(bool value)
        {
            byte b;
            if (value)
            {
                b = 1;
            }
            else
            {
                b = 0;
            }
            this.WriteByte(b);
        }

        public void WriteBytes(byte[] data)
        {
            // Null and empty arrays write nothing, not even a length byte.
            if (data != null && data.Length != 0)
            {
                this.WriteSegment(data, 0, data.Length);
            }
        }

        public void WriteString(string value)
        {
            if (value != null && value.Length > 0)
            {
                var bytes = connection.p().GetBytes(value);
                this.WriteBytes(bytes);
            }
        }

        public void WriteLengthPrefixedBytes(byte[] data)
        {
            // data must not be null. The count goes through WriteUInt32 and so follows
            // representation entry 2, and an empty array sends only that count.
            var size = data.Length;
            this.WriteUInt32((uint) size);
            if (size > 0)
            {
                this.WriteSegment(data, 0, size);
            }
        }

        public void WriteLengthPrefixedString(string value)
        {
            // A null or empty string writes nothing at all, unlike an empty array given to
            // WriteLengthPrefixedBytes, which still sends a zero count.
            if (value != null && value.Length > 0)
            {
                var bytes = connection.p().GetBytes(value);
                this.WriteLengthPrefixedBytes(bytes);
            }
        }

        public void WriteSegment(byte[] data, int offset, int count)
        {
            // Segments longer than 64 bytes are sent as 254, then chunks of at most 64 bytes each
            // led by its size, then 0; 150 bytes become 254, 64 and 64 bytes, 64 and 64 bytes, 22
            // and 22 bytes, then 0.
            if (count > 64)
            {
                this.WriteByte(254);
                do
                {
                    int chunk;
                    if (count > 64)
                    {
                        chunk = 64;
                    }
                    else
                    {
                        chunk = count;
                    }
                    this.WriteByte((byte) chunk);
                    output.a(data, offset, chunk);
                    offset += chunk;
                    count -= chunk;
                } while (count != 0);
                this.WriteByte(0);
                return;
            }
            // Segments of 64 bytes or fewer go out in one piece, led by a single count byte only
            // when connection.j() returns 2.
            if (connection.j() == 2)
            {
                this.WriteByte((byte) count);
            }
            output.a(data, offset, count);
        }

        public void WriteRaw(byte[] data)
        {
            if (data != null)
            {
                output.a(data, 0, data.Length);
            }
        }

        /// <summary>
        /// The bytes are sent raw with no length prefix, after a bit-for-bit copy into a byte
        /// array.
        /// </summary>
        public void WriteSBytes(sbyte[] data)
        {
            int size;
            if (data == null)
            {
                size = 0;
            }
            else
            {
                size = data.Length;
            }
            if (size > 0)
            {
                var bytes = new byte[size];
                System.Buffer.BlockCopy(data, 0, bytes, 0, size);
                output.a(bytes, 0, size);
            }
        }

        public void WriteUInt32Array(uint[] values)
        {
            for (var i = 0; values != null && i < values.Length; i++)
            {
                this.WriteInt32((int) values[i]);
            }
        }

        /// <summary>
        /// Null or empty writes one 0 byte; otherwise a 32-bit count precedes the segment, and a
        /// segment over 64 bytes adds its own chunk framing.
        /// </summary>
        public void WriteCountedBytes(byte[] data)
        {
            int size;
            if (data == null)
            {
                size = 0;
            }
            else
            {
                size = data.Length;
            }
            if (size > 0)
            {
                this.WriteInt32(size);
                this.WriteSegment(data, 0, size);
                return;
            }
            this.WriteByte(0);
        }

        public void WriteTrue()
        {
            this.WriteByte(1);
        }

        public void WriteFalse()
        {
            this.WriteByte(0);
        }

        /// <summary>
        /// Fills bytes with value high byte first, one byte per array element, and returns how many
        /// are significant; this method writes at most the count, never the bytes. With bit 1 of
        /// representation[kind] set, leading zero bytes are overwritten instead of counted and the
        /// count is written: a four-byte array and 0x0102 give count 2 with bytes[0..1] = 1, 2, and
        /// zero gives 0. With bit 2 set, the first count bytes are then reversed in place.
        /// </summary>
        public byte EncodeNumber(int value, ref byte[] bytes, byte kind)
        {
            var flags = representation[kind];
            var leading = true;
            byte count = 0;
            for (var shift = bytes.Length - 1; shift >= 0; shift--)
            {
                bytes[count] = (byte) (value >> (8*shift));
                if ((flags & 1) > 0)
                {
                    if (!leading || bytes[count] != 0)
                    {
                        leading = false;
                        count++;
                    }
                }
                else
                {
                    count++;
                }
            }
            if ((flags & 1) > 0)
            {
                this.WriteByte(count);
            }
            if ((flags & 2) > 0)
            {
                this.ReverseBytes(bytes, count);
            }
            return count;
        }

        private void ReverseBytes(byte[] bytes, byte count)
        {
            for (var i = 0; i < count/2; i++)
            {
                var temp = bytes[i];
                bytes[i] = bytes[count - 1 - i];
                bytes[count - 1 - i] = temp;
            }
        }

        /// <summary>
        /// Produces the same output as WriteZeros.
        /// </summary>
        internal void WritePadding(int count)
        {
            for (var i = 0; i < count; i++)
            {
                this.WriteByte((byte) 0);
            }
        }

        internal void WriteFill(byte value, int count)
        {
            output.a(value, count);
        }
    }
}
