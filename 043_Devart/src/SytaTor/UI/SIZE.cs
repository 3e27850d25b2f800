/*
 * Width and height pair stored as integers.
 */
namespace SytaTor.UI
{
	internal struct SIZE
	{
		public int Width;

		public int Height;
	}
}
