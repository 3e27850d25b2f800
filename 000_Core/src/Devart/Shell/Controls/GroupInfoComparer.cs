using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// Orders the categories of a category list view the way ItemInfoComparer orders entries.
  /// </summary>
  public class GroupInfoComparer : IComparer<GroupInfo>, IComparer
  {
    private readonly ItemInfoComparer comparer = new ItemInfoComparer();

    public int Compare(GroupInfo x, GroupInfo y)
    {
      return comparer.Compare(x, y);
    }

    int IComparer.Compare(object x, object y)
    {
      return comparer.Compare(x as ItemInfo, y as ItemInfo);
    }
  }
}
