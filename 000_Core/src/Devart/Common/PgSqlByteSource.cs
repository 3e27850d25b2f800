using System;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// A run of the bytes a result row holds, read one after another (the escaped and hex forms of bytea are decoded
  /// from it), and the characters those bytes decode to in the client encoding. The reader fills the buffer from the
  /// wire behind the bytes not yet read (c keeps them at the front), marks the filled range (a, GoTo), and reads bytes
  /// (Read) or decodes the range into characters (k) that it then copies (a) or skips (d).
  /// </summary>
  internal class PgSqlByteSource
  {
    private readonly byte[] buffer;
    private readonly Decoder decoder;
    private char[] chars;
    private int position;
    private int end;
    private int kept;
    private int charPosition;
    private int charCount;

    public PgSqlByteSource(int size, Encoding encoding)
    {
      buffer = new byte[size];
      decoder = (encoding ?? Encoding.UTF8).GetDecoder();
      chars = new char[(encoding ?? Encoding.UTF8).GetMaxCharCount(size)];
    }

    /// <summary>The buffer the reader fills.</summary>
    public byte[] d() { return buffer; }

    /// <summary>The buffer's size.</summary>
    public int g() { return buffer.Length; }

    /// <summary>Where the next byte is read.</summary>
    public int e() { return position; }
    public int Position() { return position; }

    /// <summary>The end of the filled range (where the next bytes from the wire go).</summary>
    public int f() { return end; }
    public int Origin() { return end; }

    /// <summary>How many bytes were kept at the front by the last c.</summary>
    public int b() { return kept; }

    public int Available() { return end - position; }

    public bool Eof() { return position >= end; }

    public byte Read() { return buffer[position++]; }

    /// <summary>Marks the range [pos, newEnd) as the bytes to read.</summary>
    public void a(int pos, int newEnd)
    {
      position = pos;
      end = newEnd;
    }

    public void GoTo(int pos, int newEnd) { a(pos, newEnd); }

    /// <summary>Moves the bytes not yet read (an escape cut off at the end: reserve at most) to the front.</summary>
    public void c(int reserve)
    {
      kept = Math.Max(0, end - position);
      Buffer.BlockCopy(buffer, position, buffer, 0, kept);
      position = 0;
      end = kept;
    }

    /// <summary>Forgets what the buffer holds (a new row).</summary>
    public void l()
    {
      position = end = kept = charPosition = charCount = 0;
      decoder.Reset();
    }

    /// <summary>Decodes the bytes not yet read into characters (a character cut off at the end waits in the decoder for the next bytes).</summary>
    public void k()
    {
      int count = end - position;
      if (chars.Length < count)
        chars = new char[count];
      charCount = decoder.GetChars(buffer, position, count, chars, 0, false);
      charPosition = 0;
      position = end;
    }

    /// <summary>The next character to hand out.</summary>
    public int cdd() { return charPosition; }

    /// <summary>How many characters the last k decoded.</summary>
    public int h() { return charCount; }

    /// <summary>Copies up to count decoded characters; answers how many.</summary>
    public int a(char[] target, int index, int count)
    {
      int n = Math.Min(count, charCount - charPosition);
      Array.Copy(chars, charPosition, target, index, n);
      charPosition += n;
      return n;
    }

    /// <summary>Skips up to count decoded characters; answers how many.</summary>
    public int d(int count)
    {
      int n = Math.Min(count, charCount - charPosition);
      charPosition += n;
      return n;
    }
  }
}
