using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// Base of the providers' forward-only readers (SQLiteDataReader). Keeps the behaviour the
  /// command was executed with and the closed state; a reader counts as closed until the provider
  /// has run its first statement and clears Closed.
  /// </summary>
  internal abstract class CommonDataReaderBase : DbDataReader
  {
    private readonly CommandBehavior behavior;
    private bool closed = true;

    protected CommonDataReaderBase(CommandBehavior behavior)
    {
      this.behavior = behavior;
    }

    /// <summary>True once the reader is closed (and before it is initialized).</summary>
    protected bool Closed
    {
      get { return closed; }
      set { closed = value; }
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

    /// <summary>True when the command was executed with the given behaviour flag.</summary>
    protected bool IsBehavior(CommandBehavior flag)
    {
      return (behavior & flag) == flag;
    }

    /// <summary>The behaviour the command was executed with.</summary>
    protected CommandBehavior Behavior
    {
      get { return behavior; }
    }

    /// <summary>True while a row is current.</summary>
    protected abstract bool IsResultReady();

    /// <summary>True when no more rows can be read (also when closed).</summary>
    public virtual bool IsExhausted()
    {
      return closed || !IsResultReady();
    }

    /// <summary>
    /// The base part of a move to the next row: the base keeps no row of its own, so it moves
    /// nothing and answers false; the provider's override fetches the row.
    /// </summary>
    public override bool Read()
    {
      return false;
    }

    /// <summary>
    /// The base part of a move to the next result: nothing of the base is kept per result; the
    /// provider's override moves the statement.
    /// </summary>
    public override bool NextResult()
    {
      return false;
    }

    /// <summary>The value of column ordinal as a DateTimeOffset (a DateTime is taken as local time).</summary>
    public virtual DateTimeOffset GetDateTimeOffset(int ordinal)
    {
      object value = GetValue(ordinal);
      if (value is DateTimeOffset)
      {
        return (DateTimeOffset)value;
      }
      return new DateTimeOffset(GetDateTime(ordinal));
    }

    /// <summary>Throws when no row is current (before the first Read or after the last).</summary>
    protected void CheckData()
    {
      if (!IsResultReady())
      {
        throw new InvalidOperationException("No data exists for the row.");
      }
    }

    /// <summary>The value of the named column as a string.</summary>
    public string GetString(string name)
    {
      return GetString(GetOrdinal(name));
    }

    /// <summary>Throws when the reader is closed; method names the member called.</summary>
    protected void CheckDisposed(string method)
    {
      if (closed)
      {
        throw new InvalidOperationException(string.Format("Invalid attempt to call {0} when reader is closed.", method));
      }
    }
  }
}
