using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// Orders entries of a category list view: those with a DisplayOrder of 0 or more first, by that
  /// number; then the rest by display name, ignoring case.
  /// </summary>
  public class ItemInfoComparer : IComparer<ItemInfo>, IComparer
  {
    public int Compare(ItemInfo x, ItemInfo y)
    {
      if (ReferenceEquals(x, y))
        return 0;
      if (x == null)
        return -1;
      if (y == null)
        return 1;
      bool xOrdered = x.DisplayOrder >= 0;
      bool yOrdered = y.DisplayOrder >= 0;
      if (xOrdered && yOrdered)
        return x.DisplayOrder.CompareTo(y.DisplayOrder);
      if (xOrdered)
        return -1;
      if (yOrdered)
        return 1;
      return string.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCultureIgnoreCase);
    }

    int IComparer.Compare(object x, object y)
    {
      return Compare(x as ItemInfo, y as ItemInfo);
    }
  }
}
