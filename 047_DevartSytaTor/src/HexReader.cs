/*
 * Presents the bytes of a stream as uppercase hexadecimal text, two characters per byte, with an
 * optional delimiter between consecutive bytes. Read drains an internal character buffer and
 * refills it from the stream whenever it is empty. It stops once the stream returns zero bytes.
 * The reader disposes the stream when it is disposed itself.
 */
using System;
using System.IO;

namespace Devart.SytaTor
{
    public class HexReader : TextReader
    {
        private readonly Stream stream;
        private byte[] binary = null;
        private char[] buffer = null;

        /// <summary>
        /// Index of the next unread character in buffer; bufferRead counts the characters still
        /// left from there.
        /// </summary>
        private int bufferPosition;
        private int bufferRead;

        private bool streamComplete;

        private readonly string delimiter;

        public HexReader(Stream stream, string delimiter = null)
        {
            this.stream = stream;
            this.delimiter = delimiter;
        }

        protected override void Dispose(bool disposing)
        {
            stream.Dispose();
            base.Dispose(disposing);
        }

        public override int Read(char[] buffer, int index, int count)
        {
            int left = count;
            while (left > 0)
            {
                if (bufferRead == 0)
                    ReadStream(count);
                if (bufferRead > 0)
                    Read(buffer, ref index, ref left);
                if (bufferRead == 0 && streamComplete)
                    break;
            }
            return count - left;
        }

        private void AllocateBuffer(int count)
        {
            // The buffers are sized once, from the count of the first read. With count 10 and a
            // two-character delimiter, charsPerByte is 4, so each chunk reads 3 bytes into a
            // 12-character buffer.
            int charsPerByte = 2 + (delimiter == null ? 0 : delimiter.Length);
            int bufferCount = (int)Math.Ceiling((float)count / charsPerByte);

            binary = new byte[bufferCount];
            buffer = new char[bufferCount * charsPerByte];
        }

        private void ReadStream(int count)
        {
            if (streamComplete)
                return;

            // No delimiter precedes the very first byte, because buffer is still null then. On
            // later refills the chunk's first byte gets one, so the separation continues across
            // chunks.
            bool needDelimiter = buffer != null && delimiter != null;

            if (buffer == null)
                AllocateBuffer(count);

            int read = stream.Read(binary, 0, binary.Length);
            // Only a read of zero bytes is taken as the end of the stream.
            streamComplete = read == 0;

            bufferPosition = 0;

            for (int i = 0; i < read; i++)
            {
                if (needDelimiter)
                {
                    string s = delimiter;
                    for (int j = 0; j < s.Length; j++)
                    {
                        char c = s[j];
                        buffer[bufferRead++] = c;
                    }
                }

                // The high nibble is written first, so byte 0x3C becomes "3C".
                buffer[bufferRead++] = "0123456789ABCDEF"[(binary[i] >> 4) & 0xF];
                buffer[bufferRead++] = "0123456789ABCDEF"[binary[i] & 0xF];

                needDelimiter = delimiter != null;
            }
        }

        private int Read(char[] destination, ref int destinationIndex, ref int destinationCount)
        {
            // Copies as many buffered characters as the caller still wants and advances both
            // positions, so a partly drained buffer continues on the next call.
            int written = Math.Min(bufferRead, destinationCount);
            Array.Copy(buffer, bufferPosition, destination, destinationIndex, written);

            destinationCount -= written;
            destinationIndex += written;
            bufferRead -= written;
            bufferPosition += written;

            return written;
        }
    }
}
