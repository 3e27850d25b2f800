/*
 * A FreshBooks-typed data reader over a result set. All reading logic comes from
 * SqlShimDataReader, and FreshBooksCommand.CreateReader calls the internal constructor.
 */
using System.Data.Common;
using System.Data;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.Rest;
using Devart.Data;

namespace Devart.Data.FreshBooks
{
  public sealed class FreshBooksDataReader : SqlShimDataReader
  {
    internal FreshBooksDataReader(FreshBooksCommand command, IResultSet resultSet, CommandBehavior behavior)
      : base(command, resultSet, behavior)
    {
    }
  }
}
