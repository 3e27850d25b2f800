/*
 * Record reader base built with a fixed field count and, optionally, column metadata; the
 * column-bearing constructor leaves the local fieldCount at zero.
 */
namespace Devart.Data
{
  internal sealed class ReaderRow : RecordReaderBase
  {
    private int fieldCount;

    internal ReaderRow(int fieldCount)
      : base(fieldCount)
    {
      this.fieldCount = fieldCount;
    }

    internal ReaderRow(int fieldCount, ColumnInfoCollection columns)
      : base(columns, fieldCount)
    {
    }
  }
}
