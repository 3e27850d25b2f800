/*
 * Holds the single feature-name constant for the events profiler module.
 */
namespace Devart.SytaTor.Features
{
	public static class EventsProfiler
	{
		public const string Module = "EventsProfiler";
	}
}
