using System;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The buffer a streamed row is read through: bytes stand between Position and End; text
  /// columns are decoded from them piece by piece (a character split between two fills is kept by
  /// the decoder) into characters that are then read or skipped.
  /// </summary>
  internal class ByteCharBuffer
  {
    private readonly byte[] data;
    private readonly Decoder decoder;
    private int position;
    private int end;
    private char[] chars = new char[1024];
    private int charPosition;
    private int charCount;

    public ByteCharBuffer(int capacity, Encoding encoding)
    {
      data = new byte[capacity];
      decoder = (encoding ?? Encoding.UTF8).GetDecoder();
    }

    public byte[] GetData()
    {
      return data;
    }

    public int Capacity()
    {
      return data.Length;
    }

    public int Position()
    {
      return position;
    }

    public int End()
    {
      return end;
    }

    /// <summary>Bytes not yet taken.</summary>
    public int Available()
    {
      return end - position;
    }

    public void SetRange(int position, int end)
    {
      this.position = position;
      this.end = end;
    }

    /// <summary>Empties the buffer (bytes and decoded characters) for a new row.</summary>
    public void Reset()
    {
      position = end = 0;
      charPosition = charCount = 0;
      decoder.Reset();
    }

    /// <summary>Moves the bytes not yet taken to the start, so the buffer can be topped up.</summary>
    public void Compact(int reserve)
    {
      if (position == 0)
        return;
      int available = Available();
      Buffer.BlockCopy(data, position, data, 0, available);
      position = 0;
      end = available;
    }

    /// <summary>Decoded characters not yet read.</summary>
    public int CharsAvailable()
    {
      return charCount - charPosition;
    }

    /// <summary>Decodes up to maxBytes of the bytes not yet taken; answers how many bytes it took.</summary>
    public int DecodeBytes(int maxBytes)
    {
      int count = Math.Min(maxBytes, Available());
      if (count <= 0)
        return 0;
      int needed = decoder.GetCharCount(data, position, count, false);
      if (chars.Length < needed)
        chars = new char[needed];
      charCount = decoder.GetChars(data, position, count, chars, 0, false);
      charPosition = 0;
      position += count;
      return count;
    }

    public int ReadChars(char[] target, int offset, int count)
    {
      count = Math.Min(count, CharsAvailable());
      Array.Copy(chars, charPosition, target, offset, count);
      charPosition += count;
      return count;
    }

    public int SkipChars(int count)
    {
      count = Math.Min(count, CharsAvailable());
      charPosition += count;
      return count;
    }
  }
}
