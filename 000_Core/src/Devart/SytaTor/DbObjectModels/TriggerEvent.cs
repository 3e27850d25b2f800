using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// The events a trigger fires on, as a mask of bits (a server's kind, such as SqlTriggerEvent, names them).
  /// </summary>
  public class TriggerEvent : BitSet
  {
    protected TriggerEvent(int bit) : base(bit) { }

    protected TriggerEvent(ulong[] words) : base(words) { }

    /// <summary>Each event of the mask on its own.</summary>
    public virtual IEnumerable<TriggerEvent> AsPrimitives()
    {
      return Bits.Select(bit => new TriggerEvent(bit)).ToList();
    }
  }
}
