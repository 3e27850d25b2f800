/*
 * Text event arguments that add an integer Index, fixed at construction.
 */
using System;

namespace VelneNo.Editor
{
  internal class IndexedTextEventArgs : TextEventArgs2
  {
    public int Index;

    public IndexedTextEventArgs(string text, int index)
      : base(text)
    {
      this.Index = index;
    }
  }
}
