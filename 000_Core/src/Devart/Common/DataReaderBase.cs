using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Devart.Common
{
  /// <summary>
  /// A provider's forward-only reader (PgSqlDataReader derives from it): it keeps the command's behavior and
  /// whether it is closed (operations on a closed reader or off a row are refused), finds columns by name (case first, then without case) and reads values by ordinal.
  /// </summary>
  internal abstract class DataReaderBase : DbDataReader
  {
    private readonly CommandBehavior behavior;

    /// <summary>Set by the provider's reader when it is closed.</summary>
    protected bool closed;
    protected DataTable schemaTableCache;

    protected DataReaderBase(CommandBehavior behavior)
    {
      this.behavior = behavior;
    }

    protected CommandBehavior GetBehavior()
    {
      return behavior;
    }

    protected bool HasBehavior(CommandBehavior value)
    {
      return (behavior & value) == value;
    }

    /// <summary>Refuses an operation on a closed reader.</summary>
    protected void CheckNotClosed(string operation)
    {
      if (closed)
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Invalid attempt to call {0} when the reader is closed.", operation));
    }

    /// <summary>Refuses to read values while the reader stands on no row.</summary>
    protected void CheckHasRow()
    {
      if (!HasRecord())
        throw new InvalidOperationException("No data exists for the row.");
    }

    public override bool IsClosed
    {
      get { return closed; }
    }

    public override int Depth
    {
      get { return 0; }
    }

    public override object this[int ordinal]
    {
      get { return GetValue(ordinal); }
    }

    public override object this[string name]
    {
      get { return GetValue(GetOrdinal(name)); }
    }

    public override int GetOrdinal(string name)
    {
      int count = FieldCount;
      for (int i = 0; i < count; i++)
        if (GetName(i) == name)
          return i;
      for (int i = 0; i < count; i++)
        if (string.Compare(GetName(i), name, true, CultureInfo.InvariantCulture) == 0)
          return i;
      throw new IndexOutOfRangeException(name);
    }

    public override IEnumerator GetEnumerator()
    {
      return new DbEnumerator(this, HasBehavior(CommandBehavior.CloseConnection));
    }

    /// <summary>Checked by the provider's Read before it moves to the next row.</summary>
    public override bool Read()
    {
      if (closed)
        throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
      return false;
    }

    /// <summary>Checked by the provider's NextResult before it moves to the next result.</summary>
    public override bool NextResult()
    {
      if (closed)
        throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
      return false;
    }

    public override bool IsDBNull(int ordinal)
    {
      return GetValue(ordinal) is DBNull;
    }

    public abstract DateTimeOffset GetDateTimeOffset(int i);

    protected abstract bool HasRecord();

    public abstract bool IsEndOfData();
  }
}
