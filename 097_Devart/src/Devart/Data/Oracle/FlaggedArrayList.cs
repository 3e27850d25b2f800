/*
 * An ArrayList with the given initial capacity that carries a boolean fixed at construction and
 * exposes it read-only.
 */
using System.Collections;

namespace Devart.Data.Oracle
{
  internal class FlaggedArrayList : ArrayList
  {
    private bool flag;

    public FlaggedArrayList(bool flag, int capacity)
        : base(capacity)
    {
      this.flag = flag;
    }

    public bool Flag
    {
      get
      {
        return this.flag;
      }
    }
  }
}
