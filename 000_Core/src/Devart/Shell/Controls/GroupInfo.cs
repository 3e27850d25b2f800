using System.Collections.Generic;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A category of a category list view and the entries it holds.
  /// </summary>
  public class GroupInfo : ItemInfo
  {
    protected List<ItemInfo> items = new List<ItemInfo>();

    public virtual IList<ItemInfo> Items
    {
      get { return items; }
    }
  }
}
