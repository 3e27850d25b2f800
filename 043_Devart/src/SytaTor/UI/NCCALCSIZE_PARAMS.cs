/*
 * Holds three rectangles and an integer window position field as value data.
 */
namespace SytaTor.UI
{
	internal struct NCCALCSIZE_PARAMS
	{
		public RECT Rect0;

		public RECT Rect1;

		public RECT Rect2;

		public int WindowPos;
	}
}
