/*
 * Holds a block's two vertical coordinates, Y1 and Y2, fixed at construction.
 */
namespace Devart.Shell.TextCompare
{
    public struct BlockCoords
    {
        public readonly int Y1;
        public readonly int Y2;

        public BlockCoords(int y1, int y2)
        {
            Y1 = y1;
            Y2 = y2;
        }
    }
}
