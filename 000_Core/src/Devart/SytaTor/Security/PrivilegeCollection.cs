using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Security
{
  /// <summary>The privileges of a user or role, found by name (case ignored).</summary>
  public class PrivilegeCollection : List<PrivilegeBase>
  {
    public PrivilegeBase this[string name]
    {
      get { int index = IndexOf(name); return index < 0 ? null : this[index]; }
    }

    public int IndexOf(string name)
    {
      return FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public PrivilegeCollection Copy()
    {
      var copy = new PrivilegeCollection();
      copy.AddRange(this);
      return copy;
    }
  }
}
