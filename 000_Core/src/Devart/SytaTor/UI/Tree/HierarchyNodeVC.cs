using Crownwood.DotNetMagic.Controls;

namespace Devart.SytaTor.UI.Tree
{
  /// <summary>
  /// The node view controller of the hierarchy control: its nodes are drawn in the skin's look.
  /// </summary>
  public class HierarchyNodeVC : SkinDefaultNodeVC
  {
  }
}
