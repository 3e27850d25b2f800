/*
 * A run of lines described by its first line and count.
 */
namespace LineRanges
{
	internal struct LineRange
	{
		public int Start;
		public int Count;
	}
}
