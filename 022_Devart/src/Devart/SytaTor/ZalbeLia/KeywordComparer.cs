/*
 * Orders completion items by their Text alone, using the invariant culture's comparison rather
 * than the current culture's.
 */
using System.Collections.Generic;
using System;

namespace Devart.SytaTor.ZalbeLia
{
  public class KeywordComparer : IComparer<Devart.SytaTor.ICompletionItem>
  {
    public virtual int Compare(Devart.SytaTor.ICompletionItem x, Devart.SytaTor.ICompletionItem y)
    {
      return StringComparer.InvariantCulture.Compare(x.Text, y.Text);
    }
  }
}
