using System.Data;
using Devart.Common;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The reader a FreshBooksCommand returns over its result records.
  /// </summary>
  internal sealed class FreshBooksDataReader : ResultSetDataReaderBase
  {
    internal FreshBooksDataReader(FreshBooksCommand command, IDataRecordReader resultSet, CommandBehavior behavior)
      : base(command, resultSet, behavior)
    {
    }
  }
}
