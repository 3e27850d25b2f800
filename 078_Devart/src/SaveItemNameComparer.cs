/*
 * Sorts save items by their ToString names, ignoring case.
 */
using System.Collections.Generic;

internal sealed class SaveItemNameComparer : IComparer<SaveItem>
{
  public int Compare(SaveItem x, SaveItem y)
  {
    return string.Compare(x.ToString(), y.ToString(), true);
  }
}
