// Stand-in for DevExpress.XtraBars.ShortcutItemClickEventArgs: a bar item is about to be clicked through its shortcut;
// a handler may cancel the click.
using System.ComponentModel;

namespace DevExpress.XtraBars
{
  public class ShortcutItemClickEventArgs : CancelEventArgs
  {
    public ShortcutItemClickEventArgs(BarItem item)
    {
      Item = item;
    }

    public BarItem Item { get; private set; }
  }

  public delegate void ShortcutItemClickEventHandler(object sender, ShortcutItemClickEventArgs e);
}
