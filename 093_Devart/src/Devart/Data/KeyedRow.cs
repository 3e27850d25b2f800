/*
 * A RecordReaderBase sized by a count; only the count-only constructor also keeps that count in
 * its own field.
 */
using Devart.Data.Marketo;
using Devart.Data.Expressions;
namespace Devart.Data
{
  internal sealed class KeyedRow : RecordReaderBase
  {
    private int count;

    internal KeyedRow(int count)
      : base(count)
    {
      this.count = count;
    }

    internal KeyedRow(int count, ColumnInfoCollection columns)
      : base(columns, count)
    {
    }
  }
}
