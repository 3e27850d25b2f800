/*
 * Locations of an item within a node: its start, its end, or a sub-node's start.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public enum ItemLocation
	{
		NodeStart,
		NodeEnd,
		SubNodeStart
	}
}
