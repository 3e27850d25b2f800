/*
 * Append-only string list read from the newest end: after Add("a") and then Add("b"), [0] is "b"
 * and [1] is "a".
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Internal.Parser
{
  internal class StringStack
  {
    public int GetCount() => this._locations.Count;

    public string this[int index]
    {
      get
      {
        // A negative index passes this check but maps past the end of the list, where the list
        // indexer throws.
        if (index >= this.GetCount())
          throw new ArgumentOutOfRangeException("Index was out of range. Must be non-negative and less than the size of the collection.");
        return this._locations[this.GetCount() - 1 - index];
      }
    }

    public void Add(string value) => this._locations.Add(value);

    private List<string> _locations = new List<string>();
  }
}
