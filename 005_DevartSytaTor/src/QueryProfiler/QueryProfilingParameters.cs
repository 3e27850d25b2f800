/*
 * Holds one profiling option: whether to produce only the query plan.
 */
namespace Devart.SytaTor.QueryProfiler
{
    public class QueryProfilingParameters : IQueryProfilingParameters
    {
        public bool PlanOnly { get; set; }
    }
}
