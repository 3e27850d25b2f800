using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// The events a trigger fires on, as a mask: one bit an event name (INSERT, UPDATE, DELETE, a DDL event or
  /// event group, LOGON), given its bit the first time it is named; case is ignored.
  /// </summary>
  public sealed class SqlTriggerEvent : TriggerEvent
  {
    private static readonly List<string> names = new List<string>();

    private SqlTriggerEvent(int bit) : base(bit) { }

    private SqlTriggerEvent(ulong[] words) : base(words) { }

    /// <summary>The event of that name.</summary>
    public static SqlTriggerEvent FromString(string name)
    {
      string key = name.Trim().ToUpperInvariant();
      lock (names)
      {
        int bit = names.IndexOf(key);
        if (bit < 0)
        {
          names.Add(key);
          bit = names.Count - 1;
        }
        return new SqlTriggerEvent(bit);
      }
    }

    public static SqlTriggerEvent Insert { get { return FromString("INSERT"); } }

    public static SqlTriggerEvent Update { get { return FromString("UPDATE"); } }

    public static SqlTriggerEvent Delete { get { return FromString("DELETE"); } }

    /// <summary>The events of a trigger's FOR/AFTER list (none: an empty mask).</summary>
    public static SqlTriggerEvent FromList(IEnumerable<string> list)
    {
      var result = new SqlTriggerEvent(new ulong[0]);
      if (list != null)
        foreach (string name in list)
          result = new SqlTriggerEvent(Or(result, FromString(name)));
      return result;
    }

    /// <summary>Each event of the mask on its own.</summary>
    public override IEnumerable<TriggerEvent> AsPrimitives()
    {
      return Bits.Select(bit => (TriggerEvent)new SqlTriggerEvent(bit)).ToList();
    }

    /// <summary>The events of both masks (an unset mask adds none).</summary>
    public static SqlTriggerEvent operator |(SqlTriggerEvent a, SqlTriggerEvent b)
    {
      if (ReferenceEquals(a, null)) return b;
      if (ReferenceEquals(b, null)) return a;
      return new SqlTriggerEvent(Or(a, b));
    }

    public override string ToString()
    {
      lock (names)
        return string.Join(", ", Bits.Select(bit => names[bit]));
    }
  }
}
