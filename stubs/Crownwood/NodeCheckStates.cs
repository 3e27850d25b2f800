// Stand-in for the Crownwood DotNetMagic tree control's NodeCheckStates: how a node shows its check box.
namespace Crownwood.DotNetMagic.Controls
{
  public enum NodeCheckStates
  {
    None,
    TwoStateCheck,
    ThreeStateCheck,
    Radio,
    Inherit
  }
}
