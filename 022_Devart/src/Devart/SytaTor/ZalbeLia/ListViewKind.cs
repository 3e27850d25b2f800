/*
 * Display styles for a list: flat, hierarchical, expanded and check-box variants.
 */
namespace Devart.SytaTor.ZalbeLia
{
  public enum ListViewKind
  {
    FlatView,
    HierarchicalView,
    ExpandedView,
    SimpleCheckView,
    SimpleExpandedCheckView,
    CheckHierarchicalView,
    CheckExpandedView,
  }
}
