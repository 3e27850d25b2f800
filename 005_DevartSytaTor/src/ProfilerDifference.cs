/*
 * The result categories that a RowComparisonDelegate returns when it compares two values.
 */
namespace Devart.SytaTor
{
	public enum ProfilerDifference
	{
		Nonsignificant,
		Greater,
		Lesser,
		Any
	}
}
