/*
 * Declares a callback that receives a TreeControl and cancellable node event arguments.
 */
using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Controls
{
  public delegate void CancelNodeEventHandler(TreeControl tc, CancelNodeEventArgs e);
}
