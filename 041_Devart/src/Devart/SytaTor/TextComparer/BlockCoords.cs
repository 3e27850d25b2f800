/*
 * Immutable pair of vertical coordinates, Y1 and Y2, that describe one block.
 */
namespace Devart.SytaTor.TextComparer
{
	public struct BlockCoords
	{
		// Fields...
		public readonly int Y1;
		public readonly int Y2;

		public BlockCoords(int y1, int y2)
		{
			Y1 = y1;
			Y2 = y2;
		}
	}
}
