/*
 * Supplies a title, a description and an image index for profiler elements; the description and
 * image lookups also take an extra data argument.
 */
using Devart.SytaTor.QueryProfiler;

namespace Devart.SytaTor
{
	public interface IProfilerElementInfoProvider
	{
		string GetDescription(IQueryProfilerElement element, object data);
		string GetTitle(IQueryProfilerElement element);
		int GetImageIndex(ProfilerElementType elementType, object data);
	}
}
