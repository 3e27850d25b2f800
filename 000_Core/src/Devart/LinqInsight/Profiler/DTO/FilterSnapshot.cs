using System.Collections.Generic;
using System.Linq;
using Devart.LinqInsight.Profiler.Commands;

namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// The stack filter as the profiler window applies it to the frames of a message (innermost
	/// first).
	/// </summary>
	public class FilterSnapshot : ProfilerRequestParameters
	{
		internal IEnumerable<StackFrameInfo> FilterSystemFrames(IEnumerable<StackFrameInfo> frames)
		{
			return (frames ?? Enumerable.Empty<StackFrameInfo>()).Where(f => !IsSystemFrame(f));
		}

		/// <summary>
		/// The program's frames from the outermost call in, the path of the call tree.
		/// </summary>
		internal IEnumerable<StackFrameInfo> GetTreeFrames(IEnumerable<StackFrameInfo> frames)
		{
			return FilterSystemFrames(frames).Reverse();
		}
	}
}
