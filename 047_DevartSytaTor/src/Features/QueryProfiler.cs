/*
 * Holds the single feature-name constant for the query profiler module.
 */
namespace Devart.SytaTor.Features
{
	public static class QueryProfiler
	{
		public const string Module = "QueryProfilerModule";
	}
}
