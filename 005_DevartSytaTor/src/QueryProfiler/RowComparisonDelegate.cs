/*
 * Compares two row values, given the key column's value, and returns a ProfilerDifference.
 */
namespace Devart.SytaTor.QueryProfiler
{
	public delegate ProfilerDifference RowComparisonDelegate(object keyColumnValue,
		object x,
		object y);

}
