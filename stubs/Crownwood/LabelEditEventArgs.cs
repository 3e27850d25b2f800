// Stand-in for the Crownwood DotNetMagic tree control's LabelEditEventArgs: the node whose label is
// edited, the new label and whether the edit is cancelled (043 holds LabelEditEventHandler).
using System.ComponentModel;

namespace Crownwood.DotNetMagic.Controls
{
  public class LabelEditEventArgs : CancelEventArgs
  {
    public Node Node { get; set; }

    public string Label { get; set; }
  }
}
