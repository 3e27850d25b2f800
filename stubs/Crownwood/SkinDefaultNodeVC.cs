// Stand-in for Crownwood.DotNetMagic.Controls.SkinDefaultNodeVC (Crownwood DotNetMagic): the node view
// controller of skinned trees. No skin library stands behind this stub, so it draws as DefaultNodeVC.
namespace Crownwood.DotNetMagic.Controls
{
  public class SkinDefaultNodeVC : DefaultNodeVC
  {
  }
}
