using System.Data;

namespace Devart.Data.QuickBooks
{
  /// <summary>The reader a QuickBooksCommand returns over its result records.</summary>
  internal sealed class QuickBooksDataReader : ResultSetDataReaderBase
  {
    internal QuickBooksDataReader(QuickBooksCommand command, IDataRecordReader resultSet, CommandBehavior behavior)
      : base(command, resultSet, behavior)
    {
    }
  }
}
