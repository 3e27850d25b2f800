using System.IO;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A long value that a slot hands through its callback (ColumnInfo2.Converter, OracleParameter.BindLob)
  /// piece by piece, which no file holds; written from its callers. Reading (the row reader): each call
  /// of the callback opens the next piece g(), the one before it being full; c(n) ends the value with n
  /// bytes in the last piece, b(indicator) keeps its indicator (h()), f() and GetBytes() give the value,
  /// and b(bytes) puts converted text in its place. Writing (the long-data writer): an ended value
  /// (c()) goes as one piece, g(), with none after it (d()). Its makers pass false; nothing reads it.
  /// </summary>
  internal sealed class LobChunk
  {
    private const int PieceSize = 8192;

    private readonly MemoryStream value = new MemoryStream();
    private byte[] piece;
    private bool complete;
    private int indicator;

    public LobChunk(bool flag)
    {
    }

    /// <summary>Opens the next piece of a value being read; an ended value is left as it is.</summary>
    internal LobChunk a()
    {
      if (!complete)
      {
        if (piece != null)
          value.Write(piece, 0, piece.Length);
        piece = new byte[PieceSize];
      }
      return this;
    }

    public byte[] g()
    {
      return complete ? f() : piece;
    }

    public void c(int length)
    {
      value.Write(piece, 0, length);
      piece = null;
      complete = true;
    }

    public bool c()
    {
      return complete;
    }

    public bool d()
    {
      return false;
    }

    public void b(int indicator)
    {
      this.indicator = indicator;
    }

    public int h()
    {
      return indicator;
    }

    public void b(byte[] bytes)
    {
      value.SetLength(0);
      value.Write(bytes, 0, bytes.Length);
      piece = null;
      complete = true;
    }

    public byte[] f()
    {
      return value.ToArray();
    }

    public byte[] GetBytes()
    {
      return f();
    }

    /// <summary>The value as text (a LONG column's, ArrayListValueReader).</summary>
    public string GetString(Encoding encoding)
    {
      return encoding.GetString(f());
    }
  }
}
