// Stand-in for DevExpress.XtraBars.ItemCancelEventArgs and its handler: a bar item's event that the handler may cancel.
using System.ComponentModel;

namespace DevExpress.XtraBars
{
  public delegate void ItemCancelEventHandler(object sender, ItemCancelEventArgs e);

  public class ItemCancelEventArgs : CancelEventArgs
  {
    public ItemCancelEventArgs(BarItem item) { Item = item; }

    public BarItem Item { get; }
  }
}
