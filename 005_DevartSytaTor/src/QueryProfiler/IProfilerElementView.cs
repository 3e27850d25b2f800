/*
 * A view that shows one profiler element from a history result and supports the clipboard,
 * select-all and printing, with CanSelectAll and CanPrint telling whether those actions are
 * available.
 */
using Devart.Shell;

namespace Devart.SytaTor.QueryProfiler
{
	public interface IProfilerElementView : IClipboardUser
	{
		bool CanSelectAll { get; }

		bool CanPrint { get; }

		void Print();

		void SelectAll();

		void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText);

		void OnDeactivate();
	}
}
