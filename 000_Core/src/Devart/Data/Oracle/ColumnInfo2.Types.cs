using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The slot fields that stand on 097's types (built with 097): the slot's own type, for which a value
  /// reader of the slot is made (OracleLobLocator's binds leave it null), and the kind that the bind
  /// describe reads from protocol 12 on (BindRequest), which nothing else reads; and the callbacks of a
  /// long value read or written in pieces.
  /// </summary>
  internal partial struct ColumnInfo2
  {
    public OracleTypeInfo ad;
    public BindKind ae;

    /// <summary>A long value's callback: it hands the slot's piece holder (a LobChunk) on; -24200 goes on.</summary>
    public delegate int BindConverter(object context, IntPtr index, int row, out LobChunk chunk);

    /// <summary>The callback and its context that the long-data writer calls (y, w) and the row reader (z, x).</summary>
    public BindConverter y;
    public object w;
    public BindConverter z;
    public object x;

    /// <summary>One callback and context for both (TypeShapeLoader's).</summary>
    public BindConverter Converter
    {
      get { return z; }
      set { y = value; z = value; }
    }

    public object Chunk
    {
      get { return x; }
      set { w = value; x = value; }
    }
  }
}
