/*
 * Plain value pair marking a span by its start and length.
 */
namespace Devart.SytaTor.TextComparer
{
	internal struct LineSpan
	{
		public int Start;
		public int Length;
	}
}
