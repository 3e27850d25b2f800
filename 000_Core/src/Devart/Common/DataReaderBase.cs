using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's forward-only reader (PgSqlDataReader derives from it): it keeps the command's behavior.</summary>
  internal abstract class DataReaderBase : DbDataReader
  {
    private readonly CommandBehavior behavior;

    protected DataReaderBase(CommandBehavior behavior)
    {
      this.behavior = behavior;
    }

    protected CommandBehavior Behavior
    {
      get { return behavior; }
    }
    public abstract DateTimeOffset GetDateTimeOffset(int i);

    protected abstract bool HasRecord();

    public abstract bool IsEndOfData();
  }
}
