/*
 * Where an item sits relative to a node: its start, its end, or a sub-node's start.
 */
namespace Devart.SytaTor.ZalbeLia
{
  public enum ItemLocation
  {
    NodeStart,
    NodeEnd,
    SubNodeStart,
  }
}
