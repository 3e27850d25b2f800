/*
 * Layouts a member list can take: flat, hierarchical, expanded, and check-box variants.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public enum ListViewKind
	{
		FlatView,
		HierarchicalView,
		ExpandedView,
		SimpleCheckView,
		SimpleExpandedCheckView,
		CheckHierarchicalView,
		CheckExpandedView
	}
}
