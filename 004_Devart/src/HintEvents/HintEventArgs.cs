/*
 * Event data carrying a single hint string that handlers can read or replace through Hint.
 */
using System;
using System.Runtime.CompilerServices;

namespace HintEvents
{
  internal class HintEventArgs : EventArgs
  {
    private string hint;

    public string Hint
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this.hint;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.hint = value;
      }
    }
  }
}
