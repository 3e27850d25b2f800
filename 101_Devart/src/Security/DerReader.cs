/*
 * Static helpers that walk DER-encoded bytes using an offset held by the caller. Each read checks
 * for an end-of-contents pair, skips a one-byte tag, decodes the length and moves the offset past
 * what it consumed. ReadSingleByte expects a one-byte value and ReadBytes copies out the content.
 * ReadLength stops at the start of the content, so callers can step into a constructed element.
 */
using System;
using System.Security;

namespace Devart.Security {
  internal sealed class DerReader {
    private static long SIZE_MAX = Int32.MaxValue;

    private static int TAG_PRIMITE = 1;

    private static int MAX_LEN_MASK = 4;
    private static int TAG_MASK = 31;

    public static byte ReadSingleByte(byte[] buffer, ref long offset) {
      if (CheckEndOfContents(buffer, offset, buffer.Length))
        throw new Exception("Unexpected sequence has been found.");

      if (ReadLength(buffer, ref offset) != TAG_PRIMITE)
        throw new Exception("Unexpected object length.");

      return buffer[offset++];
    }

    public static byte[] ReadBytes(byte[] buffer, ref long offset) {
      if (CheckEndOfContents(buffer, offset, buffer.Length))
        throw new Exception("Unexpected sequence has been found.");

      long size = ReadLength(buffer, ref offset);
      byte[] result = new byte[size];
      Buffer.BlockCopy(buffer, (Int32)offset, result, 0, (Int32)size);
      offset += size;
      return result;
    }

    public static long ReadLength(byte[] buffer, ref long offset) {
      // When the low five bits are all set (value 31), the tag uses the multi-byte form, which is
      // rejected.
      if ((buffer[offset] & TAG_MASK) == TAG_MASK)
        throw new Exception("Invalid object tag.");

      offset++;

      return DecodeLength(buffer, ref offset);
    }

    private static long DecodeLength(byte[] buffer, ref long offset) {
      long length = 0;

      // Returns 0 without moving the offset when the length byte is at or past the last index.
      if (offset >= buffer.Length - 1) return 0;

      // 0x80 on its own is the indefinite-length form and yields 0.
      if (buffer[offset] == 0x80) {
        length = 0;
        offset++;
      }
      else {
        // In the short form, a byte below 0x80 is the length itself. In the long form, the low
        // seven bits count the length bytes that follow (at most 4), read big-endian, so 0x82 0x01
        // 0x00 gives 256.
        long cnt = buffer[offset] & 0x7f;
        if ((buffer[offset++] & 0x80) != 0) {
          if (cnt > MAX_LEN_MASK) return 0;

          if (offset + cnt >= buffer.Length - 1) return 0;

          while (cnt-- > 0) {
            length <<= 8;
            length |= buffer[offset++];
          }
        }
        else {
          length = (long)cnt;
        }
      }

      // This check and the failure cases above return 0 rather than throwing.
      if (length > SIZE_MAX) return 0;

      return length;
    }

    private static bool CheckEndOfContents(byte[] buffer, long offset, long size) {
      // Checks the two bytes at the offset for the pair 0x00 0x00.
      if (size < 2) return false;

      if (buffer[offset] == 0x00 && buffer[offset + 1] == 0x00) {
        offset += 2;
        return true;
      }
      return false;
    }
  }
}
