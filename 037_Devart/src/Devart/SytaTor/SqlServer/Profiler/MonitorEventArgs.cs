/*
 * Carries a live profiler history element to event handlers, plus an optional newer element that
 * defaults to null.
 */
using System;

namespace Devart.SytaTor.SqlServer.Profiler
{
	class MonitorEventArgs : EventArgs
	{
		public MonitorEventArgs(ProfilerHistoryElement element, ProfilerHistoryElement newElement = null)
		{
			LiveHistoryItem = element;
			NewHistoryItem = newElement;
		}

		public ProfilerHistoryElement LiveHistoryItem { get; private set; }
		public ProfilerHistoryElement NewHistoryItem { get; private set; }
	}
}
