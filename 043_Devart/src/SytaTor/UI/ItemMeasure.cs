/*
 * Holds an item's measured width and height as a value pair.
 */
namespace SytaTor.UI
{
	internal struct ItemMeasure
	{
		public int Width;

		public int Height;
	}
}
